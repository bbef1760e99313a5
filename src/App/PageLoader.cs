/*
 * Starts a session on an IPageLoader and also provides small helpers: a device description string,
 * the personal folder path, and a name-character check. Session start first initializes the API
 * client and clears the loader. It then loops, loading a document record from file, until it
 * either falls back to rating and device-registration prompts or reads, saves and clears. Failures
 * show a message through the loader, and the loop tries again.
 */
using System;
using System.Threading.Tasks;
using Android.OS;

namespace App
{
    internal static partial class PageLoader
    {
        /// <summary>
        /// An initialization failure is only reported, so the loop still runs. Only the return
        /// statements end the method.
        /// </summary>
        public static async Task StartSessionAsync(this IPageLoader loader)
        {
            try
            {
                await ApiClient.InitializeAsync();
                await ClearAsync(loader);
            }
            catch (Exception exception)
            {
                await ReportErrorAsync(loader, exception);
            }

            // Each pass reloads the record from file. A failed pass shows a message and starts
            // over with no limit on attempts.
            while (true)
            {
                try
                {
                    CurrentSession = await DocumentRecord.LoadFromFileAsync();
                    await Task.Delay(1000);
                    // A missing record or one with an empty Description counts as no cloud
                    // session: the rating and device prompts come instead of a sync.
                    if (CurrentSession == null || string.IsNullOrEmpty(CurrentSession.Description))
                    {
                        await AskForRatingAsync(false, loader);
                        // Not awaited, so the method returns while the registration prompt may
                        // still be running.
                        _ = AskToRegisterDeviceAsync(loader);
                        return;
                    }

                    try
                    {
                        await CurrentSession.ReadStateAsync();
                        await CurrentSession.SaveAsync();
                        // Also not awaited: the method returns right after a successful save,
                        // without waiting for the loader to clear.
                        _ = ClearAsync(loader);
                        return;
                    }
                    catch (ResponseException exception)
                    {
                        // Error code 3 is handled as a canceled payment. CurrentSession is nulled
                        // so that later code sees no cloud session.
                        if ((int)exception.ErrorCode == 3)
                        {
                            await loader.ShowMessage(
                                "Payment canceled",
                                "It seems you canceled your payment, therefore you will not be able to use our Cloud Features!",
                                "Ok", "", "");
                            CurrentSession = null;
                            await AskForRatingAsync(false, loader);
                            _ = AskToRegisterDeviceAsync(loader);
                            return;
                        }

                        // Any other response error shows its message, and the loop reloads the
                        // record and retries.
                        await loader.ShowMessage(
                            "Payment cloud error",
                            "Something has went wrong, please try again. If the error keeps going, please contact support and show the error to fix this problem!\n\nError result message: " + exception.Message,
                            "Ok", "", "");
                    }
                }
                catch (Exception exception)
                {
                    await loader.ShowMessage(
                        "Payment cloud error",
                        "Something has went wrong, please try again. If the error keeps going, please contact support and show the error to fix this problem!\n\nError result message: " + exception.Message,
                        "Ok", "", "");
                }
            }
        }

        /// <summary>
        /// Yields, for example, "Android &lt;name&gt; Device: Samsung". The suffix appears only
        /// when Build.Manufacturer equals lowercase "samsung" exactly, since the comparison is
        /// case-sensitive.
        /// </summary>
        public static string BuildErrorReport(this IPageLoader loader)
        {
            var androidVersionCodeName = loader.GetAndroidVersionName();
            var deviceIsSamsung =
                Build.Manufacturer == "samsung" ? @" Device: Samsung" : "";
            return $"Android {androidVersionCodeName}{deviceIsSamsung}";
        }

        public static string GetSpecialFolderPath()
        {
            return System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
        }

        /// <summary>
        /// Returns true at the first character other than a letter, a digit, '-', '_' or an
        /// apostrophe. An empty name returns false.
        /// </summary>
        private static bool ContainsReservedChar(string name)
        {
            foreach (var character in name)
            {
                if (char.IsLetter(character))
                    continue;
                if (char.IsDigit(character))
                    continue;
                if (character == '-' || character == '_' || character == '\'')
                    continue;
                return true;
            }

            return false;
        }
    }
}
