using System.Linq;
using App;
using Xunit;

namespace EvtaVo.Tests
{
    public class SceneTests
    {
        /// <summary>
        /// Counts the output lines that begin with the given text.
        /// </summary>
        static int Lines(string output, string start) => output.Split('\n').Count(line => line.StartsWith(start));

        /// <summary>
        /// A script is stored under level 1 before the session starts; with null the server keeps
        /// its own script.
        /// </summary>
        static AppRun PlayLevelOne(string script = null)
        {
            var app = new AppRun().WithoutPrompts();
            if (script != null)
            {
                app.Server.Scripts[(1, 1)] = script;
            }
            app.StartSession();
            app.OpenLevels();
            app.Run("tap s16302 1");
            return app;
        }

        [Fact]
        public void ScriptWithEveryKindOfStepPlaysToItsEnd()
        {
            using AppRun app = PlayLevelOne();

            app.WaitFor("shown: imageHolder");
            app.WaitFor("dialog: s4318 | Look around, Ada. | [s4329]");
            Assert.Contains("ImageView [1x1]", app.Run("screen"));
            app.Run("press s4329", "wait 100", "tap ImageView");
            app.WaitForScreen("TextView \"Left\"");
            app.Run("tap Left");
            string screen = app.WaitForScreen("footer: [Clear]");

            Assert.Contains("TextView (label_textView) \"You walk to the river.\"", screen);
            // The chime starts unawaited, so its start may come before or after the message.
            app.WaitUntil(() => Lines(app.Output, "sound: start") == 2);
            Assert.Equal(1, app.Server.MediaRequests["chime"]);
            Assert.Equal(1, app.Server.MediaRequests["bell"]);
            Assert.False(app.Server.MediaRequests.ContainsKey("door"));
        }

        [Fact]
        public void BrokenScriptIsReportedAndTheRetryFollows()
        {
            using AppRun app = PlayLevelOne("<script><s4241>soon</s4241><s4285 /></script>");

            app.WaitFor("analytics: s11857");
            app.WaitFor("dialog: s12051 | s11876 | [s4329]");
            // After the report, Ok returns to the menu and the scene never reaches its clear
            // button.
            app.Run("press s4329");
            app.WaitFor("shown: menuLayout");

            Assert.Equal(1, app.Server.MediaRequests["s5813"]);
            Assert.DoesNotContain("shown: clearButton", app.Output);
        }

        [Fact]
        public void SoundIsDownloadedOnceThenPlayedFromTheCache()
        {
            using AppRun app = PlayLevelOne("<script><s4193>chime</s4193><s4241>300</s4241><s4193>chime</s4193>"
                + "<s4241>300</s4241><s4193>bell</s4193><s4241>300</s4241><s4193>chime</s4193><s4285 /></script>");

            app.WaitFor("shown: clearButton");
            // Chime plays three times but is requested once; later plays come from the cache.
            app.WaitUntil(() => Lines(app.Output, "sound: start") == 3);
            // Output is captured now so the stop count excludes what pause and resume add.
            string played = app.Output;
            Assert.Equal(1, app.Server.MediaRequests["chime"]);
            Assert.Equal(2, Lines(played, "sound: stop"));

            Assert.StartsWith("sound: pause", app.Run("pause"));
            Assert.StartsWith("sound: start", app.Run("resume"));
        }
    }
}
