// Registers one builder per scene name the scripts load, the sound assets' event links, and the
// project's script execution order.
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
            ArcadeScene.Register();
            StandIn.AddResource("SoundManager", ScriptableObject.CreateInstance<SoundManager>().Events("sound"));
            StandIn.AddResource("MusicManager", ScriptableObject.CreateInstance<MusicManager>().Events("music"));
            // The pause panels and the tutorial's pause menu read START after the players' controls,
            // so the press that resumes the match is not read again as a new pause.
            StandIn.SetExecutionOrder(typeof(PauseChar), 1);
            StandIn.SetExecutionOrder(typeof(TutorialPauseScreen), 1);
        }
    }
}
