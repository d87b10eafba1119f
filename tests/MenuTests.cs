// The title and main menu jobs, run through the start.
using Xunit;

namespace Splash.Tests
{
    public class MenuTests
    {
        const string SkipIntro = "wait 60\nKMConfirm\nwait 30\nKMConfirm\nwait 300\n";

        [Fact]
        public void SkippingTheIntroReachesTheMainMenu()
        {
            string output = Game.Run("TitleScreen", SkipIntro);
            Assert.Contains("[scene] NewMenu", output);
            Assert.Contains("Menu SET ACTIVE: MainMenu", output);
        }
    }
}
