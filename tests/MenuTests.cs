// The title, main menu, versus setup and options jobs, run through the start.
using System.IO;
using System.Linq;
using Xunit;

namespace Splash.Tests
{
    /// <summary>
    /// Each test starts the program in a child process with Game.Run and checks only the lines it
    /// prints: [scene], [text], [log], [error] and [quit]. Tests that need saved settings first
    /// write config.txt into a fresh data folder and pass that folder to every run.
    /// </summary>
    public class MenuTests
    {
        // The main menu opens on VERSUS; OPTIONS, CREDITS and QUIT follow below it, ARCADE and TUTORIAL above.
        const string SkipIntro = "wait 60\nKMConfirm\nwait 30\nKMConfirm\nwait 120\n";
        /// <summary>
        /// Two downward presses from VERSUS pass OPTIONS and land on CREDITS, and KMJump opens it.
        /// </summary>
        const string ToCredits = SkipIntro + "KMVertical-\nwait 5\nKMVertical-\nwait 5\nKMJump\nwait 60\n";
        /// <summary>
        /// Three downward presses reach QUIT. Each is held 3 frames with a 3-frame gap before the
        /// next.
        /// </summary>
        const string ToQuit = SkipIntro + "KMVertical- 3\nwait 3\nKMVertical- 3\nwait 3\nKMVertical- 3\nwait 3\nKMJump\nwait 10\n";
        /// <summary>
        /// One downward press from VERSUS lands on OPTIONS, and KMJump opens the options menu.
        /// </summary>
        const string ToOptions = SkipIntro + "KMVertical- 3\nwait 3\nKMJump\nwait 45\n";
        /// <summary>
        /// The short pause placed after each 3-frame press in the scripts below.
        /// </summary>
        const string Step = "wait 3\n";
        // LOCAL, then P1 joins with its pad.
        const string Join = SkipIntro + "KMJump\nwait 45\nP1.Action1\nwait 5\n";
        // P1 and P2 join and pick the first row's CAT and OWL.
        const string Pick = Join + "P2.Action1\nwait 5\nP1.LeftStickUp+P2.LeftStickUp 47\nwait 5\nP1.Action1+P2.Action1\nwait 120\n";

        /// <summary>
        /// Concatenates TIMES copies of STEP, so ("a", 3) gives "aaa" and a count of 0 gives an
        /// empty script.
        /// </summary>
        static string Repeat(string step, int times)
        {
            return string.Concat(Enumerable.Repeat(step, times));
        }

        [Fact]
        public void SkippingTheIntroReachesTheMainMenu()
        {
            // The extra 180 frames give the main menu time to load and print every entry.
            string output = Game.Run("TitleScreen", SkipIntro + "wait 180\n");
            Assert.Equal(new[] { "TitleScreen", "NewMenu" }, Game.Scenes(output));
            Assert.Contains("[text] LoadingWidget/LoadingText: LOADING...", output);
            Assert.Contains("Menu SET ACTIVE: MainMenu", output);
            foreach (string entry in new[] { "TUTORIAL", "ARCADE", "VERSUS", "OPTIONS", "CREDITS", "QUIT" })
            {
                // The object path uses the lower-case name and the shown text keeps two spaces
                // after "Text:", so VERSUS must print as "[text] MainMenu/versus/Text:  VERSUS".
                Assert.Contains("[text] MainMenu/" + entry.ToLower() + "/Text:  " + entry, output);
            }
        }

        [Fact]
        public void HoldingCancelOnTheMainMenuGoesBackToTheTitle()
        {
            // Cancel is held for 200 frames, then 60 more frames let the title load, so the scene
            // list ends with a second TitleScreen.
            string output = Game.Run("TitleScreen", SkipIntro + "KMCancel 200\nwait 60\n");
            Assert.Equal(new[] { "TitleScreen", "NewMenu", "TitleScreen" }, Game.Scenes(output));
        }

        [Fact]
        public void QuitEndsTheProgramButNotInExpoMode()
        {
            // The same script runs twice: without a data folder it ends in [quit], and with
            // expoMode=true in config.txt it must not.
            Assert.Contains("[quit]", Game.Run("TitleScreen", ToQuit));
            string data = Game.NewDataDir();
            File.WriteAllText(Path.Combine(data, "config.txt"), "expoMode=true\n");
            Assert.DoesNotContain("[quit]", Game.Run("TitleScreen", ToQuit, data));
        }

        [Fact]
        public void ExpoModeRefusesArcadeAndPlaysTheTrailerWhenIdle()
        {
            string data = Game.NewDataDir();
            File.WriteAllText(Path.Combine(data, "config.txt"), "expoMode=true\n");
            // Up once from VERSUS reaches ARCADE, whose KMJump is refused. Down once returns to
            // VERSUS, whose KMJump opens character select. The 1900 idle frames that follow must
            // be enough for the trailer's log line.
            string script = SkipIntro + "KMVertical+ 3\n" + Step + "KMJump\nwait 10\nKMVertical- 3\n" + Step + "KMJump\nwait 1900\n";
            string output = Game.Run("TitleScreen", script, data);
            Assert.DoesNotContain("Move To Menu: ArcadeDifficulty", output);
            Assert.Contains("Move To Menu: CharaSelect", output);
            Assert.Contains("[log] Video killed the radio show", output);
        }

        [Fact]
        public void CreditsScrollFasterUpAndSlowerDown()
        {
            // The log text printed when the credits finish and return. A bare 1000-frame wait is
            // too short to reach it, but a brief up or confirm speeds the scroll enough, and a
            // down after up slows it again.
            const string back = "from Credits";
            Assert.DoesNotContain(back, Game.Run("TitleScreen", ToCredits + "wait 1000\n"));
            Assert.Contains(back, Game.Run("TitleScreen", ToCredits + "KMVertical+ 3\nwait 1000\n"));
            Assert.Contains(back, Game.Run("TitleScreen", ToCredits + "KMConfirm 3\nwait 1000\n"));
            Assert.DoesNotContain(back, Game.Run("TitleScreen", ToCredits + "KMVertical+ 3\nwait 3\nKMVertical- 3\nwait 1000\n"));
        }

        [Fact]
        public void PadsJoinPickUnpickAndPressStartShows()
        {
            // P2 cancels its pick with Action2 and then picks again, so OWL's select line must
            // appear twice.
            string output = Game.Run("TitleScreen", Pick + "P2.Action2\nwait 30\nP2.Action1\nwait 60\n");
            // Controllers are assigned in join order: C1 to P1 and C2 to P2.
            Assert.Contains("Assign controller: C1 player: P1", output);
            Assert.Contains("Assign controller: C2 player: P2", output);
            Assert.Contains("SET CHARA SELECT: CAT", output);
            Assert.Equal(2, Game.Lines(output, "[log] SET CHARA SELECT: OWL").Length);
            Assert.Contains("[text] CharaSelect/PressStart/PressStartText: PRESS START", output);
        }

        [Fact]
        public void OnePlayerAloneWithoutAiGetsNoPressStart()
        {
            // Only P1 joins and picks CAT. With no AI set and one player, the PRESS START prompt
            // must never appear.
            string output = Game.Run("TitleScreen", Join + "P1.LeftStickUp 47\nwait 5\nP1.Action1\nwait 60\n");
            Assert.Contains("SET CHARA SELECT: CAT", output);
            Assert.DoesNotContain("PressStartText: PRESS START", output);
        }

        [Fact]
        public void ALockedFighterCannotBePickedUntilUnlocked()
        {
            // The second row starts with HUNTER, locked until arcade unlocks it.
            string script = Join + "P1.LeftStickUp 30\nwait 5\nP1.Action1\nwait 30\n";
            // Without the unlock the pick is refused, so no SET CHARA SELECT line is printed at
            // all.
            Assert.DoesNotContain("SET CHARA SELECT", Game.Run("TitleScreen", script));
            string data = Game.NewDataDir();
            // The unlocked list in config.txt is read at start, so the same script can now pick
            // HUNTER.
            File.WriteAllText(Path.Combine(data, "config.txt"), "unlocked=HUNTER\n");
            Assert.Contains("SET CHARA SELECT: HUNTER", Game.Run("TitleScreen", script, data));
        }

        [Fact]
        public void TheHiddenFighterFollowsARandomPick()
        {
            // The sequence is up, up, down, down, left, right, left, right, cancel, confirm. Each
            // press is held 3 frames with a 3-frame gap, and it runs after pad 4 has picked the
            // random square.
            string sequence = "P4.LeftStickUp 3\nwait 3\nP4.LeftStickUp 3\nwait 3\nP4.LeftStickDown 3\nwait 3\nP4.LeftStickDown 3\nwait 3\n"
                + "P4.LeftStickLeft 3\nwait 3\nP4.LeftStickRight 3\nwait 3\nP4.LeftStickLeft 3\nwait 3\nP4.LeftStickRight 3\nwait 3\n"
                + "P4.Action2\nwait 3\nP4.Action1\nwait 60\n";
            // Pads join in order, so pad 4 takes the fourth cursor, which rests below the random square.
            string script = Join + "P2.Action1\nwait 3\nP3.Action1\nwait 3\nP4.Action1\nwait 3\nP4.LeftStickUp 27\nwait 5\nP4.Action1\nwait 120\n" + sequence;
            Assert.Contains("[log] Achievement: RANDMAN", Game.Run("TitleScreen", script));
            // Stopped after the second RIGHT, the sequence runs out and CANCEL leaves the pick.
            string stopped = script.Substring(0, script.IndexOf("P4.Action2", System.StringComparison.Ordinal)) + "wait 60\nP4.Action2\nwait 30\n";
            // An unready line for P4's podium shows the cancel undid the pick instead of
            // completing the sequence.
            Assert.Contains("[log] PODIUM P4 UNREADY", Game.Run("TitleScreen", stopped));
        }

        [Fact]
        public void EveryMatchRuleChangesAndTheButtonFollows()
        {
            // OPTIONS is held 75 frames to open the rules. Ten rounds of RIGHT then DOWN change
            // each rule row once, top to bottom, and Action2 closes the panel.
            string script = Pick + "P1.Action3 75\nwait 40\n" + Repeat("P1.LeftStickRight 3\n" + Step + "P1.LeftStickDown 3\n" + Step, 10) + "P1.Action2\nwait 45\n";
            string output = Game.Run("TitleScreen", script);
            // One expected value per row, in row order, matching the ten rounds above.
            string[] expected = { "VersusMode/Value: LINKED TEAM", "MatchType/Value: STOCKS", "MatchValue/Value: 4", "ItemSpawn/Value: MADNESS",
                "ItemDuration/Value: TWICE", "SuperMode/Value: DOUBLE GAIN", "CloudMode/Value: OFF", "LevelGimmick/Value: OFF",
                "AIMode/Value: 1", "AIDifficulty/Value: HARD" };
            foreach (string value in expected)
            {
                Assert.Contains("[text] GameOptions/" + value, output);
            }
            // [^1] takes the last CurrentMatch line printed, which is the button's text after the
            // rules were closed.
            Assert.EndsWith("CurrentMatch: STOCK MATCH", Game.Lines(output, "[text] CharaSelect/GameOptionsButton/CurrentMatch")[^1]);
            // RIGHT from 3 minutes reaches the last step, 10, before it wraps.
            script = Pick + "P1.Action3 75\nwait 40\n" + Repeat("P1.LeftStickDown 3\n" + Step, 2) + Repeat("P1.LeftStickRight 3\n" + Step, 7);
            // Two DOWNs pass VersusMode and MatchType to reach MatchValue. Seven RIGHTs then step
            // 3 up to 10 (3 + 7), and the last printed value line is checked.
            Assert.StartsWith("[text] GameOptions/MatchValue/Value: 10", Game.Lines(Game.Run("TitleScreen", script), "[text] GameOptions/MatchValue/Value")[^1]);
        }

        [Fact]
        public void StageSelectLoadsTheChosenStage()
        {
            // START opens stage select, and two RIGHT presses from its first stage pick the stage
            // that CONFIRM then loads.
            string script = Pick + "P1.Start\nwait 45\nP1.LeftStickRight 3\nwait 10\nP1.LeftStickRight 3\nwait 10\nP1.Action1\nwait 120\n";
            string output = Game.Run("TitleScreen", script);
            Assert.Contains("[text] LevelSelect/Top/LevelName: SERENG HOOTY", output);
            Assert.Equal("SerengHooty", Game.Scenes(output)[^1]);
        }

        [Fact]
        public void AnUnknownSceneLoadsNothing()
        {
            // A scene name the program does not know prints this error line instead of loading a
            // scene.
            Assert.Contains("[error] Scene 'Nowhere' couldn't be loaded", Game.Run("Nowhere", "wait 5\n"));
        }

        [Fact]
        public void VolumesAreKeptAcrossARestart()
        {
            string data = Game.NewDataDir();
            // From OPTIONS, one more DOWN and KMJump open the audio settings.
            string audio = ToOptions + "KMVertical- 3\n" + Step + "KMJump\nwait 45\n";
            // Music is stepped down twice, then the next row's sound once, and cancel leaves.
            // Values that start at 10 become 8 and 9, saved in the data folder.
            Game.Run("TitleScreen", audio + "KMHorizontal- 3\n" + Step + "KMHorizontal- 3\n" + Step + "KMVertical- 3\n" + Step + "KMHorizontal- 3\n" + Step + "KMCancel\nwait 45\n", data);
            // The second run only skips the intro, so the printed volumes can only come from the
            // folder the first run saved to.
            string output = Game.Run("TitleScreen", SkipIntro, data);
            Assert.Contains("[text] GlobalOptions/Pivot/Audio/MusicVolume/Value: 8", output);
            Assert.Contains("[text] GlobalOptions/Pivot/Audio/SoundVolume/Value: 9", output);
        }

        [Fact]
        public void GraphicsChangesAreApplied()
        {
            // KMJump on OPTIONS opens graphics directly. The script steps right on resolution,
            // fullscreen and vsync, steps left on quality, moving down after each, and the last
            // KMJump applies the changes.
            string script = ToOptions + "KMJump\nwait 45\nKMHorizontal+ 3\n" + Step + "KMVertical- 3\n" + Step + "KMHorizontal+ 3\n" + Step
                + "KMVertical- 3\n" + Step + "KMHorizontal+ 3\n" + Step + "KMVertical- 3\n" + Step + "KMHorizontal- 3\n" + Step
                + "KMVertical- 3\n" + Step + "KMJump\nwait 10\n";
            string output = Game.Run("TitleScreen", script);
            Assert.Contains("[text] GlobalOptions/Pivot/Graphics/Resolution/Value: 1280 x 720", output);
            Assert.Contains("[text] GlobalOptions/Pivot/Graphics/Fullscreen/Value: NO", output);
            Assert.Contains("[text] GlobalOptions/Pivot/Graphics/VSync/Value: EVERY SECOND V BLANK", output);
            Assert.Contains("[text] GlobalOptions/Pivot/Graphics/Quality/Value: BEAUTIFUL", output);
        }

        [Fact]
        public void LanguageAndExpoModeAreAppliedAndKeptAcrossARestart()
        {
            string data = Game.NewDataDir();
            // Two DOWNs from the first options entry reach the third submenu, where language and
            // expo mode live.
            string gameplay = ToOptions + "KMVertical- 3\n" + Step + "KMVertical- 3\n" + Step + "KMJump\nwait 45\n";
            string output = Game.Run("TitleScreen", gameplay + "KMHorizontal+ 3\n" + Step + "KMVertical- 3\n" + Step + "KMHorizontal+ 3\n" + Step
                + "KMVertical- 3\n" + Step + "KMVertical- 3\n" + Step + "KMJump\nwait 60\n", data);
            Assert.Contains("[text] OptionsMenu/back/Text:  RETOUR", output);
            // The change must also be written to config.txt in the given data folder, not only
            // applied in the running menu.
            Assert.Contains("expoMode=true", File.ReadAllText(Path.Combine(data, "config.txt")));
            // A restart on the same folder replays the key presses that quit before. They now
            // reach ArcadeDifficulty in French, and expo mode keeps the program from quitting.
            output = Game.Run("TitleScreen", ToQuit, data);
            Assert.Contains("[text] ArcadeDifficulty/back/Text:  RETOUR", output);
            Assert.DoesNotContain("[quit]", output);
        }
    }
}
