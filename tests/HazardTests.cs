// Each stage's hazard, with the HAZARDS rule on and off. Nothing a hazard does is printed, so the
// match runs in this process and the stage's hazard manager is read afterwards.
using System.Linq;
using Splash;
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
    }
}
