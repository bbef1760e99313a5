using System;
using System.IO;
using System.Linq;
using App;
using Newtonsoft.Json;
using Xunit;

namespace EvtaVo.Tests
{
    /// <summary>
    /// These tests cover how a start or resume finds, drops or keeps the cloud record.
    /// </summary>
    public class SessionTests
    {
        [Fact]
        public void StartWithoutRecordAsksForRatingThenForTheDownload()
        {
            using var app = new AppRun().Start();

            app.WaitFor("dialog: s6806 | s6823 | [s6878] [s6885] [s6890]");
            app.Run("press s6890");
            // With no record there is no session; s6890 on the rating prompt writes the rating
            // flag and the download prompt follows.
            app.WaitFor("dialog: s7536 | s7561 | [s6878] [s6885] [s6890]");

            Assert.Null(PageLoader.CurrentSession);
            Assert.True(File.Exists(Path.Combine(app.Files, "rating.flag")));
        }

        [Fact]
        public void StartWithSavedCloudAccountReadsAndSavesTheRecord()
        {
            using var app = new AppRun().WithoutPrompts();
            DocumentRecord record = app.WithRecord(credits: 7);
            app.Start();

            // The record file is written after start returns, so the test polls for it.
            app.WaitUntil(() => File.ReadAllText(Path.Combine(app.Files, "record.json")).Contains("\"Credits\":7"));

            Assert.Equal(record.Id, PageLoader.CurrentSession.Id);
            Assert.Equal(7, PageLoader.CurrentSession.Credits);
            Assert.DoesNotContain("dialog:", app.Output);
        }

        [Fact]
        public void CloudAccountWithoutPaymentIsDroppedForThePlainPath()
        {
            using var app = new AppRun();
            // Without WithoutPrompts the plain path shows the rating prompt once the unpaid
            // account is dropped.
            app.WithRecord(paid: false);
            app.Start();

            app.WaitFor("dialog: Payment canceled");
            app.Run("press Ok");
            app.WaitFor("dialog: s6806");

            Assert.Null(PageLoader.CurrentSession);
        }

        [Fact]
        public void OtherCloudFailureShowsTheErrorAndTriesAgain()
        {
            using var app = new AppRun().WithoutPrompts();
            DocumentRecord record = app.WithRecord();
            // Clearing the server's records makes the lookup fail with an error other than
            // payment; Ok retries and fails again.
            app.Server.Records.Clear();
            app.Start();

            app.WaitFor("dialog: Payment cloud error");
            app.Run("press Ok");
            app.WaitFor("dialog: Payment cloud error");
        }

        [Fact]
        public void CloudAccountNameIsRefusedWithAReservedCharAndTakenWithout()
        {
            using var app = new AppRun().WithoutPrompts().Start();
            app.Run("tap Account");
            app.WaitFor("keyboard: shown");

            // A name with a space is refused with a toast.
            app.Run("type answerInput2 ada 99", "done answerInput2");
            app.WaitFor("shown: submitButton");
            string refused = app.Run("tap submitButton");
            Assert.Contains("toast: s5426", refused);

            // Surrounding spaces are trimmed: " ada_99 " is saved as "ada_99" both locally and on
            // the server.
            app.Run("type answerInput2  ada_99 ", "done answerInput2", "wait 300", "tap submitButton");
            app.WaitFor("shown: menuLayout");

            var saved = JsonConvert.DeserializeObject<DocumentRecord>(File.ReadAllText(Path.Combine(app.Files, "record.json")));
            Assert.Equal("ada_99", saved.Description);
            Assert.Equal("ada_99", app.Server.Records[saved.Id].Description);
            Assert.NotNull(PageLoader.SessionExport.Title);
        }

        [Fact]
        public void CloudAccountNameIsSentAgainAfterAFailedConnection()
        {
            using var app = new AppRun().WithoutPrompts().Start();
            app.Run("tap Account");
            app.WaitFor("keyboard: shown");
            string address = Environment.GetEnvironmentVariable("EVTAVO_SERVER");
            // The variable is process-wide; nothing listens on this local port, so the send fails
            // to connect.
            Environment.SetEnvironmentVariable("EVTAVO_SERVER", "http://127.0.0.1:9");

            app.Run("type answerInput2 ada", "done answerInput2");
            app.WaitFor("shown: submitButton");
            app.Run("tap submitButton");
            app.WaitFor("dialog: s5590 | s5627ConnectFailure | [s4329]");
            // The address is restored before Ok so the resend reaches the server.
            Environment.SetEnvironmentVariable("EVTAVO_SERVER", address);
            app.Run("press s4329");
            app.WaitFor("shown: menuLayout");

            Assert.Equal("ada", app.Server.Records.Values.Single().Description);
        }

        [Fact]
        public void ResumeAfterALongAbsenceStartsTheSessionAgain()
        {
            using var app = new AppRun().Start();
            // The first prompt comes once the start has found no record; the record comes after.
            app.WaitFor("dialog: s6806");
            app.WithRecord();
            // A short pause and resume must not start the session, even though a record now
            // exists.
            app.Run("pause", "resume", "wait 1500");
            Assert.Null(PageLoader.CurrentSession);

            app.Run("pause");
            // Moving the pause time an hour back makes the next resume count as a long absence.
            PageLoader.PausedUtc = DateTime.UtcNow.AddHours(-1);
            app.Run("resume");

            app.WaitUntil(() => PageLoader.CurrentSession != null);
        }
    }
}
