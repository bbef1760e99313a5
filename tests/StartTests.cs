using Xunit;

namespace EvtaVo.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartedActivityShowsTheMenuPage()
        {
            // WithoutPrompts keeps the start prompts away, so the menu page is the first screen.
            using var app = new AppRun().WithoutPrompts().Start();

            string screen = app.Run("screen");

            Assert.Contains("RelativeLayout menuLayout", screen);
            Assert.Contains("Button wordButton4 \"Levels\"", screen);
            Assert.DoesNotContain("letterPanel", screen);
            Assert.Contains("footer:", screen);
        }
    }
}
