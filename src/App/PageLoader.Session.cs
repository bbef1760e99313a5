using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using EvtaVo;

namespace App
{
    internal static partial class PageLoader
    {
        public static DocumentRecord CurrentSession;

        public static ExportRecord SessionExport;

        public static PageMode Phase;

        public static DateTime LastShownUtc;

        public static int RetryCount;

        /// <summary>
        /// Stamped on pause; a resume after a longer absence than this starts the session again.
        /// </summary>
        internal static DateTime? PausedUtc;

        /// <summary>
        /// RefreshIfExpired compares with a strict greater-than, so a resume exactly 30 minutes
        /// after the pause keeps the session.
        /// </summary>
        static readonly TimeSpan ExpiryTime = TimeSpan.FromMinutes(30);

        static bool IsInitialized;

        static string[] Reminders;

        static string RatingFlagPath => Path.Combine(GetSpecialFolderPath(), "rating.flag");

        static string ValuePromptFlagPath => Path.Combine(GetSpecialFolderPath(), "pause-prompt.flag");

        static string DevicePromptFlagPath => Path.Combine(GetSpecialFolderPath(), "stop-prompt.flag");

        static string[] BuildChannels() => new string[0];

        internal static Task ClearAsync(IPageLoader loader) => loader.OpenPageAsync(PageMode.Menu, false);

        internal static Task PauseAsync(IPageLoader loader) => loader.OpenPageAsync(PageMode.MenuTop, false);

        internal static void ClearCacheFiles(IPageLoader loader)
        {
            foreach (string file in Directory.GetFiles(GetSpecialFolderPath(), "*.cache"))
            {
                File.Delete(file);
            }
        }

        internal static void MarkPaused()
        {
            PausedUtc = DateTime.UtcNow;
            SoundPlayer.PausePlayback();
        }

        internal static void RefreshIfExpired()
        {
            SoundPlayer.ResumePlayback();
            // Playback resumes on every call. PausedUtc is cleared only after an expired absence;
            // after a shorter one the stamp stays until MarkPaused overwrites it.
            if (PausedUtc != null && DateTime.UtcNow - PausedUtc > ExpiryTime)
            {
                PausedUtc = null;
                // The restart is not awaited, so its failures are not observed here. It runs
                // against MainActivity.Instance, not a passed loader.
                _ = StartSessionAsync(MainActivity.Instance);
            }
        }

        /// <summary>
        /// The query typed on the search row is the player's name that scripts fill in.
        /// </summary>
        internal static async Task SavePlayerNameAsync(IPageLoader loader, string playerName, bool isPro)
        {
            try
            {
                CurrentSession.PlayerName = playerName;
                await CurrentSession.SaveAsync();
            }
            catch (Exception exception)
            {
                // A null CurrentSession, a failed file write or a failed server post all end here.
                // The failure is shown, not rethrown, so the returned task still completes.
                await ReportErrorAsync(loader, exception);
            }
        }

        internal static Task ReportErrorAsync(IPageLoader loader, Exception exception)
        {
            // State -1 marks a machine that has not started. Start runs MoveNext at once on the
            // calling thread, up to the first await that has not completed.
            var machine = new ErrorReportStateMachine
            {
                Client = loader,
                Failure = exception,
                Builder = AsyncTaskMethodBuilder.Create(),
                State = -1
            };
            machine.Builder.Start(ref machine);
            return machine.Builder.Task;
        }

        private partial struct EmptyAsyncStateMachine
        {
            public AsyncTaskMethodBuilder Builder;

            void IAsyncStateMachine.MoveNext()
            {
                Builder.SetResult();
            }
        }
    }

    /// <summary>
    /// The guide: its pages, and what billing says of the cloud product, kept for the session it
    /// was read for.
    /// </summary>
    internal static class PageHelpers
    {
        static DocumentRecord savedFor;

        public static string[] PageTexts => MainActivity.Instance.Resources.GetStringArray(Resource.Array.guide_pages);

        public static int FreePageCount => PageTexts.Length;

        public static bool ShowUpgrade;

        public static string PriceText;

        /// <summary>
        /// The guide has done its part once the player has a record: help then offers the cloud
        /// product.
        /// </summary>
        public static bool IsFinished => PageLoader.CurrentSession != null;

        /// <summary>
        /// DocumentRecord does not override equality, so this compares references: a reloaded
        /// record object counts as a different session.
        /// </summary>
        public static bool NeedsSave(DocumentRecord session) => PriceText == null || savedFor != session;

        public static async Task SaveAsync(DocumentRecord session)
        {
            string productId = StringResources.ReadString(8184);
            ShowUpgrade = !await BillingService.IsProductPurchasedAsync(productId);
            PriceText = await BillingService.GetProductPriceAsync(productId);
            // savedFor is set last, so when a billing call throws, the previous session stays
            // marked. A null price also keeps NeedsSave true.
            savedFor = session;
        }
    }
}
