// The versus match jobs, reached as a player reaches them: the menu, four pads, the rules, the stage.
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace Splash.Tests
{
    public class MatchTests
    {
        // Title, LOCAL, four pads join and pick CAT, OWL, LUCHA and SHIN.
        internal const string FourPads = Join + "P4.LeftStickLeft 10\n" + Up + Pick;
        // Title, then LOCAL.
        const string ToLocal = "wait 60\nKMConfirm\nwait 30\nKMConfirm\nwait 300\nKMJump\nwait 60\n";
        // Title, LOCAL, four pads join; their cursors move (19 frames a square), go up to the
        // first row (45 frames) or the second (30), and all four pick.
        const string Join = ToLocal + "P1.Action1\nP2.Action1\nP3.Action1\nP4.Action1\nwait 10\n";
        const string Up = "P1.LeftStickUp+P2.LeftStickUp+P3.LeftStickUp+P4.LeftStickUp 45\n";
        const string Pick = "wait 5\nP1.Action1\nP2.Action1\nP3.Action1\nP4.Action1\nwait 30\n";
        // OPTIONS held, then STOCKS with one life.
        const string OneStock = "P1.Action3 80\nwait 40\nP1.LeftStickDown 3\nwait 10\nP1.LeftStickRight 3\nwait 10\nP1.LeftStickDown 3\nwait 10\n"
            + "P1.LeftStickLeft 3\nwait 10\nP1.LeftStickLeft 3\nwait 10\nP1.Action2\nwait 60\n";
        // OPTIONS held, then a one-minute time match.
        const string OneMinute = "P1.Action3 80\nwait 40\nP1.LeftStickDown 3\nwait 10\nP1.LeftStickDown 3\nwait 10\n"
            + "P1.LeftStickLeft 3\nwait 10\nP1.LeftStickLeft 3\nwait 10\nP1.Action2\nwait 60\n";
        // OPTIONS held, then LINKED TEAM, STOCKS with two lives.
        const string LinkedTwoStocks = "P1.Action3 80\nwait 40\nP1.LeftStickRight 3\nwait 10\nP1.LeftStickDown 3\nwait 10\nP1.LeftStickRight 3\nwait 10\n"
            + "P1.LeftStickDown 3\nwait 10\nP1.LeftStickLeft 3\nwait 10\nP1.Action2\nwait 60\n";
        // START, then CONFIRM the first stage.
        const string FirstStage = "P1.Start\nwait 60\nP1.Action1\nwait 400\n";
        // The same, up to the stage's intro (130 frames after CONFIRM; "blast!" comes 400 frames after it).
        const string IntoTheIntro = "P1.Start\nwait 60\nP1.Action1\nwait 130\n";
        // P1, P2 and P3 walk off the floor one after the other.
        const string ThreeFall = "P1.LeftStickLeft 150\nwait 60\nP2.LeftStickRight 150\nwait 60\nP3.LeftStickLeft 200\nwait 900\n";

        // The fighters' places, read in the test process.
        static UnityEngine.Vector3[] Places()
        {
            return UnityEngine.Object.FindObjectOfType<GameManager>().players.Select(p => p.transform.position).ToArray();
        }

        // Plays on through the intro, input held, and checks that nobody moved and START did not pause.
        static void StillThroughTheIntro(string held)
        {
            Assert.True(UnityEngine.Object.FindObjectOfType<GameManager>().Intro);
            UnityEngine.Vector3[] before = Places();
            string output = Game.PlayHere(held + " 100\n");
            Assert.True(UnityEngine.Object.FindObjectOfType<GameManager>().Intro);
            Assert.Equal(before, Places());
            Assert.DoesNotContain("[log] PAUSE", output);
        }

        [Fact]
        public void AStockMatchEndsOnTheVictoryScreenWithTheLastOneStandingFirst()
        {
            Game.RunHere("TitleScreen", FourPads + OneStock + IntoTheIntro);
            StillThroughTheIntro("P1.LeftStickRight+P1.Start");
            string output = Game.PlayHere("wait 169\n" + ThreeFall);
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
            // P1 votes, withdraws and votes again before the resume; in the next pause that vote is gone.
            string script = FourPads + FirstStage
                + "P2.Start\nwait 30\nP1.Action1\nwait 30\nP1.Action2\nwait 30\nP1.Action1\nwait 30\nP2.Start\nwait 120\n"
                + "P3.Start\nwait 30\nP2.Action1\nwait 10\nP3.Action1\nwait 10\nP4.Action1\nwait 600\n";
            Assert.NotEqual("NewMenu", Game.Scenes(Game.RunHere("TitleScreen", script))[^1]);
            string output = Game.PlayHere("P1.Action1\nwait 600\n");
            string[] pauses = Array.FindAll(Game.Lines(output, "[log] P"), l => l.StartsWith("[log] PAUSE: ") || l == "[log] PLAY");
            Assert.Equal(new[] { "[log] PAUSE: P2", "[log] PLAY", "[log] PAUSE: P3" }, pauses);
            Assert.Contains("[text] PauseScreen/PauseMenuPanel/P1/Quit: QUIT", output);
            Assert.Contains("[log] QUIT START PLAYER: P2", output);
            Assert.Equal("NewMenu", Game.Scenes(output)[^1]);
        }

        [Fact]
        public void UnpluggingAPadPausesTheMatch()
        {
            // P2's pad is unplugged, then P4's: P3's pad still votes.
            string output = Game.Run("TitleScreen", FourPads + FirstStage + "unplug P2\nwait 30\nunplug P4\nwait 30\nP3.Action1\nwait 30\n");
            Assert.Contains("[log] PAUSE: P2", output);
            Assert.Contains("[text] PauseScreen/PauseMenuPanel/P3/Quit: QUIT", output);
        }

        [Fact]
        public void TheKeyboardPlayerPicksWithTheMouseAndSoaksThePadPlayerWhereTheMouseIs()
        {
            // P1's pad and the keyboard join; P1 picks CAT, the mouse goes onto OWL (screen pixels:
            // 100 a world unit at the menu's camera) and KMJump picks it. In the match the keyboard
            // walks left and fires at the mouse, put on P1 as the stage's camera now shows it.
            string join = ToLocal + "P1.Action1\nKMHorizontal+\nwait 10\nP1.LeftStickUp 45\nwait 5\nP1.Action1\nmouse 640 860\nKMJump\nwait 30\n";
            string output = Game.Run("TitleScreen", join + OneStock + FirstStage + "KMHorizontal- 60\nmouse 550 324\nKMFire 150\nwait 400\n");
            Assert.Contains("[text] CharaSelect/Squares/OWL/PlayerSelect(Clone)/Number: P2", output);
            Assert.Equal(new[] { "TitleScreen", "NewMenu", "Kittymanjaro", "NewMenu" }, Game.Scenes(output));
            Assert.Contains("[text] Victory/Row1/PlayerName: PLAYER 2", output);
            Assert.Contains("[text] Victory/Row1/Score: KILLS: 1", output);
            Assert.DoesNotContain("[error]", output);
        }

        static string Down(int rows)
        {
            return string.Concat(Enumerable.Repeat("P1.LeftStickDown 3\nwait 10\n", rows));
        }

        [Fact]
        public void LinkedPartnersFallTogetherAndTheWinningTeamRanksFirst()
        {
            // Two stocks: the pair falls, respawns and lands on the floor (y -2.4), and stays there.
            Game.RunHere("TitleScreen", FourPads + LinkedTwoStocks + FirstStage + "P1.LeftStickLeft 200\nwait 600\n");
            Assert.Equal(new[] { 2, 1, 2, 2 }, UnityEngine.Object.FindObjectOfType<GameManager>().lives);
            Game.PlayHere("wait 300\n");
            Assert.All(Places().Take(2), p => Assert.True(Math.Abs(p.x) < 6f && Math.Abs(p.y + 2.4f) < 0.3f, p.ToString()));
            string output = Game.PlayHere("P1.LeftStickLeft 200\nwait 900\n");
            Assert.Contains("[text] Victory/Row1/PlayerName: PLAYER 3", output);
            Assert.Contains("[text] Victory/Row2/PlayerName: PLAYER 4", output);
            Assert.Contains("[text] Victory/Row2/Rank:  1ST", output);
            Assert.Contains("[text] Victory/Row4/PlayerName: PLAYER 2", output);
        }

        [Theory]
        [InlineData(CatOwl, "SuperCat", "SuperOwl")]
        [InlineData(RoboLucha, "SuperRobo", "SuperLucha")]
        [InlineData(ShinShinobi, "SuperShin", "SuperShinobi")]
        [InlineData(LuchadetteHunter, "SuperLuchadette", "SuperHunter")]
        [InlineData(KoalaMoose, "SuperKoala", "SuperMoose")]
        [InlineData(DjinnMechanica, "SuperDjinn", "SuperRobo")]
        public void ItemsArePickedUpAndEachFightersSuperFires(string picks, string superP3, string superP4)
        {
            // The locked fighters unlocked; items MADNESS, item duration HALF, supers DOUBLE GAIN;
            // everyone shoots, then P3 or P4, whose bars are full, fires its super (one runs at a time).
            string data = Game.NewDataDir();
            File.WriteAllText(Path.Combine(data, "config.txt"), "unlocked=LUCHADETTE,HUNTER,KOALA,MOOSE,DJINN,MECHANICA\n");
            string rules = "P1.Action3 80\nwait 40\n" + Down(3) + "P1.LeftStickRight 3\nwait 10\n" + Down(1) + "P1.LeftStickLeft 3\nwait 10\n"
                + Down(1) + "P1.LeftStickRight 3\nwait 10\nP1.Action2\nwait 60\n";
            string[] supers = { superP3, superP4 };
            for (int pad = 3; pad <= 4; pad++)
            {
                string script = Join + picks + Pick + rules + FirstStage
                    + "P1.RightStickRight+P2.RightStickLeft+P3.RightStickLeft+P4.RightStickRight 1500\nP" + pad + ".Action3\nwait 80\n";
                string output = Game.RunHere("TitleScreen", script, data);
                Assert.NotEmpty(Game.Lines(output, "[text] ItemText: "));
                Super fired = UnityEngine.Object.FindObjectOfType<Super>();
                Assert.Equal(supers[pad - 3], fired.GetType().Name);
                Assert.Equal((PlayerNumber)pad, fired.m_PlayerNumber);
                Assert.DoesNotContain("[error]", output);
            }
        }

        // P3 and P4's picks for the supers.
        const string CatOwl = "P1.LeftStickRight+P2.LeftStickRight 38\nwait 5\nP3.LeftStickLeft 57\nwait 5\nP4.LeftStickLeft 76\nwait 5\n" + Up;
        const string RoboLucha = "P3.LeftStickLeft 19\nwait 5\nP4.LeftStickLeft 38\nwait 5\n" + Up;
        const string ShinShinobi = "P3.LeftStickRight 19\nwait 5\n" + Up;
        const string LuchadetteHunter = "P3.LeftStickRight 57\nwait 5\nP4.LeftStickLeft 95\nwait 5\nP1.LeftStickUp+P2.LeftStickUp+P3.LeftStickUp 45\nwait 5\nP4.LeftStickUp 30\n";
        const string KoalaMoose = "P3.LeftStickLeft 38\nwait 5\nP4.LeftStickLeft 57\nwait 5\n" + SecondRow;
        const string DjinnMechanica = "P4.LeftStickLeft 19\nwait 5\n" + SecondRow;
        const string SecondRow = "P1.LeftStickUp+P2.LeftStickUp 45\nwait 5\nP3.LeftStickUp+P4.LeftStickUp 30\n";

        [Theory]
        [InlineData("EASY", -1)]
        [InlineData("HARD", 1)]
        [InlineData("MEDIUM", 0)]
        public void AiOpponentsPlayAMatchAtEachDifficulty(string difficulty, int step)
        {
            // One pad against AI in every free slot, one stock.
            string rules = "P1.Action3 80\nwait 40\n" + Down(1) + "P1.LeftStickRight 3\nwait 10\n" + Down(1) + "P1.LeftStickLeft 3\nwait 10\nP1.LeftStickLeft 3\nwait 10\n"
                + Down(6) + "P1.LeftStickLeft 3\nwait 10\n" + Down(1) + (step < 0 ? "P1.LeftStickLeft 3\nwait 10\n" : step > 0 ? "P1.LeftStickRight 3\nwait 10\n" : "")
                + "P1.Action2\nwait 60\n";
            string join = ToLocal + "P1.Action1\nwait 10\nP1.LeftStickUp 45\nwait 5\nP1.Action1\nwait 30\n";
            Game.RunHere("TitleScreen", join + rules + IntoTheIntro);
            StillThroughTheIntro("wait");
            string output = Game.PlayHere("wait 3600\n");
            Assert.Contains("[text] GameOptions/AIMode/Value: ALL", output);
            Assert.Contains("[text] GameOptions/AIDifficulty/Value: " + difficulty, output);
            Assert.Contains("[text] Victory/Row4/Rank:  4TH", output);
            Assert.DoesNotContain("[error]", output);
        }

        [Fact]
        public void APadJoinsARunningMatchFromAnIdleHudPanelInExpoMode()
        {
            string data = Game.NewDataDir();
            File.WriteAllText(Path.Combine(data, "config.txt"), "expoMode=true\n");
            string script = ToLocal + "P1.Action1\nP2.Action1\nwait 10\n"
                + "P1.LeftStickUp+P2.LeftStickUp 45\nwait 5\nP1.Action1\nP2.Action1\nwait 30\n" + FirstStage + "P3.Action1\nwait 300\n";
            string output = Game.Run("TitleScreen", script, data);
            Assert.Contains("[text] GameManager/PlayerUI(Clone)/PlayerText: PRESS ANY\\nBUTTON TO JOIN", output);
            Assert.Contains("[text] GameManager/PlayerUI(Clone)/PlayerText: PLAYER 3", output);
            Assert.Contains("[text] PlayerCharacter(Clone)/PlayerNumber/Number: P3", output);
        }

        [Fact]
        public void AfterTheResultsRematchLevelSelectAndCharaSelect()
        {
            string results = FourPads + OneStock + FirstStage + ThreeFall + "P1.Start\nwait 60\n";
            string output = Game.Run("TitleScreen", results + "P1.Action1\nwait 200\n");
            Assert.Equal(new[] { "Kittymanjaro", "NewMenu", "Kittymanjaro" }, Game.Scenes(output)[^3..]);
            output = AfterVictory(Game.Run("TitleScreen", results + Down(1) + "P1.Action1\nwait 200\n"));
            Assert.Contains("[log] Menu SET ACTIVE: LevelSelect", output);
            Assert.DoesNotContain("[scene]", output);
            output = AfterVictory(Game.Run("TitleScreen", results + Down(2) + "P1.Action1\nwait 200\n"));
            Assert.Contains("[log] SET CHARA SELECT: CAT", output);
            Assert.Contains("[log] SET CHARA SELECT: SHIN", output);
        }

        static string AfterVictory(string output)
        {
            return output.Substring(output.LastIndexOf("[text] Victory/Row1/PlayerName", StringComparison.Ordinal));
        }
    }
}
