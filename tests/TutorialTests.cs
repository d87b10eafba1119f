// The tutorial jobs, reached from the main menu's TUTORIAL entry.
using System;
using Xunit;

namespace Splash.Tests
{
    public class TutorialTests
    {
        // TUTORIAL is two entries above VERSUS; P1's pad then joins from its HUD panel.
        const string ToTutorial = "wait 60\nKMConfirm\nwait 30\nKMConfirm\nwait 300\nKMVertical+\nwait 10\nKMVertical+\nwait 10\nKMJump\nwait 400\n"
            + "P1.Action1\nwait 400\n";
        /// <summary>
        /// Opens the pause menu with START, steps down with the stick, then confirms with Action1.
        /// </summary>
        const string PauseAndPickNext = "P1.Start\nwait 10\nP1.LeftStickDown 3\nwait 5\nP1.Action1\n";

        [Fact]
        public void EachPhaseAdvancesWhenDoneAndTheTutorialEndsOnTheMenu()
        {
            // Move, shoot, jetpack, an air stomp (up, arm with the trigger, push down), then the super.
            string script = ToTutorial + "P1.LeftStickRight 90\nwait 60\nP1.RightStickRight 90\nwait 60\nP1.LeftStickUp 60\nwait 60\n"
                + "P1.LeftStickUp 40\nP1.LeftStickUp+P1.RightTrigger 2\nP1.LeftStickDown 15\nwait 120\nP1.Action3\nwait 900\n";
            string output = Game.Run("TitleScreen", script);
            // Each phase writes one hint under LoadController, so their order is the order of the
            // phases.
            string[] hints = Game.Lines(output, "[text] LoadController/");
            // The prefix "[text] LoadController/" is 22 characters, so "[text]
            // LoadController/MOVE: ..." yields the name before the colon, MOVE.
            Assert.Equal(new[] { "MOVE", "SHOOT", "JETPACK", "STOMP", "SUPER" }, Array.ConvertAll(hints, h => h.Substring(22, h.IndexOf(':') - 22)));
            Assert.Equal(new[] { "TitleScreen", "NewMenu", "Tutorial", "NewMenu" }, Game.Scenes(output));
            // The reset log is searched only after the last NewMenu marker, so it has to come from
            // the return to the menu.
            Assert.Contains("[log] CALLING RESET!", output.Substring(output.LastIndexOf("[scene] NewMenu", StringComparison.Ordinal)));
        }

        [Fact]
        public void ThePauseMenuRestartsTrainsAndGoesBackToTheMenu()
        {
            // The walk ends the MOVE phase; then a restart from the first pause entry and three
            // picks of the next entry follow, each with time to load.
            string script = ToTutorial + "P1.LeftStickRight 90\nwait 30\nP1.Start\nwait 10\nP1.Action1\nwait 300\n"
                + PauseAndPickNext + "wait 300\n" + PauseAndPickNext + "wait 600\n" + PauseAndPickNext + "wait 600\n";
            string output = Game.Run("TitleScreen", script);
            Assert.Equal(new[] { "TitleScreen", "NewMenu", "Tutorial", "NewMenu" }, Game.Scenes(output));
            Assert.Contains("[text] LoadController/SHOOT: SHOOT", output);
            // A P4 player character appears only once training has begun, after the Tutorial scene
            // has loaded.
            int training = output.IndexOf("[text] PlayerCharacter(Clone)/PlayerNumber/Number: P4", StringComparison.Ordinal);
            Assert.True(training > output.IndexOf("[scene] Tutorial", StringComparison.Ordinal));
            // No error may be logged from the training onward.
            Assert.DoesNotContain("[error]", output.Substring(training));
        }

        [Fact]
        public void StartResumesTheTutorialAndPausesItAgain()
        {
            // Pause, resume with START, walk (the MOVE phase ends), pause again, EXIT TO MENU (up wraps to it).
            string script = ToTutorial + "P1.Start\nwait 10\nP1.Start\nwait 10\nP1.LeftStickRight 90\nwait 30\n"
                + "P1.Start\nwait 10\nP1.LeftStickUp 3\nwait 5\nP1.Action1\nwait 300\n";
            string output = Game.Run("TitleScreen", script);
            string[] lines = Game.Lines(output, "[");
            // Keeps only the pause and play logs and the SHOOT hint, so their relative order can
            // be compared.
            string[] pauses = Array.FindAll(lines, l => l.StartsWith("[log] PAUSE") || l == "[log] PLAY" || l.StartsWith("[text] LoadController/SHOOT"));
            // The SHOOT hint falls between PLAY and the second PAUSE, so MOVE was finished while
            // the game was running.
            Assert.Equal(new[] { "[log] PAUSE: P1", "[log] PLAY", "[text] LoadController/SHOOT: SHOOT", "[log] PAUSE: P1" }, pauses);
            Assert.Equal(new[] { "TitleScreen", "NewMenu", "Tutorial", "NewMenu" }, Game.Scenes(output));
        }
    }
}
