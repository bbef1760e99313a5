using System.Collections.Generic;
using System.Linq;
using App;
using EvtaVo.Server;
using Plugin.InAppBilling;
using Plugin.InAppBilling.Abstractions;
using Xunit;

namespace EvtaVo.Tests
{
    public class ItemTests
    {
        static int Count(string text, string part) => text.Split('\n').Count(line => line.Contains(part));

        [Fact]
        public void LevelsPageListsTheItemsAndOneTilePerLevel()
        {
            using var app = new AppRun().WithoutPrompts();
            DocumentRecord record = app.WithRecord();
            app.Server.Records[record.Id].Progress[1] = 2;
            app.Start();
            app.WaitUntil(() => PageLoader.CurrentSession?.Version > 0);

            app.Run("wait 400", "tap Levels");
            string screen = app.WaitForScreen("Button \"Meadows16283\"");

            Assert.Contains("TextView levelText \"s16220\"", screen);
            Assert.Contains("Button \"Meadows16283\"", screen);
            Assert.Contains("Button \"Garden\"", screen);
            Assert.Equal(3, Count(screen, "TextView \"s16302\""));
            Assert.True(screen.IndexOf("{level}") < screen.IndexOf("{level_current}"));
            Assert.Equal(1, Count(screen, "{level_current}"));
        }

        [Fact]
        public void FreeAndZeroPriceItemsLoadAtOnceAndTheSelectedOneDoesNothing()
        {
            using var app = new AppRun().WithoutPrompts();
            DocumentRecord record = app.StartSession();
            app.OpenLevels();

            Assert.DoesNotContain("progressLayout", app.Run("tap Meadows16283", "wait 300"));

            Assert.Contains("shown: progressLayout", app.Run("tap Garden"));
            app.WaitForScreen("Button \"Gardens16283\"");
            Assert.Contains(2, app.Server.Records[record.Id].Unlocked);

            app.Run("tap Meadow");
            app.WaitForScreen("Button \"Meadows16283\"");
            Assert.Equal(1, PageLoader.CurrentSession.SelectedId);
        }

        [Fact]
        public void PaidItemsNeedCreditsOrAPurchase()
        {
            using var app = new AppRun().WithoutPrompts();
            DocumentRecord record = app.StartSession(credits: 10);
            app.OpenLevels();

            app.Run("tap Castle");
            app.WaitFor("dialog: s10795 | s10822 | [s10865] [s6248]");
            app.Run("press s6248", "wait 300");
            Assert.Equal(10, app.Server.Records[record.Id].Credits);
            app.Run("tap Castle");
            app.WaitFor("dialog: s10795 | s10822");
            app.Run("press s10865");
            app.WaitForScreen("Button \"Castles16283\"");
            Assert.Equal(5, app.Server.Records[record.Id].Credits);

            app.Run("tap Tower");
            app.WaitFor("dialog: s10795 | s10878 | [1.99s12115USD] [s6248]");
            app.Run("press 1.99s12115USD");
            app.WaitFor("billing: purchase of item.tower not paid");
            app.WaitFor("dialog: s12051 | s11876");
            Assert.Equal(3, PageLoader.CurrentSession.SelectedId);

            app.Run("press s4329");
            InAppBillingImplementation.AddPurchase(ItemType.Subscription, "item.tower");
            app.Run("tap Tower");
            app.WaitFor("toast: s10764");
            app.WaitForScreen("Button \"Towers16283\"");
        }

        [Fact]
        public void LevelCaptionPlaysItsLevelOnTheImagePage()
        {
            using var app = new AppRun().WithoutPrompts();
            DocumentRecord record = app.StartSession();
            app.OpenLevels();

            app.Run("tap s16302 2");
            app.WaitFor("shown: imageHolder");

            app.WaitUntil(() => app.Server.Records[record.Id].Progress.GetValueOrDefault(1) == 2);
        }

        [Fact]
        public void ListsPageShowsTheTopAndRecentScores()
        {
            using var app = new AppRun().WithoutPrompts();
            foreach (int credits in new[] { 1, 2, 3 })
            {
                var other = new ServerRecord { Id = System.Guid.NewGuid(), PlayerName = "p" + credits, Credits = credits, SavedStamp = credits };
                app.Server.Records[other.Id] = other;
            }
            app.StartSession();

            app.Run("tap Lists");
            app.WaitFor("shown: menuPanelMiddle");
            string screen = app.Run("screen");

            Assert.Contains("TextView infoText \"s16321\"", screen);
            Assert.Equal(3, Count(screen, "Button \"s16346\""));
            Assert.Equal(3, Count(screen, "Button \"s16381\""));
            Assert.Contains("footer: [Clear] [Back]", screen);
        }
    }
}
