/*
 * Saves an account name as the description of the current session record, creating and storing a
 * record first when no session exists, then reloads the session's export record. The save runs in
 * a loop that returns only on success. Each failure hides the busy indicator, shows a message or
 * reports the error, waits and tries again.
 */
using System;
using System.Net;
using System.Threading.Tasks;

namespace App
{
    internal static partial class PageLoader
    {
        internal static async Task SaveAccountNameAsync(string accountName, IPageLoader source)
        {
            // A name with a reserved character is rejected with a message, and nothing is saved or
            // retried.
            if (ContainsReservedChar(accountName))
            {
                source.ShowMessage(StringResources.ReadString(5426));
                return;
            }
            while (true)
            {
                try
                {
                    // Busy is shown on every attempt and hidden again on success or before a failure's
                    // message.
                    source.ShowBusy();
                    if (CurrentSession == null)
                    {
                        DocumentRecord entry = await DocumentRecord.LoadFromStoreAsync();
                        entry.Description = accountName;
                        await entry.SaveAsync();
                        // CurrentSession is assigned only after the save succeeds, so a failed
                        // first attempt loads a new record again on the next pass.
                        CurrentSession = entry;
                    }
                    else
                    {
                        CurrentSession.Description = accountName;
                        await CurrentSession.SaveAsync();
                    }
                    SessionExport = await ExportRecord.LoadRecordAsync(CurrentSession);
                    await Task.Delay(EmbeddedData.ReadInt32(3368));
                    source.HideBusy();
                    // ClearAsync is started without being awaited, so this method returns while
                    // clearing may still be running.
                    _ = ClearAsync(source);
                    return;
                }
                catch (WebException wError)
                {
                    source.HideBusy();
                    await source.ShowMessage(StringResources.ReadString(5590),
                        StringResources.ReadString(5627) + wError.Status.ToString(),
                        StringResources.ReadString(4329), null, null);
                }
                catch (TimeoutException)
                {
                    source.HideBusy();
                    await source.ShowMessage(StringResources.ReadString(5590), StringResources.ReadString(5722),
                        StringResources.ReadString(4329), null, null);
                }
                catch (Exception generalException)
                {
                    source.HideBusy();
                    await ReportErrorAsync(source, generalException);
                }
                // There is no attempt limit, so after this pause the loop tries again until a save
                // succeeds.
                await Task.Delay(EmbeddedData.ReadInt32(3420));
            }
        }
    }
}
