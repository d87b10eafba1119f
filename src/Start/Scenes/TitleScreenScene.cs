// The title scene: three intro animations and the title, the white flash, the press-start sprite,
// the loading overlay that outlives the scene, the input manager and InControl's manager object.
using Spine.Unity;
using UnityEngine;
using static Splash.Start.SceneKit;

namespace Splash.Start
{
    public static class TitleScreenScene
    {
        public static void Build()
        {
            InputManager();
            MainCamera();
            Make("InControl");
            LoadingWidget();

            TitleScreen title = Make<TitleScreen>("TitleScreen");
            // Intro 1 to 3, then the title at index 3; the first plays from the start.
            SkeletonAnimation[] intro = new SkeletonAnimation[4];
            for (int i = 0; i < 3; i++)
            {
                intro[i] = Anim("Intro" + (i + 1), title.transform, 0f, 0f, i == 0 ? "intro1" : null);
            }
            intro[3] = Anim("Title", title.transform);
            title.Set("introAnim", intro);
            title.Set("whiteImg", SpriteObject("WhiteImg", title.transform, 0f, 0f, false).gameObject);
            title.Set("pressStartButton", SpriteObject("PressStart", title.transform, 0f, -3.5f, false));
        }

        /// <summary>
        /// The overlay keeps itself across loads, so a scene makes it only once. Its text starts
        /// shown and empty, so the first text it is given is seen.
        /// </summary>
        public static void LoadingWidget()
        {
            if (GameObject.Find("LoadingWidget") != null)
            {
                return;
            }
            LoadingWidget widget = Make<LoadingWidget>("LoadingWidget", null, 6f, -4.5f);
            Label("LoadingText", widget.transform);
            Anim("LoadingCat", widget.transform, 1.5f, 0f, "idle", true, false);
        }
    }
}
