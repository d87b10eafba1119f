// Each stage's own parts: its floor and platforms and its hazard manager (the LevelGimmick the
// match manager tells about falls), by the index of GameConst.sceneNames.
using UnityEngine;
using static Splash.Start.SceneKit;

namespace Splash.Start
{
    public static class StageHazards
    {
        /// <summary>Stages whose view moves carry a MovingCamera.</summary>
        public static bool MovingStage(int stage)
        {
            return false;
        }

        public static LevelGimmick Build(int stage, LocalGameManager manager, Camera camera)
        {
            StageScene.Floor();
            return null;
        }
    }
}
