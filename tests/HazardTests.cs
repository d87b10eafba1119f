// Each stage's hazard, with the HAZARDS rule on and off. Nothing a hazard does is printed, so the
// match runs in this process and the stage's hazard manager is read afterwards.
using System.IO;
using System.Linq;
using Splash;
using UnityEngine;
using Xunit;

namespace Splash.Tests
{
    public class HazardTests
    {
        // OPTIONS held, seven rows down to HAZARDS, switched off.
        const string HazardsOff = "P1.Action3 80\nwait 40\n" + "P1.LeftStickDown 3\nwait 10\nP1.LeftStickDown 3\nwait 10\nP1.LeftStickDown 3\nwait 10\n"
            + "P1.LeftStickDown 3\nwait 10\nP1.LeftStickDown 3\nwait 10\nP1.LeftStickDown 3\nwait 10\nP1.LeftStickDown 3\nwait 10\n"
            + "P1.LeftStickRight 3\nwait 10\nP1.Action2\nwait 60\n";

        static LevelGimmick Play(int stage, bool hazards)
        {
            string script = MatchTests.FourPads + (hazards ? "" : HazardsOff) + "P1.Start\nwait 60\n"
                + string.Concat(Enumerable.Repeat("P1.LeftStickRight 3\nwait 10\n", stage)) + "P1.Action1\nwait 600\n";
            string output = Game.RunHere("TitleScreen", script);
            Assert.Equal(GameConst.sceneNames[stage], Game.Scenes(output)[^1]);
            Assert.DoesNotContain("[error]", output);
            return UnityEngine.Object.FindObjectOfType<LevelGimmick>();
        }

        /// <summary>Plays more of the script on the stage and returns what it printed, with no error line.</summary>
        static string More(string script)
        {
            StandIn.Output = new StringWriter();
            string output = Game.PlayHere(script);
            Assert.DoesNotContain("[error]", output);
            return output;
        }

        [Theory]
        [InlineData(1)]
        [InlineData(2)]
        [InlineData(3)]
        [InlineData(4)]
        [InlineData(6)]
        [InlineData(7)]
        [InlineData(8)]
        public void AStageHazardRunsOnlyWithHazardsOn(int stage)
        {
            Assert.True(Play(stage, true).isActive);
            Assert.False(Play(stage, false).isActive);
        }

        // Kittymanjaro's kitties and the space stage's scrolling background never read the rule.
        [Fact]
        public void KittiesClimbAndSpaceScrollsWithHazardsOff()
        {
            Play(0, false);
            UnityEngine.StandIn.Frames(600);
            Assert.NotNull(UnityEngine.GameObject.Find("Kitty(Clone)"));
            Play(9, false);
            Assert.NotEqual(UnityEngine.Vector3.zero, UnityEngine.GameObject.Find("MovingBackground").transform.localPosition);
        }

        // P2 walks off the right pan, and P1's weight sinks the left one; the head fires only with HAZARDS on,
        // and its fireballs come up under the other pan.
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void AFightersWeightTipsTheScales(bool hazards)
        {
            LuchaManager lucha = (LuchaManager)Play(6, hazards);
            More("P2.LeftStickLeft 40\nwait 400\n");
            Assert.True(lucha.minLeft < lucha.minLimit);
            Fireball[] fireballs = UnityEngine.Object.FindObjectsOfType<Fireball>();
            Assert.Equal(hazards, fireballs.Length > 0);
            Assert.All(fireballs, f => Assert.True(f.transform.position.x > 0f));
        }

        // P3 jetpacks up beside the slot platform and over it, and air-stomps it; then stomps it
        // again from where it stands, each time the slot is back up and the hazard it drew is over.
        static (string output, int spins, bool piped, bool moved) Spin(bool hazards, int spins)
        {
            Play(7, hazards);
            CasinoManager casino = UnityEngine.Object.FindObjectOfType<CasinoManager>();
            string output = More("P3.LeftStickUp 60\nP3.LeftStickUp+P3.LeftStickRight 15\n");
            bool piped = false, moved = false;
            int spun = 0;
            for (; spun < spins && !(piped && moved); spun++)
            {
                output += More("P3.LeftStickUp 20\nP3.LeftStickUp+P3.RightTrigger 2\nP3.LeftStickDown 25\nwait 240\n");
                for (int i = 0; i < 100 && (casino.slotPlatform.transform.position.y < -1f
                    || UnityEngine.Object.FindObjectsOfType<Fireball>().Length + UnityEngine.Object.FindObjectsOfType<BombWater>().Length > 0); i++)
                {
                    output += More("wait 10\n");
                }
                piped |= casino.pipeManager.GetComponentsInChildren<Pipe>().Any(p => p.m_PipeState != Pipe.PipeState.IDLE);
                moved |= casino.platforms[0].transform.parent.position.y != 1f;
            }
            Assert.Equal(spun, Game.Lines(output, "[text] CasinoManager/SlotText: SPINNING").Length);
            return (output, spun, piped, moved);
        }

        // With HAZARDS on a pipe result fires the pipes and a platform result moves the platforms;
        // with HAZARDS off, as many spins draw no hazard.
        [Fact]
        public void TheSlotIsStompedAndItsResultsActWithHazardsOnlyWhenOn()
        {
            (string output, int spins, bool piped, bool moved) = Spin(true, 30);
            Assert.True(piped && moved);
            Assert.DoesNotContain("[text] CasinoManager/SlotText: HAZARD", Spin(false, spins).output);
        }

        // The clock's spikes sweep across the stage (a wrapping platform may sweep the fighters off first, and they
        // respawn); the first fighter one meets is knocked back.
        [Fact]
        public void TheClockSpikesKnockAFighterBack()
        {
            Play(8, true);
            PlayerCharacter[] fighters = UnityEngine.Object.FindObjectsOfType<PlayerCharacter>();
            for (int i = 0; i < 3600 && fighters.All(f => f.hitTimer.Over()); i++)
            {
                StandIn.Frames(1);
            }
            PlayerCharacter hit = fighters.First(f => !f.hitTimer.Over());
            Assert.Contains(UnityEngine.Object.FindObjectsOfType<Spikes>(), s => (s.transform.position - hit.transform.position).magnitude < 1.5f);
        }

        // P1 jetpacks up through the nest or the ghost platform above it and stands on it.
        [Theory]
        [InlineData(2)]
        [InlineData(3)]
        public void AFighterJumpsUpThroughAOneWayPlatformAndStandsOnIt(int stage)
        {
            Play(stage, false);
            More("P1.LeftStickUp 30\n");
            PlayerCharacter p1 = UnityEngine.Object.FindObjectOfType<GameManager>().players[0].GetComponent<PlayerCharacter>();
            Rigidbody2D body = p1.GetComponent<Rigidbody2D>();
            for (int i = 0; i < 90 && !(p1.grounded && body.velocity.y == 0f); i++)
            {
                StandIn.Frames(1);
            }
            Assert.True(p1.grounded && body.velocity.y == 0f);
            Assert.True(p1.transform.position.y > 0f);
        }
    }
}
