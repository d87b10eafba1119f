// The older menu scenes and the name label, run through the start.
using Xunit;

namespace Splash.Tests
{
    public class OldMenuTests
    {
        /// <summary>
        /// Leaves the main menu for the Options scene: two steps of KMVertical- from the first
        /// entry, then KMJump; the tests below start from this.
        /// </summary>
        const string ToOptions = "wait 5\nKMVertical- 2\nKMJump\nwait 5\n";

        [Fact]
        public void TheOlderMenusReachCharMenuAndOptionsAndComeBack()
        {
            // Three more KMVertical- steps and KMJump return from Options; ToOptions re-enters,
            // KMCancel also returns, and KMJump then opens CharMenu.
            string script = ToOptions + "KMVertical- 2\nKMVertical- 2\nKMVertical- 2\nKMJump\nwait 5\n"
                + ToOptions + "KMCancel\nwait 5\nKMJump\nwait 30\n";
            string output = Game.Run("MainMenu", script);
            Assert.Equal(new[] { "MainMenu", "Options", "MainMenu", "Options", "MainMenu", "CharMenu" }, Game.Scenes(output));
        }

        [Fact]
        public void TheNameIsTypedUpperCasedAndBackspaceRemovesOne()
        {
            // The literal \b pairs are two backspaces, so SPLASH loses SH and the y gives SPLAY.
            string output = Game.Run("MainMenu", ToOptions + "type splash\ntype \\b\\b\ntype y\nwait 2\n");
            Assert.Contains("[text] PlayerName: SPLASH", output);
            // Only the last PlayerName line has to show the edited name.
            Assert.EndsWith("[text] PlayerName: SPLAY", Game.Lines(output, "[text] PlayerName")[^1]);
        }

        [Fact]
        public void TheMainMenuWrapsFromTheFirstEntryToQuit()
        {
            // KMVertical+ from the first entry wraps to the last one, Quit.
            string output = Game.Run("MainMenu", "wait 5\nKMVertical+ 2\nKMJump\nwait 5\n");
            Assert.Contains("[quit]", output);
        }
    }
}
