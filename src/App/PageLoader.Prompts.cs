/*
 * Shows timed, dismissable prompts through an IPageLoader client's ShowMessage, each suppressed
 * for good once its flag file exists. Each prompt waits a delay, shows a dialog with button labels
 * from StringResources, then matches the returned label against those same strings to start a
 * follow-up action or write the flag file. The rating prompt is also throttled by the shared
 * LastShownUtc, and forceRefresh bypasses both of its checks.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Net;
using Android.Provider;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Newtonsoft.Json;
using Plugin.InAppBilling;

namespace App
{
    internal static partial class PageLoader
    {
        /// <summary>
        /// Reminders is only rebuilt while IsInitialized is false; nothing here sets that flag.
        /// </summary>
        private static async Task InitializeAsync()
        {
            if (!IsInitialized)
            {
                Reminders = BuildChannels();
            }
        }

        private static async Task AskForRatingAsync(bool forceRefresh, IPageLoader client)
        {
            var flagPath = RatingFlagPath;
            if (File.Exists(flagPath) && !forceRefresh)
            {
                return;
            }
            // Skips when LastShownUtc is later than now shifted by an embedded day offset; with a
            // hypothetical offset of -3, a prompt shown two days ago is skipped, one shown four
            // days ago is not.
            if (LastShownUtc > DateTime.UtcNow.AddDays(EmbeddedData.ReadDouble(3988)) && !forceRefresh)
            {
                return;
            }
            // Stamped before the delay and dialog, so another unforced call made during the wait
            // is throttled too.
            LastShownUtc = DateTime.UtcNow;
            await Task.Delay(EmbeddedData.ReadInt32(3996));
            var answer = await client.ShowMessage(StringResources.ReadString(6806), StringResources.ReadString(6823), StringResources.ReadString(6878), StringResources.ReadString(6885), StringResources.ReadString(6890));
            // Three outcomes: one label opens a second dialog, the dismiss label writes the flag,
            // and every other result falls through to the rating dialog.
            if (answer == StringResources.ReadString(6885))
            {
                var followUp = await client.ShowMessage(StringResources.ReadString(6806), StringResources.ReadString(6921), StringResources.ReadString(7097), StringResources.ReadString(5929), StringResources.ReadString(5036));
                if (followUp == StringResources.ReadString(7097))
                {
                    EnterNamedMessage(client);
                }
            }
            else if (answer == StringResources.ReadString(6890))
            {
                File.WriteAllText(flagPath, StringResources.ReadString(7112));
            }
            else
            {
                // Only the store button and the dismiss label write the flag; any other answer
                // leaves it absent, so the prompt returns once the throttle allows.
                var rating = await client.ShowMessage(StringResources.ReadString(7115), StringResources.ReadString(7154), StringResources.ReadString(7336), StringResources.ReadString(5929), StringResources.ReadString(6890));
                if (rating == StringResources.ReadString(7336))
                {
                    client.OpenStorePage();
                    File.WriteAllText(flagPath, StringResources.ReadString(7112));
                }
                else if (rating == StringResources.ReadString(6890))
                {
                    File.WriteAllText(flagPath, StringResources.ReadString(7112));
                }
            }
        }

        private static async Task<bool> AskForValueAsync(IPageLoader client)
        {
            var flagPath = ValuePromptFlagPath;
            if (File.Exists(flagPath))
            {
                // With the flag present the result comes from embedded data instead of a dialog.
                return EmbeddedData.ReadInt32(4044) != 0;
            }
            await Task.Delay(2000);
            var answer = await client.ShowMessage(StringResources.ReadString(7353), StringResources.ReadString(7376), StringResources.ReadString(6878), StringResources.ReadString(6885), StringResources.ReadString(6890));
            if (answer == StringResources.ReadString(6878))
            {
                // True is returned only on this path, after EnterValue is called.
                EnterValue(client);
                return true;
            }
            else if (answer == StringResources.ReadString(6890))
            {
                // Only this label stores the flag; the remaining label returns false and the
                // prompt is shown again on the next call.
                File.WriteAllText(flagPath, StringResources.ReadString(7112));
            }
            return false;
        }

        private static async Task AskToRegisterDeviceAsync(IPageLoader client)
        {
            var flagPath = DevicePromptFlagPath;
            if (File.Exists(flagPath))
            {
                return;
            }
            await Task.Delay(EmbeddedData.ReadInt32(4088));
            var answer = await client.ShowMessage(StringResources.ReadString(7536), StringResources.ReadString(7561), StringResources.ReadString(6878), StringResources.ReadString(6885), StringResources.ReadString(6890));
            // The label not handled here has no effect, so the device prompt repeats on later
            // calls.
            if (answer == StringResources.ReadString(6878))
            {
                EnterDeviceCode(client);
            }
            else if (answer == StringResources.ReadString(6890))
            {
                File.WriteAllText(flagPath, StringResources.ReadString(7112));
            }
        }
    }
}
