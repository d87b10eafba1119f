// The versus match jobs, reached as a player reaches them: the menu, four pads, the rules, the stage.
using System;
using Xunit;

namespace Splash.Tests
{
    public class MatchTests
    {
        // Title, LOCAL, four pads join and pick CAT, ROBO, SHIN and SHINOBI.
        const string FourPads = "wait 60\nKMConfirm\nwait 30\nKMConfirm\nwait 300\nKMJump\nwait 60\n"
            + "P1.Action1\nP2.Action1\nP3.Action1\nP4.Action1\nwait 10\nP4.LeftStickLeft 10\n"
            + "P1.LeftStickUp+P2.LeftStickUp+P3.LeftStickUp+P4.LeftStickUp 45\nwait 5\nP1.Action1\nP2.Action1\nP3.Action1\nP4.Action1\nwait 30\n";
        // OPTIONS held, then STOCKS with one life.
        const string OneStock = "P1.Action3 80\nwait 40\nP1.LeftStickDown 3\nwait 10\nP1.LeftStickRight 3\nwait 10\nP1.LeftStickDown 3\nwait 10\n"
            + "P1.LeftStickLeft 3\nwait 10\nP1.LeftStickLeft 3\nwait 10\nP1.Action2\nwait 60\n";
        // OPTIONS held, then a one-minute time match.
        const string OneMinute = "P1.Action3 80\nwait 40\nP1.LeftStickDown 3\nwait 10\nP1.LeftStickDown 3\nwait 10\n"
            + "P1.LeftStickLeft 3\nwait 10\nP1.LeftStickLeft 3\nwait 10\nP1.Action2\nwait 60\n";
        // START, then CONFIRM the first stage.
        const string FirstStage = "P1.Start\nwait 60\nP1.Action1\nwait 400\n";
        // P1, P2 and P3 walk off the floor one after the other.
        const string ThreeFall = "P1.LeftStickLeft 150\nwait 60\nP2.LeftStickRight 150\nwait 60\nP3.LeftStickLeft 200\nwait 900\n";

        [Fact]
        public void AStockMatchEndsOnTheVictoryScreenWithTheLastOneStandingFirst()
        {
            string output = Game.Run("TitleScreen", FourPads + OneStock + FirstStage + ThreeFall);
            Assert.Equal(new[] { "TitleScreen", "NewMenu", "Kittymanjaro", "NewMenu" }, Game.Scenes(output));
            Assert.Contains("[text] Victory/Row1/PlayerName: PLAYER 4", output);
            Assert.Contains("[text] Victory/Row1/Rank:  1ST", output);
            Assert.Contains("[text] Victory/Row4/PlayerName: PLAYER 1", output);
            Assert.Contains("[text] Victory/Row2/Score: TIME: 0:", output);
            Assert.DoesNotContain("[error]", output);
        }

        [Fact]
        public void ATiedTimedMatchGoesToSuddenDeath()
        {
            string output = Game.Run("TitleScreen", FourPads + OneMinute + FirstStage + "wait 3600\n" + ThreeFall);
            int end = output.IndexOf("[text] GameManager/Timer: 0:00", StringComparison.Ordinal);
            Assert.True(end > 0);
            Assert.Contains("[log] Bomb exploding", output.Substring(end));
            Assert.Contains("[text] Victory/Row1/PlayerName: PLAYER 4", output);
            Assert.Contains("[text] Victory/Row1/Score: KILLS: 0\\nOUTS: 0", output);
        }

        [Fact]
        public void PauseVotesAndResume()
        {
            string script = FourPads + FirstStage
                + "P2.Start\nwait 30\nP1.Action1\nwait 30\nP1.Action2\nwait 30\nP2.Start\nwait 120\n"
                + "P3.Start\nwait 30\nP1.Action1\nwait 10\nP2.Action1\nwait 10\nP3.Action1\nwait 10\nP4.Action1\nwait 600\n";
            string output = Game.Run("TitleScreen", script);
            string[] pauses = Array.FindAll(Game.Lines(output, "[log] P"), l => l.StartsWith("[log] PAUSE: ") || l == "[log] PLAY");
            Assert.Equal(new[] { "[log] PAUSE: P2", "[log] PLAY", "[log] PAUSE: P3" }, pauses);
            Assert.Contains("[text] PauseScreen/PauseMenuPanel/P1/Quit: QUIT", output);
            Assert.Contains("[log] QUIT START PLAYER: P2", output);
            Assert.Equal("NewMenu", Game.Scenes(output)[^1]);
        }

        [Fact]
        public void UnpluggingAPadPausesTheMatch()
        {
            string output = Game.Run("TitleScreen", FourPads + FirstStage + "unplug P2\nwait 30\n");
            Assert.Contains("[log] PAUSE: P2", output);
        }
    }
}
