using System.IO;
using System.Linq;
using App;
using EvtaVo.Server;
using Plugin.InAppBilling;
using Plugin.InAppBilling.Abstractions;
using Xunit;

namespace EvtaVo.Tests
{
    public class NavigationTests
    {
        /// <summary>
        /// A cloud account name typed on the Account page: the session's export is then loaded.
        /// </summary>
        static AppRun StartWithExport()
        {
            var app = new AppRun().WithoutPrompts().Start();
            app.Run("tap Account");
            app.WaitFor("keyboard: shown");
            app.Run("type answerInput2 ada", "done answerInput2");
            app.WaitFor("shown: submitButton");
            app.Run("tap submitButton");
            app.WaitFor("shown: menuLayout");
            return app;
        }

        [Fact]
        public void PagesSwitchWithTheirOwnButtons()
        {
            using var app = new AppRun().WithoutPrompts();
            app.StartSession();
            var steps = new (string Tap, string Panel, string Footer)[]
            {
                ("Lists", "menuPanelMiddle", "[Clear] [Back]"), ("Back", "menuLayout", ""),
                ("More", "menuPanelBottom", "[Keypad] [Rules] [Solver] [Results]"), ("Keypad", "keypadPanel", "[Back]"),
                ("Back", "menuLayout", ""), ("More", "menuPanelBottom", "[Keypad] [Rules] [Solver] [Results]"),
                ("Rules", "rulesPanel", "[Back]"), ("Back", "menuLayout", ""),
                ("More", "menuPanelBottom", "[Keypad] [Rules] [Solver] [Results]"), ("Solver", "solverPanel", "[Hint]"),
                ("Hint", "hintPanel2", "[Back]"), ("Back", "menuLayout", ""), ("About", "contentPanel", "[Clear] [Hint] [Next]"),
                ("Next", "resultPanel", "[Back]"), ("Levels", "letterPanel", "[Back]"), ("Back", "menuLayout", ""),
                ("Options", "mainScrollView", "[Back]"), ("Back", "menuLayout", ""), ("Board", "boardPanel", ""),
            };
            foreach (var (tap, panel, footer) in steps)
            {
                app.Run("tap " + tap);
                app.WaitFor("shown: " + panel);
                string screen = app.WaitForScreen("footer:" + (" " + footer).TrimEnd() + "\n");
                Assert.Single(new[] { "menuLayout", "menuPanelMiddle", "menuPanelBottom", "keypadPanel", "rulesPanel", "solverPanel",
                    "hintPanel2", "contentPanel", "resultPanel", "letterPanel", "mainScrollView", "boardPanel" }, name => screen.Contains(" " + name + "\n"));
                if (panel == "contentPanel")
                {
                    Assert.Contains("TextView versionText \"Android 10\"", screen);
                }
                if (panel == "mainScrollView")
                {
                    Assert.Contains("RadioButton optionRadio1 \"Sound\" (checked)", screen);
                }
            }
            Assert.Contains("EditText answerInput", app.Run("screen"));
        }

        [Fact]
        public void GuideLeadsThroughItsPagesToTheUpgradeUnlessOwned()
        {
            string[] pages = File.ReadAllText("Resources/values/strings.xml").Split("<item>").Skip(1).Select(item => item.Substring(0, item.IndexOf('<'))).ToArray();
            using (var app = new AppRun().WithoutPrompts().Start())
            {
                app.Run("tap Help");
                app.WaitFor("dialog: s11481 | " + pages[0] + " | [s11695] [s11725]");
                app.Run("press s11725");
                app.WaitFor("dialog: s11481 | " + pages[1] + " | [s11695] [s11725]");
                app.Run("press s11725");
                app.WaitFor("dialog: s11481 | " + pages[2] + " | [s11695] [s11725]");
                app.Run("press s11725");
                app.WaitFor("dialog: s11744 | s117671.99s12115USDs11854 | [s11695] [s11706]");
                app.Run("press s11706");
                app.WaitFor("dialog: s11481 | " + pages[2]);
            }
            using (var app = new AppRun().WithoutPrompts().Start())
            {
                InAppBillingImplementation.AddPurchase(ItemType.Subscription, StandInServer.CloudProduct);
                app.Run("tap Help");
                app.WaitFor("dialog: s11481 | " + pages[0]);
                app.Run("press s11725", "wait 100", "press s11725");
                app.WaitFor("dialog: s11481 | " + pages[2] + " | [s11695]\n");
            }
        }

        [Fact]
        public void TiltRunsTheWebScriptOnlyOnAChange()
        {
            using AppRun app = StartWithExport();
            string prefix = "web: " + PageLoader.SessionExport.Description + "StartAnimation";

            string tilts = app.Run("tilt 9 0 0", "tilt -9 0 0", "tilt -8 1 0", "tilt 0 9 0", "tilt 0 0 -9", "tilt 0 0 9", "tilt 0 -9 0");

            string[] expected = { "NotKnown", "TopFalse", "LeftFalse", "Between", "NotKnown" };
            Assert.Equal(expected.Select(o => prefix + o + "EndAnimation"), tilts.Split('\n').Where(line => line.StartsWith("web:")));
        }

        [Fact]
        public void ContinueOnTheHintPageShowsTheGameButtonsAndPlaysTheMusic()
        {
            using AppRun app = StartWithExport();
            Assert.Equal(1, app.Server.MediaRequests[PageLoader.SessionExport.Title]);
            app.Run("tap More");
            app.WaitFor("shown: menuPanelBottom");
            app.Run("tap Solver");
            app.WaitFor("shown: solverPanel");
            app.Run("tap Hint");
            app.WaitFor("shown: hintPanel2");

            app.Run("tap hintPanel2");

            app.WaitFor("sound: start");
            Assert.Equal(1, app.Server.MediaRequests[PageLoader.SessionExport.Title]);
            Assert.Contains("footer: [Back]\n", app.Run("screen"));
        }

        [Fact]
        public void ErrorReportSendsTheEventAndShowsTheHttpStatus()
        {
            using var app = new AppRun().WithoutPrompts();
            DocumentRecord record = app.StartSession();
            app.Server.Scripts.TryRemove((1, 1), out _);
            app.OpenLevels();

            app.Run("tap s16302 1");

            app.WaitFor("analytics: s11857 s272=" + record.Id + ", s6770=");
            app.WaitFor("dialog: s12051 | s11876s12016 | [s4329]");
        }

        [Fact]
        public void RepeatedFailuresReachEachRetryBranch()
        {
            using var app = new AppRun().WithoutPrompts().Start();

            app.Run("tap Levels");
            app.WaitFor("dialog: s12051 | s11876 | [s4329]");
            app.Run("press s4329");
            app.WaitFor("sound: start");
            app.WaitUntil(() => Directory.GetFiles(app.Files, "*.cache").Length == 1);
            // The retry's menu can come before the failed page's own switch when the sound is
            // fetched at once; Back then leads to the menu.
            app.Run("tap Back");
            app.WaitUntil(() => PageLoader.Phase == PageMode.Menu);

            app.Run("tap Levels");
            app.WaitFor("dialog: s12051");
            app.Run("press s4329");
            app.WaitFor("dialog: s9520 | s9541");
            app.Run("press Forgot Password", "wait 300", "tap Back");
            app.WaitFor("shown: menuLayout");

            app.Run("tap Levels");
            app.WaitFor("dialog: s12051");
            app.Run("press s4329");
            app.WaitFor("dialog: s11441 | s11452 | [s4329]");
            Assert.Empty(Directory.GetFiles(app.Files, "*.cache"));
        }

        [Fact]
        public void SearchButtonSavesTheQueryAsThePlayerName()
        {
            using var app = new AppRun().WithoutPrompts();
            DocumentRecord record = app.StartSession();

            app.Run("type queryInput Bea", "tap searchButton");

            app.WaitUntil(() => app.Server.Records[record.Id].PlayerName == "Bea");
            Assert.Equal("Bea", PageLoader.CurrentSession.PlayerName);
        }
    }
}
