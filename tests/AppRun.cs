using System;
using System.Diagnostics;
using System.IO;
using Android.App;
using App;
using EvtaVo.Server;
using Newtonsoft.Json;
using Plugin.InAppBilling;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace EvtaVo.Tests
{
    /// <summary>
    /// The app on the console host, as examples/Start runs it: the server stand-in on 127.0.0.1,
    /// the app's server setting pointed at it, and a home folder of its own.
    /// </summary>
    sealed class AppRun : IDisposable
    {
        public readonly StandInServer Server = new StandInServer();
        public readonly string Home = Path.Combine(Path.GetTempPath(), "evtavo-" + Guid.NewGuid().ToString("N"));
        /// <summary>The app's files folder (Personal) under that home.</summary>
        public string Files => Path.Combine(Home, "Documents");
        readonly StringWriter output = new StringWriter();
        ConsoleHost host;
        int consumed;

        public AppRun()
        {
            Directory.CreateDirectory(Files);
            Environment.SetEnvironmentVariable("HOME", Home);
            Server.Start();
            Environment.SetEnvironmentVariable("EVTAVO_SERVER", Server.Address);
            SoundPlayer.StopPlayerAsync().Wait();
            ConsoleHost.Output = output;
            InAppBillingImplementation.Reset();
            PageLoader.CurrentSession = null;
            PageLoader.SessionExport = null;
            PageLoader.RetryCount = 0;
            PageLoader.LastShownUtc = default;
            PageLoader.PausedUtc = null;
            // Not yet on a page: Start waits for the session to open its first one.
            PageLoader.Phase = PageMode.Board;
            PageHelpers.PriceText = null;
        }

        public string Output => output.ToString();

        /// <summary>
        /// Marks the three prompts as answered "never", as a former session left them.
        /// </summary>
        public AppRun WithoutPrompts()
        {
            foreach (string flag in new[] { "rating.flag", "pause-prompt.flag", "stop-prompt.flag" })
            {
                File.WriteAllText(Path.Combine(Files, flag), "");
            }
            return this;
        }

        /// <summary>
        /// A record with a cloud account, held by the server and saved in the app's file; with
        /// paid, its cloud purchase is verified.
        /// </summary>
        public DocumentRecord WithRecord(bool paid = true, int credits = 10)
        {
            var record = new DocumentRecord { Id = Guid.NewGuid(), Description = "ada", PlayerName = "Ada" };
            Server.Records[record.Id] = new ServerRecord { Id = record.Id, Description = record.Description, PlayerName = record.PlayerName, SelectedId = 1, Credits = credits };
            if (paid)
            {
                Server.VerifyPurchase(record.Id, StandInServer.CloudProduct);
            }
            File.WriteAllText(Path.Combine(Files, "record.json"), JsonConvert.SerializeObject(record));
            return record;
        }

        public AppRun Start()
        {
            host = new ConsoleHost(new MainActivity());
            host.Start();
            WaitUntil(() => PageLoader.Phase == PageMode.Menu);
            Run("wait 100");
            return this;
        }

        /// <summary>
        /// Starts the app with a paid cloud account and lets the session start to its end.
        /// </summary>
        public DocumentRecord StartSession(int credits = 10)
        {
            DocumentRecord record = WithRecord(credits: credits);
            Start();
            WaitUntil(() => PageLoader.CurrentSession?.Version > 0);
            Run("wait 400");
            return record;
        }

        /// <summary>
        /// Opens the Levels page from the menu and waits for its items, the first one selected.
        /// </summary>
        public void OpenLevels()
        {
            Run("tap Levels");
            WaitForScreen("Button \"Meadows16283\"");
        }

        /// <summary>
        /// Runs the commands and returns what they printed.
        /// </summary>
        public string Run(params string[] commands)
        {
            int mark = output.GetStringBuilder().Length;
            foreach (string command in commands)
            {
                host.Execute(command);
            }
            return output.ToString().Substring(mark);
        }

        /// <summary>
        /// Lets the app run until it prints the expected text after what an earlier WaitFor
        /// found; returns all it printed from there.
        /// </summary>
        public string WaitFor(string expected, int timeoutMs = 15000)
        {
            int start = consumed, index = 0;
            WaitUntil(() => (index = Output.IndexOf(expected, start)) >= 0, timeoutMs);
            consumed = index + expected.Length;
            return Output.Substring(start, consumed - start);
        }

        /// <summary>
        /// Lets the app run until its screen shows the expected text; returns that screen.
        /// </summary>
        public string WaitForScreen(string expected, int timeoutMs = 15000)
        {
            string screen = "";
            WaitUntil(() => (screen = Run("screen")).Contains(expected), timeoutMs);
            return screen;
        }

        /// <summary>
        /// Lets the app run until the condition holds.
        /// </summary>
        public void WaitUntil(Func<bool> condition, int timeoutMs = 15000)
        {
            var clock = Stopwatch.StartNew();
            while (!condition())
            {
                Assert.True(clock.ElapsedMilliseconds < timeoutMs, "timed out; printed:\n" + Output.Substring(consumed));
                host.Execute("wait 50");
            }
        }

        public void Dispose()
        {
            // Work still under way (a download holding SoundPlayer's lock) ends before the next run.
            host?.Execute("wait 300");
            Server.Dispose();
            try
            {
                Directory.Delete(Home, true);
            }
            catch (IOException)
            {
            }
        }
    }
}
