using System.IO;
using System.Linq;
using App;
using EvtaVo.Server;
using Plugin.InAppBilling;
using Plugin.InAppBilling.Abstractions;
using Xunit;

namespace EvtaVo.Tests
{
    /// <summary>
    /// Each test drives one app run through scripted taps and presses, then checks its output,
    /// files and the server's stored state.
    /// </summary>
    public class PurchaseTests
    {
        /// <summary>
        /// The price button's label as the dialog shows it; both the dialog check and the press
        /// command must match it exactly.
        /// </summary>
        const string PriceButton = "s82301.99s12115USDs8251";

        /// <summary>
        /// The help button of a player with a record offers the cloud product: CheckPurchaseAsync.
        /// </summary>
        static void OpenCloudPurchase(AppRun app)
        {
            app.Run("tap Help");
            app.WaitFor("dialog: s11481 | s11490 | [s11684] [s11695]");
            // Each press follows a wait for its dialog, so a press never lands on the previous
            // screen.
            app.Run("press s11684");
            app.WaitFor("dialog: s7993 | s8036 | [s4329]");
            app.Run("press s4329");
        }

        [Fact]
        public void CloudPurchaseUnpaidOrCancelledOpensNoAccountPage()
        {
            using var app = new AppRun().WithoutPrompts();
            app.StartSession();

            OpenCloudPurchase(app);
            app.WaitFor("dialog: s8254 | s8303 | [" + PriceButton + "] [s8398]");
            // The pause gives the cancelled dialog time to close before the helper taps Help
            // again.
            app.Run("press s8398", "wait 300");

            OpenCloudPurchase(app);
            app.WaitFor("dialog: s8254");
            app.Run("press " + PriceButton);
            app.WaitFor("billing: purchase of " + StandInServer.CloudProduct + " not paid");
            app.WaitFor("dialog: s12051 | s11876");

            // This checks the whole output, so it covers both the cancel and the unpaid attempt.
            Assert.DoesNotContain("menuPanelTop", app.Output);
        }

        [Fact]
        public void CloudPurchaseOwnedOrBoughtOpensTheAccountPage()
        {
            using (var app = new AppRun().WithoutPrompts())
            {
                app.StartSession();
                // An owned subscription opens the account page without the price dialog.
                InAppBillingImplementation.AddPurchase(ItemType.Subscription, StandInServer.CloudProduct);
                OpenCloudPurchase(app);
                app.WaitFor("toast: s8199");
                app.WaitFor("shown: menuPanelTop");
            }
            // A new run is used so the account page shown in the first case cannot satisfy this
            // case's waits.
            using (var app = new AppRun().WithoutPrompts())
            {
                app.StartSession();
                // An owned in-app purchase still shows the price dialog, and billing reports it
                // unpaid, yet the account page opens.
                InAppBillingImplementation.AddPurchase(ItemType.InAppPurchase, StandInServer.CloudProduct);
                OpenCloudPurchase(app);
                app.WaitFor("dialog: s8254");
                app.Run("press " + PriceButton);
                app.WaitFor("billing: purchase of " + StandInServer.CloudProduct + " not paid");
                app.WaitFor("toast: s8199");
                app.WaitFor("shown: menuPanelTop");
            }
        }

        [Fact]
        public void RatingPromptYesOpensTheStoreAndTheDownloadPromptRegistersTheDevice()
        {
            using var app = new AppRun().Start();

            app.WaitFor("dialog: s6806 | s6823");
            app.Run("press s6878");
            app.WaitFor("dialog: s7115 | s7154 | [s7336] [s5929] [s6890]");
            app.Run("press s7336");
            app.WaitFor("intent: android.intent.action.VIEW s3557");
            // The rating flag is written when Yes opens the store.
            Assert.True(File.Exists(Path.Combine(app.Files, "rating.flag")));

            app.WaitFor("dialog: s7536 | s7561");
            app.Run("press s6878");
            app.WaitFor("dialog: s9520 | s9541 | (text box) | [Ok] [Forgot Password]");
            app.Run("enter 123456", "press Ok");
            app.WaitFor("dialog: s9520 | Device 123456 registered | [s4329]");
            Assert.True(app.Server.DeviceCodes.ContainsKey("123456"));
            // Registering a device leaves the stop flag unwritten, so the download prompt can come
            // again.
            Assert.False(File.Exists(Path.Combine(app.Files, "stop-prompt.flag")));
        }

        [Fact]
        public void RatingPromptNoLeadsToTheNamedMessage()
        {
            using var app = new AppRun().Start();

            app.WaitFor("dialog: s6806 | s6823");
            app.Run("press s6885");
            app.WaitFor("dialog: s6806 | s6921 | [s7097] [s5929] [s5036]");
            app.Run("press s7097");
            app.WaitFor("dialog: s7097 | s9664 | (text box)");
            app.Run("enter Lovely scenes", "press Ok");
            app.WaitFor("dialog: s7097 | s9701 | [s4329]");

            Assert.Equal("Lovely scenes", app.Server.NamedMessages.Single().Text);
            // Answering No writes no rating flag; only the download prompt's third button below
            // writes the stop flag.
            Assert.False(File.Exists(Path.Combine(app.Files, "rating.flag")));
            app.Run("press s4329");
            app.WaitFor("dialog: s7536");
            app.Run("press s6890");
            Assert.True(File.Exists(Path.Combine(app.Files, "stop-prompt.flag")));
        }

        [Fact]
        public void LoadedItemPromptSavesTheTypedValueInTheRecord()
        {
            using var app = new AppRun().WithoutPrompts();
            // Removing the flag lets the item prompt show; pressing s6890 at the end writes it
            // again.
            File.Delete(Path.Combine(app.Files, "pause-prompt.flag"));
            DocumentRecord record = app.StartSession();
            app.OpenLevels();

            app.Run("tap Garden");
            app.WaitFor("dialog: s7353 | s7376 | [s6878] [s6885] [s6890]");
            app.Run("press s6878");
            app.WaitFor("dialog: s9177 | s9200 | (text box)");
            // The item's page loads meanwhile and reads the record; the value is typed after it.
            app.WaitForScreen("Button \"Gardens16283\"");
            app.Run("enter blue", "press Ok");
            app.WaitFor("dialog: s9440 | s9465 | [s4329]");
            Assert.Equal("blue", app.Server.Records[record.Id].Value);

            // The Ok path writes no flag, so the next item asks again.
            app.Run("press s4329", "tap Meadow");
            app.WaitFor("dialog: s7353");
            app.Run("press s6890");
            Assert.True(File.Exists(Path.Combine(app.Files, "pause-prompt.flag")));
        }

        [Fact]
        public void HandlersDoNothingWithoutInputAndTellAWrongDeviceCode()
        {
            using var app = new AppRun().WithoutPrompts().Start();
            var loader = (IPageLoader)MainActivity.Instance;

            // The handlers open dialogs, so they are run on the UI thread.
            MainActivity.Instance.RunOnUiThread(() => PageLoader.EnterDeviceCode(loader));
            app.WaitFor("dialog: s9520");
            // A code the server has not registered gets the error dialog and is not stored.
            app.Run("enter 12", "press Ok");
            app.WaitFor("dialog: s9574 | s9599 | [s4329]");
            app.Run("press s4329");

            // All three handlers are queued together; with no input typed, each must close without
            // sending and without a follow-up dialog.
            MainActivity.Instance.RunOnUiThread(() =>
            {
                PageLoader.EnterDeviceCode(loader);
                PageLoader.EnterNamedMessage(loader);
                PageLoader.EnterValue(loader);
            });
            app.WaitFor("dialog: s9177");
            string quiet = app.Run("press Forgot Password", "press Ok", "press Forgot Password", "wait 500");

            Assert.DoesNotContain("dialog:", quiet);
            Assert.Empty(app.Server.NamedMessages);
            Assert.Empty(app.Server.DeviceCodes);
        }
    }
}
