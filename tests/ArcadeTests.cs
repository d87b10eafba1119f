// The arcade jobs, from the main menu's ARCADE entry on EASY.
using System;
using System.IO;
using Xunit;

namespace Splash.Tests
{
    public class ArcadeTests
    {
        // ARCADE is the entry above VERSUS; EASY is the first difficulty.
        const string ToArcade = "wait 60\nKMConfirm\nwait 30\nKMConfirm\nwait 400\nP1.LeftStickUp\nwait 20\nP1.Action1\nwait 60\nP1.Action1\nwait 60\n";
        // P1 joins and picks CAT, START, then START skips the cinematic's panels and the first stage plays for 15 s.
        const string Solo = ToArcade + "P1.Action1\nwait 10\nP1.LeftStickUp 45\nwait 5\nP1.Action1\nwait 60\n" + Cinematic;
        const string Cinematic = "P1.Start\nwait 120\nP1.Start\nwait 60\nP1.Start\nwait 60\nP1.Start\nwait 60\nP1.Start\nwait 900\n";

        [Fact]
        public void ASoloRunWinsTheFirstStageTalliesAndGoesOn()
        {
            // Left alone for 45 s, the EASY opponent is still in play: the stage is won only by hitting it off.
            Assert.Equal(new[] { "TitleScreen", "NewMenu", "Kittymanjaro" }, Game.Scenes(Game.Run("TitleScreen", Solo + "wait 1800\n")));
            string output = Game.Run("TitleScreen", LadderUntil("SERENG_TARGET") + "wait 300\n");
            Assert.Equal(new[] { "TitleScreen", "NewMenu", "Kittymanjaro", "NewMenu", "SerengHooty" }, Game.Scenes(output));
            Assert.Contains("[text] ArcadeScreen/Score: SCORE: 00000200", output);
            Assert.Contains("[text] ArcadeScreen/Score: SCORE: 00000350", output);
        }

        [Fact]
        public void TwoPadsPlayInCoopAndTheCorridorTimeOutIsAGameOver()
        {
            string coop = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "scripts", "ArcadeCoop.txt"));
            string output = Game.Run("TitleScreen", coop + "P1.Action1\nwait 300\n");
            Assert.Contains("[text] GameManager/PlayerUI(Clone)/PlayerText: PLAYER 2", output);
            // The first stage is won and the tally counts each player's bonus.
            string first = output.Substring(0, output.IndexOf("[scene] SerengHooty", StringComparison.Ordinal));
            Assert.Equal(2, Game.Lines(first, "[text] ScoreFX(Clone): +50").Length);
            // The corridor's time runs out: no tally, and CONTINUE plays it again.
            Assert.Equal(new[] { "MechanicaCorridor", "NewMenu", "MechanicaCorridor" }, Game.Scenes(output)[^3..]);
            string over = output.Substring(output.LastIndexOf("[scene] NewMenu", StringComparison.Ordinal));
            Assert.DoesNotContain("RemainingTime", over);
            Assert.DoesNotContain("ScoreFX", over);
        }

        [Fact]
        public void ContinueHalvesTheScoreAndExitResetsTheRun()
        {
            string script = LadderUntil("SERENG_TARGET") + "wait 5400\nP1.Action1\nwait 300\nwait 5400\nP1.LeftStickDown\nwait 20\nP1.Action1\nwait 300\n";
            string output = Game.Run("TitleScreen", script);
            int over = output.IndexOf("GameOverOptions/Continue/Text:  CONTINUE", StringComparison.Ordinal);
            Assert.True(over > 0);
            Assert.Contains("[text] ArcadeScreen/Score: SCORE: 00000175", output.Substring(over));
            Assert.Equal(new[] { "SerengHooty", "NewMenu", "SerengHooty", "NewMenu" }, Game.Scenes(output)[^4..]);
            Assert.Contains("[log] CALLING RESET!", output.Substring(output.LastIndexOf("GameOverOptions/Exit", StringComparison.Ordinal)));
        }

        [Fact]
        public void AnUnlockIsShownRecordedAndKeptAfterARestart()
        {
            string data = Game.NewDataDir();
            // The second 1v1 stage is won untouched: the gold star unlocks KOALA.
            string output = Game.Run("TitleScreen", LadderUntil("MORPHING_2V2"), data);
            Assert.Contains("[log] Menu SET ACTIVE: CharaUnlock", output);
            Assert.Contains("[log] Achievement: SLEEPING_BEAUTY", output);
            Assert.Contains("[text] ArcadeScreen/Achievement Anchor/VictoryAchievement(Clone)/AchievementText: GOLD STAR", output);
            Assert.Contains("SLEEPING_BEAUTY", File.ReadAllText(Path.Combine(data, "achievements.txt")));
            // KOALA stands right of the first-row start, one row down.
            string pick = ToArcade + "P1.Action1\nwait 10\nP1.LeftStickUp+P1.LeftStickRight 28\nP1.LeftStickUp 6\nwait 5\nP1.Action1\nwait 60\n";
            Assert.Contains("[log] SET CHARA SELECT: KOALA", Game.Run("TitleScreen", pick, data));
            Assert.DoesNotContain("[log] Achievement: SLEEPING_BEAUTY", Game.Run("TitleScreen", LadderUntil("MORPHING_2V2"), data));
        }

        // The whole EASY ladder played by P1 (CAT), one section a stage, each headed by a "# STAGE" line.
        static readonly string Ladder = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "scripts", "ArcadeLadder.txt"));

        static string LadderUntil(string section)
        {
            return Ladder.Substring(0, Ladder.IndexOf("# " + section, StringComparison.Ordinal));
        }

        [Fact]
        public void TargetsShotOnATargetStageCountInTheTally()
        {
            string output = Game.Run("TitleScreen", LadderUntil("STORM_TARGET"));
            Assert.Equal(new[] { "Kittymanjaro", "NewMenu", "SerengHooty", "NewMenu" }, Game.Scenes(output)[^4..]);
            string tally = output.Substring(output.LastIndexOf("[scene] NewMenu", StringComparison.Ordinal));
            Assert.True(Game.Lines(tally, "[text] ScoreFX(Clone): +30").Length > 10);
            // One 30-point tick a target: the count stops at zero.
            Assert.Equal("[text] ArcadeScreen/TargetCount/Text: X 00000000", Game.Lines(tally, "[text] ArcadeScreen/TargetCount/Text")[^1]);
        }

        [Fact]
        public void StompingFiveTargetsUnlocksAFighter()
        {
            // On the first target stage: walk to the middle, then jetpack up (below the nests) and stomp down on the targets, fourteen times.
            string stomps = "wait 300\nP1.LeftStickRight 57\nwait 30\n"
                + string.Concat(System.Linq.Enumerable.Repeat("P1.LeftStickUp 30\nP1.LeftStickUp+P1.RightTrigger 2\nwait 5\nP1.LeftStickDown 20\n", 14));
            string data = Game.NewDataDir();
            string output = Game.Run("TitleScreen", LadderUntil("SERENG_TARGET") + stomps, data);
            Assert.Contains("[log] Achievement: UPGRADE", output);
            Assert.Contains("MECHANICA", File.ReadAllText(Path.Combine(data, "config.txt")));
        }

        [Fact]
        public void TheCorridorIsWonInTimeAndLostWhenTimeRunsOut()
        {
            string output = Game.Run("TitleScreen", LadderUntil("SCALES_1V1"));
            string tally = output.Substring(output.LastIndexOf("[scene] NewMenu", StringComparison.Ordinal));
            Assert.Equal("MechanicaCorridor", Game.Scenes(output)[^2]);
            Assert.Contains("[text] ArcadeScreen/RemainingTime: TIME: 1:", tally);
            Assert.Contains("[text] ScoreFX(Clone): +10", tally);

            // On the last platform, which the floor meets edge to edge, P1 still stands once its foot leaves the floor.
            Game.RunHere("TitleScreen", LadderUntil("MECHANICA_CORRIDOR") + "P1.Action1\nwait 276\nP1.LeftStickRight 1680\n");
            PlayerCharacter p1 = Array.Find(UnityEngine.Object.FindObjectsOfType<PlayerCharacter>(), p => p.playerNumber == PlayerNumber.P1);
            Assert.Equal("LastPlatform", p1.platform.name);
            Assert.True(p1.grounded);

            output = Game.Run("TitleScreen", LadderUntil("MECHANICA_CORRIDOR") + "P1.Action1\nwait 6600\n");
            tally = output.Substring(output.LastIndexOf("[scene] NewMenu", StringComparison.Ordinal));
            Assert.Equal("MechanicaCorridor", Game.Scenes(output)[^2]);
            Assert.DoesNotContain("RemainingTime", tally);
            Assert.DoesNotContain("ScoreFX", tally);
        }

        [Fact]
        public void TheWholeLadderRunsThroughTheSpaceStagesToTheCredits()
        {
            string output = Game.Run("TitleScreen", Ladder);
            string[] stages = Array.FindAll(Game.Scenes(output), scene => scene != "NewMenu");
            Assert.Equal(new[] { "TitleScreen", "Kittymanjaro", "SerengHooty", "StormTango", "MechanicaCorridor", "LuchaSteps",
                "MorphingMansion", "GambleRumble", "CosmicChaos", "CosmicChaos" }, stages);
            Assert.Contains("[log] SPACE BOSS KILL: P4 LOWER FALLLIFE", output);
            Assert.EndsWith("[log] Move To Menu: Credits (Splash.Credits) from ArcadeScreen (Splash.ArcadeScreenMenu)", Game.Lines(output, "[log] Move To Menu")[^1]);
            Assert.DoesNotContain("[error]", output);
        }

        [Fact]
        public void OnNormalTheBigBossFollowsTheSpaceBossAndItsFallEndsTheRun()
        {
            string normal = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "scripts", "ArcadeLadderNormal.txt"));
            int fall = normal.IndexOf("# the big boss has fallen", StringComparison.Ordinal);
            string output = Game.RunHere("TitleScreen", normal.Substring(0, fall));
            Assert.Equal(new[] { "CosmicChaos", "NewMenu", "CosmicChaos" }, Game.Scenes(output)[^3..]);
            ArcadeGameManager manager = UnityEngine.Object.FindObjectOfType<ArcadeGameManager>();
            Assert.Equal(ArcadeDifficulty.NORMAL, ArcadeManager.instance.difficulty);
            Assert.NotNull(manager.currentBigBoss);
            Assert.True(manager.currentLifeBar.currentLife <= 0);
            Assert.True(manager.Exited);
            StringWriter rest = new StringWriter();
            UnityEngine.StandIn.Output = rest;
            Splash.Start.InputScript.Play(new StringReader(normal.Substring(fall)));
            Assert.Contains("[log] Move To Menu: Credits", rest.ToString());
            Assert.DoesNotContain("[error]", output + rest);
        }
    }
}
