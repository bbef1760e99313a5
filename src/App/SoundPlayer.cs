/*
 * Plays one audio track at a time on Android, resolving a name either to a bundled raw resource or
 * to a downloaded copy cached under the SHA-256 hex of that name. SetContext must run first,
 * because resource lookup and player creation go through the stored context. PlayAsync,
 * StopPlayerAsync and PreloadAsync take one shared semaphore, so player swaps and downloads never
 * overlap. PausePlayback and ResumePlayback act on the current player without taking that
 * semaphore. Failures while creating a player leave no player rather than raising an exception.
 */
using Android.Content;
using Android.Media;
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace App
{
    internal static class SoundPlayer
    {
        private static float CurrentVolume;

        private static int CurrentPosition;

        public static string CurrentSource = null;

        static MediaPlayer CurrentPlayer { get; set; } = null;

        private static readonly SemaphoreSlim Semaphore = new SemaphoreSlim(initialCount: 1, maxCount: 1);

        static IPageLoader Parent { get; set; } = null;

        static Context ParentContext { get; set; } = null;

        /// <summary>
        /// The argument must be both an IPageLoader and a Context, or a cast throws
        /// InvalidCastException.
        /// </summary>
        public static void SetContext(object parent)
        {
            Parent = (IPageLoader)parent;

            ParentContext = (Context)parent;
        }

        public static async Task StopPlayerAsync()
        {
            // WaitAsync returns false after five seconds without the semaphore, and the call then
            // does nothing and reports no error.
            if (await Semaphore.WaitAsync(5000))
            {
                try
                {
                    DisposeCurrentPlayer();
                }
                finally
                {
                    Semaphore.Release();
                }
            }
        }

        /// <summary>
        /// Both callers hold the semaphore. Clearing CurrentSource lets a later PlayAsync for the
        /// same name start it again.
        /// </summary>
        private static void DisposeCurrentPlayer()
        {
            if (CurrentPlayer != null)
            {
                CurrentPlayer.Stop();
                CurrentPlayer.Release();
                CurrentPlayer.Dispose();

                CurrentPlayer = null;

                CurrentSource = null;
            }
        }

        public static async Task PlayAsync(string audioFileNameAndPath, bool looping = true, float volume = 0.4f)
        {
            if (await Semaphore.WaitAsync(5000))
            {
                try
                {
                    // A request for the name already playing leaves that track running, and the
                    // new looping and volume arguments are not applied.
                    if ((CurrentSource ?? "") == audioFileNameAndPath) return;

                    DisposeCurrentPlayer();

                    // This can be null if creation failed; SetVolume skips null, and CurrentSource
                    // stays null, so the next request for the same source tries again.
                    CurrentPlayer = await CreatePlayerAsync(audioFileNameAndPath, looping);

                    SetVolume(CurrentPlayer, volume);

                    CurrentSource = CurrentPlayer == null ? null : audioFileNameAndPath;
                }
                finally
                {
                    Semaphore.Release();
                }
            }
        }

        public static async Task PreloadAsync(string audioFileNameAndPath)
        {
            if (await Semaphore.WaitAsync(5000))
            {
                try
                {
                    // Only fills the cache; no player is created and the returned source is
                    // discarded. A download failure propagates to the caller after the semaphore
                    // is released.
                    await GetMediaSource(audioFileNameAndPath);
                }
                finally
                {
                    Semaphore.Release();
                }
            }
        }

        private static void SetVolume(MediaPlayer mediaPlayer, float volume)
        {
            if (mediaPlayer != null)
                mediaPlayer.SetVolume(volume, volume);
        }

        public static void PausePlayback()
        {
            if (CurrentPlayer != null)
            {
                if (CurrentPlayer.IsPlaying)
                {
                    CurrentPlayer.Pause();
                }
            }
        }

        public static void ResumePlayback()
        {
            if (CurrentPlayer != null)
            {
                if (!CurrentPlayer.IsPlaying)
                {
                    CurrentPlayer.Start();
                }
            }
        }

        private static async Task<MediaPlayer> CreatePlayerAsync(string audioFileNameAndPath, bool looping)
        {
            string dataSource = "";

            try
            {
                dataSource = await GetMediaSource(audioFileNameAndPath);

                var uri = Android.Net.Uri.Parse(dataSource);

                MediaPlayer candidate = MediaPlayer.Create(ParentContext, uri);

                // Create returns null when the source cannot be prepared. Deleting the cached file
                // means an unplayable download is fetched again on the next request instead of
                // failing forever.
                if (candidate == null)
                {
                    if (dataSource.StartsWith("file://"))
                    {
                        File.Delete(dataSource.Substring("file://".Length));
                    }

                    return null;
                }

                // MediaPlayer.Create returns a player that is already prepared and raises no
                // Prepared event afterwards, so playback starts right away.
                candidate.Looping = looping;

                candidate.Start();

                return candidate;
            }
            catch (System.Exception)
            {
                return null;
            }
        }

        private static async Task<string> GetMediaSource(string audioFileNameAndPath)
        {
            var folder = PageLoader.GetSpecialFolderPath();
            var fileName = await CryptoHelpers.HashSha256HexAsync(audioFileNameAndPath);
            var path = Path.Combine(folder, fileName + ".cache");
            var packageName = ParentContext.PackageName;

            // GetIdentifier returns 0 when no raw resource has this name. Bundled tracks are
            // therefore returned before the cache or network is touched, though the hash above is
            // computed either way.
            int resId = ParentContext.Resources.GetIdentifier(audioFileNameAndPath, "raw", packageName);
            if (resId != 0)
                return $"android.resource://{packageName}/raw/{audioFileNameAndPath}";

            // A cache file is downloaded only when missing and is never refreshed once present.
            if (!File.Exists(path))
            {
                await MakeSureMediaGetsDownloaded(audioFileNameAndPath, path);
            }

            return $"file://{path}";
        }

        private static async Task MakeSureMediaGetsDownloaded(string resourceName, string destinationPath)
        {
            var url = $"{ApiClient.ServerAddress}/media?resourceName={resourceName}";

            var bytes = await ApiClient.Transport.GetByteArrayAsync(url);

            // A failed download throws before this point, so no partial cache file is written.
            File.WriteAllBytes(destinationPath, bytes);
        }
    }
}
