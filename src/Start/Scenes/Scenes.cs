// Registers one builder per scene name the scripts load. Still without a builder (loading one prints
// the engine's error): the ten stages of GameConst.sceneNames, MechanicaCorridor, Tutorial, and the
// older MainMenu, CharMenu and Options.
using UnityEngine;

namespace Splash.Start
{
    public static class Scenes
    {
        public static void RegisterAll()
        {
            StandIn.RegisterScene("TitleScreen", TitleScreenScene.Build);
            StandIn.RegisterScene("NewMenu", NewMenuScene.Build);
            OldMenuScenes.RegisterAll();
            StageScene.RegisterAll();
            TutorialScene.Register();
        }
    }
}
