// The older menu scenes: MainMenu (a column of entries, each with a "shadow"), Options (the option
// links, the options handler and the typed-name label) and CharMenu (the match-type picture read from
// the kept "GameStat" object).
using UnityEngine;
using static Splash.Start.SceneKit;

namespace Splash.Start
{
    public static class OldMenuScenes
    {
        public static void RegisterAll()
        {
            StandIn.RegisterScene("MainMenu", MainMenuScene);
            StandIn.RegisterScene("Options", OptionsScene);
            StandIn.RegisterScene("CharMenu", CharMenuScene);
        }

        static void MainMenuScene()
        {
            InputManager();
            MainCamera();
            MainMenu menu = Make<MainMenu>("MainMenu");
            menu.menuOptions = Sprite("MenuOptions");
            menu.menuOptionsSelected = Sprite("MenuOptionsSelected");
            // Child order is what confirm acts on: CharMenu, Options, quit; the first starts selected.
            string[] names = { "Play", "Options", "Quit" };
            for (int i = 0; i < names.Length; i++)
            {
                Entry(names[i], menu.transform, 2f - 1.5f * i, i == 0 ? menu.menuOptionsSelected : menu.menuOptions, i == 0 ? 0.2f : 0.1f);
            }
        }

        static void OptionsScene()
        {
            InputManager();
            MainCamera();
            GlobalOptions options = Make<GlobalOptions>("GlobalOptions");
            options.menuOptions = Sprite("MenuOptions");
            options.menuOptionsSelected = Sprite("MenuOptionsSelected");
            // Every child is a link; confirm reacts on the fourth only, which goes back.
            string[] names = { "Resolution", "Sound", "Music", "Back" };
            for (int i = 0; i < names.Length; i++)
            {
                SpriteRenderer entry = Entry(names[i], options.transform, 3f - 1.5f * i, i == 0 ? options.menuOptionsSelected : options.menuOptions, i == 0 ? 0.2f : 0.1f);
                OptionLink link = entry.Add<OptionLink>();
                link.Set("selected", options.menuOptionsSelected);
                link.Set("unselected", options.menuOptions);
                link.isSelected = i == 0;
                if (i == names.Length - 1)
                {
                    link.nextScene = "MainMenu";
                }
            }
            Make<OptionsHandler>("OptionsHandler");

            TextMesh name = Label("PlayerName", null, 0f, -4f);
            name.Add<NameOptions>().Set("NameText", name).Set("maxLength", 10);
        }

        static void CharMenuScene()
        {
            MainCamera();
            // The match data outlives the scene once its Start has run; a later load keeps that one.
            if (GameObject.Find("GameStat") == null)
            {
                MenuDataManager stat = Make<MenuDataManager>("GameStat");
                stat.gameData = new GameData();
                stat.Set("expoModeText", Label("ExpoModeText", stat.transform, -7f, 5f, "EXPO MODE", false));
            }
            MatchTypeGUI matchType = Make<MatchTypeGUI>("MatchType", null, 0f, 3f);
            matchType.Add<SpriteRenderer>();
            // One picture per MatchMode value, in its order.
            matchType.matchTypes = Sprites("MatchType", 4);
        }

        /// <summary>An entry sprite with its "shadow" child offset down-right by shift, as the menus leave it.</summary>
        static SpriteRenderer Entry(string name, Transform parent, float y, Sprite sprite, float shift)
        {
            SpriteRenderer entry = SpriteObject(name, parent, 0f, y, true, sprite);
            SpriteObject("shadow", entry.transform, shift, -shift);
            return entry;
        }
    }
}
