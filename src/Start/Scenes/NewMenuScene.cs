// The menu scene: MenuManager with its eleven menus in StartingMenuIndex order, the top title, the
// mouse cursor, the trailer player, and the kept "GameData" and "ArcadeManager" objects.
using System;
using System.Collections.Generic;
using Spine.Unity;
using UnityEngine;
using static Splash.Start.SceneKit;

namespace Splash.Start
{
    /// <summary>
    /// Build is the only public entry. Every other helper here fills one menu, or makes a prefab
    /// that a menu needs, and hands back no scene of its own.
    /// </summary>
    public static class NewMenuScene
    {
        /// <summary>Menus wait one screen above the view until MenuManager slides them in.</summary>
        const float Parked = 10.8f;

        /// <summary>
        /// This one hidden cursor is shared by most menus. Build assigns it before any helper runs,
        /// because the main, options, game options, level select, victory and difficulty menus, and
        /// every options page, are all given this field. A helper called before Build would hand
        /// them null.
        /// </summary>
        static MouseCursor mouse;

        /// <summary>
        /// All eleven menus are made before any is wired, because the wiring helpers point menus at
        /// each other in both directions. For example, OptionsMenu needs the global options menu,
        /// and GlobalOptions needs the options menu back.
        /// </summary>
        public static void Build()
        {
            InputManager();
            MainCamera();
            TitleScreenScene.LoadingWidget();
            // Both calls reuse an object with the expected name if one is found. Returning to the
            // menu therefore keeps the earlier match settings and arcade run instead of adding a
            // second copy.
            MenuDataManager data = GameData();
            ArcadeManager arcade = ArcadeManager();

            mouse = Make<MouseCursor>("MouseCursor", null, 0f, 0f, false);
            mouse.Add<SpriteRenderer>().sprite = Sprite("MouseCursor", 0.4f, 0.4f);
            mouse.Set("mouseSprites", Sprites("MouseCursor", 4));

            // TopUI sits near the top edge at y 4.4. Both the arcade screen and the credits get it
            // as their topUi.
            GameObject topUi = Make("TopUI", null, 0f, 4.4f);
            TopText topText = Make<TopText>("TopText", topUi.transform);
            topText.Add<MeshRenderer>();
            topText.Add<SkeletonAnimation>();

            MenuManager manager = Make<MenuManager>("MenuManager");
            // Only the main menu is placed in view, at y 0. Every other menu takes the default
            // height.
            MainMenuHandler main = Menu<MainMenuHandler>("MainMenu", 0f);
            OptionsMenuHandler options = Menu<OptionsMenuHandler>("OptionsMenu");
            GlobalOptionsHandler global = Menu<GlobalOptionsHandler>("GlobalOptions");
            CharaSelectHandler chara = Menu<CharaSelectHandler>("CharaSelect");
            GameOptionsHandler gameOptions = Menu<GameOptionsHandler>("GameOptions");
            LevelCursor level = Menu<LevelCursor>("LevelSelect");
            VictoryManager victory = Menu<VictoryManager>("Victory");
            ArcadeScreenMenu arcadeMenu = Menu<ArcadeScreenMenu>("ArcadeScreen");
            Credits credits = Menu<Credits>("Credits");
            ArcadeDifficultyMenu difficulty = Menu<ArcadeDifficultyMenu>("ArcadeDifficulty");
            CharaUnlockMenu unlock = Menu<CharaUnlockMenu>("CharaUnlock");

            // Each wiring call reads only objects made above, so all of them must come after the
            // Menu calls and after mouse is set.
            MainMenu(main, chara);
            OptionsMenu(options, main, global);
            GlobalOptions(global, options);
            CharaSelect(chara, data, main, gameOptions, level, arcade, arcadeMenu);
            GameOptions(gameOptions, chara);
            LevelSelect(level, chara);
            Victory(victory, chara, level);
            ArcadeScreen(arcadeMenu, topUi);
            CreditsMenu(credits, topUi);
            ArcadeDifficulty(difficulty, chara, main);
            CharaUnlock(unlock);

            // The first slide shows the main menu: it is both the menu being left and the one coming.
            manager.Set("menus", new MenuParent[] { main, options, global, chara, gameOptions, level, victory, arcadeMenu, credits, difficulty, unlock });
            manager.currentMenu = main;
            manager.Set("toMenuTransition", main);
            // The top text already carries the MeshRenderer and SkeletonAnimation added to it
            // earlier.
            manager.Set("topText", topText);
        }

        /// <summary>Match data kept across scenes; a fresh one only when none is left over.</summary>
        static MenuDataManager GameData()
        {
            // GameObject.Find returns only active objects, so a kept GameData that had been
            // deactivated would be missed, and a new one would be made here.
            GameObject kept = GameObject.Find("GameData");
            if (kept != null)
            {
                return kept.GetComponent<MenuDataManager>();
            }
            // The EXPO MODE label is made as a child of the data object, so it goes wherever that
            // object goes.
            MenuDataManager data = Make<MenuDataManager>("GameData");
            data.gameData = new GameData();
            data.Set("expoModeText", Label("ExpoModeText", data.transform, -7f, 5f, "EXPO MODE", false));
            return data;
        }

        /// <summary>
        /// The arcade run's state, kept across scenes; made only when none is left over. Its
        /// gameManagerPrefab (an ArcadeGameManager) belongs to the stage builders and is still unset.
        /// </summary>
        static ArcadeManager ArcadeManager()
        {
            // As with GameData, only an active object named ArcadeManager is found and reused.
            GameObject kept = GameObject.Find("ArcadeManager");
            if (kept != null)
            {
                return kept.GetComponent<ArcadeManager>();
            }
            ArcadeManager arcade = Make<ArcadeManager>("ArcadeManager");
            // The white screen is a child of the manager. The boss explosion has no parent and
            // becomes a prefab that the manager holds by name.
            arcade.whiteScreen = SpriteObject("WhiteScreen", arcade.transform, 0f, 0f, false);
            SkeletonAnimation explosion = Anim("BossExplosion", null, 0f, 0f, "Explode");
            Prefab(explosion.gameObject);
            arcade.Set("bossExplosionPrefab", explosion);
            return arcade;
        }

        /// <summary>
        /// x is always 0, so each menu is placed only by its height.
        /// </summary>
        static T Menu<T>(string name, float y = Parked) where T : MenuParent
        {
            return Make<T>(name, null, 0f, y);
        }

        /// <summary>
        /// A button: its sprite (the hit box), a "shadow" sprite behind it and a "Text" label showing
        /// the word of code, or text when the code is NOTEXT.
        /// </summary>
        static T Entry<T>(string name, Transform parent, float x, float y, TextCode code, string text = "", float width = 4f) where T : MenuEntry
        {
            // Buttons are a fixed 0.8 tall, and only their width varies (default 4). The shadow is
            // offset 0.1 right and 0.1 down from the button.
            SpriteRenderer r = SpriteObject(name, parent, x, y, true, Sprite(name, width, 0.8f));
            SpriteObject("shadow", r.transform, 0.1f, -0.1f);
            TextMesh label = Label("Text", r.transform, 0f, 0f, text);
            T entry = r.Add<T>();
            entry.Set("menuEntryRenderer", r);
            // The selected look is found by name plus "Selected", so "versus" looks up
            // "versusSelected". The unselected look is the sprite the renderer was made with, so
            // both looks have the same size.
            entry.Set("selectedSprite", Sprite(name + "Selected", width, 0.8f));
            entry.Set("unselectedSprite", r.sprite);
            entry.Set("textCode", code);
            entry.Set("buttonTextMesh", label);
            return entry;
        }

        /// <summary>An option row: a button with a "Value" label on its right.</summary>
        static T Row<T>(string name, Transform parent, float y, TextCode code, string text = "", params string[] values) where T : MenuEntry
        {
            // Rows sit at x -2 and their Value label at local x 5, so the value appears at x 3 in
            // the parent's space when the row is unscaled.
            T row = Entry<T>(name, parent, -2f, y, code, text);
            Label("Value", row.transform, 5f, 0f);
            // With no values given, the field is left as it is, so rows such as Resolution or
            // Language keep whatever the component starts with.
            if (values.Length > 0)
            {
                row.Set("values", values);
            }
            return row;
        }

        static void MainMenu(MainMenuHandler main, CharaSelectHandler chara)
        {
            // In MainMenuEntry order.
            TextCode[] codes = { TextCode.tutorial, TextCode.arcade, TextCode.versus, TextCode.options, TextCode.credits, TextCode.quit };
            // Each entry is named after its TextCode, so its sprites are looked up by that word.
            // Entries step down by 1 from y 2: tutorial is at 2, quit at -3.
            for (int i = 0; i < codes.Length; i++)
            {
                Entry<MenuEntry>(codes[i].ToString(), main.transform, 0f, 2f - i, codes[i]);
            }
            main.Set("menuOptions", Sprite("MenuOptions"));
            main.Set("menuOptionsSelected", Sprite("MenuOptionsSelected"));
            main.Set("charaSelectMenu", chara);
            main.Set("mouseCursor", mouse);
        }

        static void OptionsMenu(OptionsMenuHandler options, MainMenuHandler main, GlobalOptionsHandler global)
        {
            // In OptionsEntry order; every child is an entry.
            TextCode[] codes = { TextCode.graphics, TextCode.audio, TextCode.gameplay, TextCode.back };
            // The four entries run from y 1.5 down to -1.5.
            for (int i = 0; i < codes.Length; i++)
            {
                Entry<MenuEntry>(codes[i].ToString(), options.transform, 0f, 1.5f - i, codes[i]);
            }
            options.menuOptions = Sprite("MenuOptions");
            options.menuOptionsSelected = Sprite("MenuOptionsSelected");
            options.Set("mainMenu", main);
            options.Set("globalOptions", global);
            options.Set("mouseCursor", mouse);
        }

        /// <summary>
        /// Both ends are included: Numbers(0, 10) gives 11 strings, "0" to "10", and Numbers(1, 10)
        /// gives 10. If from is greater than to, the result is empty, and Row then leaves values
        /// unset.
        /// </summary>
        static string[] Numbers(int from, int to)
        {
            List<string> n = new List<string>();
            for (int i = from; i <= to; i++)
            {
                n.Add(i.ToString());
            }
            return n.ToArray();
        }

        /// <summary>Three pages side by side under a pivot, in OptionsEntry order, each ending with APPLY.</summary>
        static void GlobalOptions(GlobalOptionsHandler global, OptionsMenuHandler options)
        {
            // Pages are children of the pivot, one screen width apart. Moving the pivot 19.2 to
            // the left puts the second page where the first was.
            Transform pivot = Make("Pivot", global.transform).transform;
            OptionsSelector graphics = Page("Graphics", pivot, 0);
            // Fullscreen is made first so the Resolution row can be given it. In the array it
            // stays second, matching the heights from top to bottom: Resolution 2, Fullscreen 1,
            // VSync 0, Quality -1.
            Fullscreen fullscreen = Row<Fullscreen>("Fullscreen", graphics.transform, 1f, TextCode.fullscreen);
            OptionItem[] graphicRows =
            {
                Row<Resolution>("Resolution", graphics.transform, 2f, TextCode.resolution).Set("fullscreen", fullscreen),
                fullscreen,
                Row<VSync>("VSync", graphics.transform, 0f, TextCode.vsync),
                Row<QualityOverall>("Quality", graphics.transform, -1f, TextCode.quality),
            };
            // Each Apply call adds the page's APPLY button at y -3, below every row used here.
            Apply(graphics, graphicRows);

            OptionsSelector audio = Page("Audio", pivot, 1);
            // Both volume rows offer the same 11 steps, 0 to 10.
            Apply(audio, new OptionItem[]
            {
                Row<MusicVolume>("MusicVolume", audio.transform, 2f, TextCode.music_vol, "", Numbers(0, 10)),
                Row<SoundVolume>("SoundVolume", audio.transform, 1f, TextCode.sound_vol, "", Numbers(0, 10)),
            });

            OptionsSelector gameplay = Page("Gameplay", pivot, 2);
            // The two NOTEXT rows show their given English text instead of a translated word, and
            // offer "NO" then "YES" in that order.
            Apply(gameplay, new OptionItem[]
            {
                Row<LanguageOption>("Language", gameplay.transform, 2f, TextCode.language),
                Row<ExpoMode>("ExpoMode", gameplay.transform, 1f, TextCode.NOTEXT, "EXPO MODE", "NO", "YES"),
                Row<UsePlayData>("UsePlayData", gameplay.transform, 0f, TextCode.NOTEXT, "USE PLAY DATA", "NO", "YES"),
            });

            // The current selector starts on graphics, the page at x 0 under the pivot.
            global.Set("options", new OptionsSelector[] { graphics, audio, gameplay });
            global.Set("optionsMenu", options);
            global.Set("pivot", pivot);
            global.Set("currentSelector", graphics);
        }

        static OptionsSelector Page(string name, Transform pivot, int index)
        {
            // The page index sets x: index 0 gives 0, 1 gives 19.2, and 2 gives 38.4.
            OptionsSelector page = Make<OptionsSelector>(name, pivot, index * 19.2f, 0f);
            page.Set("mouseCursor", mouse);
            return page;
        }

        static void Apply(OptionsSelector page, OptionItem[] rows)
        {
            page.options = rows;
            ApplyButton apply = Entry<ApplyButton>("Apply", page.transform, 0f, -3f, TextCode.apply);
            // The page and its APPLY button hold references to each other.
            apply.Set("optionSelector", page);
            page.Set("applyButton", apply);
        }

        static void CharaSelect(CharaSelectHandler chara, MenuDataManager data, MainMenuHandler main, GameOptionsHandler gameOptions,
            LevelCursor level, ArcadeManager arcade, ArcadeScreenMenu arcadeMenu)
        {
            Transform t = chara.transform;
            // A 0.4-thick floor at y -5 and two 10.8-tall walls at x ±9.8 enclose the
            // character-select area on the Ground layer.
            Ground("Floor", t, 0f, -5f, 19.2f, 0.4f);
            Ground("WallLeft", t, -9.8f, 0f, 0.4f, 10.8f);
            Ground("WallRight", t, 9.8f, 0f, 0.4f, 10.8f);

            // Seven squares a row, one per character and then the random square; a cursor at rest
            // sits below a square of the first row (CAT, OWL, LUCHA, SHINOBI).
            Transform squares = Make("Squares", t).transform;
            // One PlayerSelect prefab is made and shared by every square.
            PlayerSelect playerSelect = PlayerSelectPrefab();
            List<CharaSquare> squareList = new List<CharaSquare>();
            // The loop runs CharacterCount + 1 times, and the final pass makes the random square.
            for (int i = 0; i <= CharacterCount; i++)
            {
                bool random = i == CharacterCount;
                string name = random ? "Random" : ((CharaName)i).ToString();
                // The column is i % 7, centred on 3, and the row is i / 7 with integer division.
                // For i = 0, x is -4.8 and y is 3.2. For i = 6, x is 4.8. For i = 7, x is -4.8
                // again and y drops to 1.6.
                SpriteRenderer r = SpriteObject(name, squares, (i % 7 - 3) * 1.6f, 3.2f - i / 7 * 1.6f, true, Sprite(name, 1.6f, 1.6f));
                SpriteObject("Img", r.transform);
                // The white overlay starts fully transparent.
                SpriteObject("White", r.transform).color = Color.white.withAlpha(0f);
                CharaSquare square = r.Add<CharaSquare>();
                // The random square has no character of its own and is marked NONE.
                square.charaName = random ? CharaName.NONE : (CharaName)i;
                square.random = random;
                square.Set("blueBackground", Sprite("BlueBackground"));
                square.Set("grayBackground", Sprite("GrayBackground"));
                square.Set("unknownChar", Sprite("UnknownChar"));
                square.Set("playerSelectPrefab", playerSelect);
                squareList.Add(square);
            }

            // A single menu fighter prefab, carrying every character's body, arm and sounds, is
            // shared by all four cursors.
            MenuPlayerCharacter playerPrefab = FighterParts.MenuPlayer();
            Transform cursorsParent = Make("Cursors", t).transform;
            float[] cursorX = { -5.3f, -3.7f, -0.5f, 2.7f };
            PlayerCursor[] cursors = new PlayerCursor[4];
            Podium[] podiums = new Podium[4];
            for (int i = 0; i < 4; i++)
            {
                PlayerCursor cursor = SpriteObject("P" + (i + 1), cursorsParent, cursorX[i], -1.1f).Add<PlayerCursor>();
                Label("PlayerName", cursor.transform, 0f, 0.6f);
                // The cursor index is zero-based, while the player number is cast from i + 1. This
                // ties P1 to P4 to PlayerNumber values 1 to 4.
                cursor.playerNumber = (PlayerNumber)(i + 1);
                cursor.cursorIndex = i;
                cursor.Set("charaSelectMenu", chara);
                cursor.Set("playerPrefab", playerPrefab);
                cursor.Set("cursorColoredImgs", Sprites("Cursor", 4));
                cursors[i] = cursor;

                // Podiums stand at x -6, -2, 2 and 6, at y -4, just above the floor. Each is on
                // the Ground layer with a 3 by 0.5 box.
                SkeletonAnimation podiumAnim = Anim("Podium" + (i + 1), t, -6f + 4f * i, -4f, "idle");
                podiumAnim.gameObject.layer = LayerMask.NameToLayer("Ground");
                podiumAnim.Add<BoxCollider2D>().size = new Vector2(3f, 0.5f);
                Label("Instructions", podiumAnim.transform, 0f, -0.6f);
                Podium podium = podiumAnim.Add<Podium>();
                podium.podiumIndex = i;
                podium.playerNumber = (PlayerNumber)(i + 1);
                podium.menu = chara;
                podiums[i] = podium;
            }

            SkeletonAnimation pressStart = Anim("PressStart", t, 0f, -2.5f, null, false, false);
            Label("PressStartText", pressStart.transform, 0f, 0f, "", false).Add<InternationalText>().Set("textCode", TextCode.press_start);

            // The options button at top right and the hidden back button at top left share the
            // same height of 4.6.
            GameOptionsButton optionsButton = Entry<GameOptionsButton>("GameOptionsButton", t, 6.5f, 4.6f, TextCode.game_options);
            optionsButton.Set("currentMatchType", Label("CurrentMatch", optionsButton.transform, 0f, -0.5f));
            BackButton back = Make<BackButton>("BackButton", t, -7.5f, 4.6f, false);
            SpriteRenderer whiteBar = SpriteObject("WhiteBar", back.transform);
            whiteBar.material = Material("BackBar");
            back.Set("whiteBar", whiteBar);

            // The chain link and the couple are both turned into prefabs. The handler gets the
            // couple's GameObject, not its component.
            MenuCouple couple = Make<MenuCouple>("MenuCouple");
            couple.Set("chainPrefab", Prefab(Chain()));
            Prefab(couple.gameObject);

            chara.cursors = cursors;
            chara.menuDataManager = data;
            chara.levelHandler = level;
            chara.Set("charaSquares", squareList.ToArray());
            chara.Set("podiums", podiums);
            chara.Set("mainMenu", main);
            chara.Set("pressStartAnim", pressStart);
            chara.Set("gameOptionsHandler", gameOptions);
            chara.Set("m_CouplePrefab", couple.gameObject);
            chara.Set("m_ChainColor", Sprites("Chain", 2));
            chara.Set("gameOptionsButton", optionsButton);
            chara.Set("m_LoadingX", Anim("LoadingX", t, 8f, 4.6f));
            // Set returns the component it was called on, so the video handler is made, linked
            // back to this menu, and stored in one expression.
            chara.Set("videoHandler", Make<ExpoModeVideo>("ExpoModeVideo").Set("charaSelectHandler", chara));
            chara.Set("arcadeManager", arcade);
            chara.Set("arcadeMenu", arcadeMenu);
            chara.Set("backButton", back);
        }

        /// <summary>
        /// This local Ground makes only a sized box on the Ground layer, with no sprite.
        /// </summary>
        static void Ground(string name, Transform parent, float x, float y, float w, float h)
        {
            BoxCollider2D box = Make<BoxCollider2D>(name, parent, x, y);
            box.size = new Vector2(w, h);
            box.gameObject.layer = LayerMask.NameToLayer("Ground");
        }

        static PlayerSelect PlayerSelectPrefab()
        {
            PlayerSelect select = Make<PlayerSelect>("PlayerSelect");
            select.Add<SpriteRenderer>();
            // Both image arrays hold four sprites, one per player colour.
            select.Set("playerSelectImg", Sprites("PlayerSelect", 4));
            select.Set("playerSelectImgLarge", Sprites("PlayerSelectLarge", 4));
            TextMesh number = Label("Number", select.transform);
            number.Add<InternationalText>().Set("textCode", TextCode.p);
            select.Set("playerNumberText", number);
            Prefab(select.gameObject);
            return select;
        }

        /// <summary>One link of the chain between team mates in the menu.</summary>
        static GameObject Chain()
        {
            GameObject link = Make("Chain");
            link.AddComponent<SpriteRenderer>();
            // The Rigidbody2D keeps Unity's defaults, so each link is dynamic and falls under
            // gravity.
            link.AddComponent<Rigidbody2D>();
            return link;
        }

        static void GameOptions(GameOptionsHandler gameOptions, CharaSelectHandler chara)
        {
            // Every child is an option row, in the order the cursor walks them.
            Transform t = gameOptions.transform;
            // The ten rows step down by 0.8, from 3.5 to -3.7 (3.5 - 9 × 0.8).
            Row<VersusModeOptions>("VersusMode", t, 3.5f, TextCode.versus_mode);
            MatchType matchType = Row<MatchType>("MatchType", t, 2.7f, TextCode.match_mode);
            // The match value row is labelled with the lives code and offers 1 to 10. The match
            // type row is given a reference to it.
            MatchValue matchValue = Row<MatchValue>("MatchValue", t, 1.9f, TextCode.lives, "", Numbers(1, 10));
            matchType.Set("matchValue", matchValue);
            Row<ItemSpawn>("ItemSpawn", t, 1.1f, TextCode.item_spawn);
            Row<ItemDurationItem>("ItemDuration", t, 0.3f, TextCode.item_duration);
            Row<SuperModeItem>("SuperMode", t, -0.5f, TextCode.super_mode);
            Row<CloudMode>("CloudMode", t, -1.3f, TextCode.cloud_mode);
            Row<LevelGimmickOption>("LevelGimmick", t, -2.1f, TextCode.level_gimmick);
            Row<AIMode>("AIMode", t, -2.9f, TextCode.ai_mode);
            Row<AIDifficultyItem>("AIDifficulty", t, -3.7f, TextCode.ai_difficulty);
            gameOptions.Set("charaSelectHandler", chara);
            gameOptions.Set("mouseCursor", mouse);
        }

        /// <summary>
        /// Child 0 is the top bar with the stage name and stars; the stage buttons sit below it, the
        /// random one last.
        /// </summary>
        static void LevelSelect(LevelCursor level, CharaSelectHandler chara)
        {
            Transform t = level.transform;
            GameObject top = Make("Top", t, 0f, 3f);
            Label("LevelName", top.transform);
            GameObject difficulty = Make("Difficulty", top.transform, 0f, -0.8f);
            SpriteObject("Star", difficulty.transform, -0.5f, 0f, true, Sprite("Star", 0.5f, 0.5f));
            SpriteObject("Random", difficulty.transform, 0f, 0f, false);
            level.screenLevel = Make<Animator>("ScreenLevel", t, 0f, 0.5f);

            GameObject levels = Make("Levels", t, 0f, -3f);
            level.levels = new List<MenuEntry>();
            // The loop runs once more than there are scene names, and the extra entry is Random.
            // Entries are 1.4 wide and 1.6 apart, so i = 0 sits at x -8 and i = 5 at 0.
            for (int i = 0; i <= GameConst.sceneNames.Length; i++)
            {
                string name = i < GameConst.sceneNames.Length ? GameConst.sceneNames[i] : "Random";
                level.levels.Add(Entry<MenuEntry>(name, levels.transform, (i - 5) * 1.6f, 0f, TextCode.NOTEXT, "", 1.4f));
            }
            level.difficulty = difficulty;
            level.Set("charaSelectHandler", chara);
            level.Set("topUi", top);
            level.Set("levelsParent", levels);
            // The LOADING... label starts hidden.
            level.Set("loadingText", Label("LoadingText", t, 0f, 0f, "LOADING...", false));
            level.Set("mouseCursor", mouse);
        }

        static void Victory(VictoryManager victory, CharaSelectHandler chara, LevelCursor level)
        {
            // Children 0 to 3 are the result rows, then the prompt, then the options.
            int charas = CharacterCount + 1;
            // One achievement prefab is shared by all four result rows.
            VictoryAchievement achievement = AchievementPrefab();
            for (int i = 0; i < 4; i++)
            {
                VictoryCharacter row = SpriteObject("Row" + (i + 1), victory.transform, -6f + 4f * i, 1f).Add<VictoryCharacter>();
                SpriteObject("CharFace", row.transform, 0f, 0.5f);
                TextMesh rank = Label("Rank", row.transform, 0f, 2f);
                SpriteObject("Crown", rank.transform, 0f, 0.5f, false);
                Label("PlayerName", row.transform, 0f, -1f);
                Label("Score", row.transform, 0f, -1.5f);
                row.playerFrameImgs = Sprites("PlayerFrame", 4);
                row.charFaceWinImgs = Sprites("FaceWin", charas);
                row.charFaceLoseImgs = Sprites("FaceLose", charas);
                row.Set("achievementPrefab", achievement);
            }
            SpriteRenderer press = SpriteObject("press_start", victory.transform, 0f, -4f);
            Label("Text", press.transform).Add<InternationalText>().Set("textCode", TextCode.press_start);

            // The options start hidden at y -6, below the prompt at -4, and hold three entries at
            // local heights 1, 0 and -1.
            GameObject optionsObject = Make("Options", victory.transform, 0f, -6f, false);
            VictoryOptions options = optionsObject.AddComponent<VictoryOptions>();
            TextCode[] codes = { TextCode.rematch, TextCode.stage_select, TextCode.chara_select };
            for (int i = 0; i < codes.Length; i++)
            {
                Entry<MenuEntry>(codes[i].ToString(), optionsObject.transform, 0f, 1f - i, codes[i]);
            }
            options.selected = Sprite("OptionSelected");
            options.unselected = Sprite("Option");
            options.victoryManager = victory;
            options.Set("mouseCursor", mouse);

            victory.options = optionsObject;
            victory.pressStart = press.gameObject;
            victory.charaSelectMenu = chara;
            victory.stageSelectMenu = level;
        }

        static VictoryAchievement AchievementPrefab()
        {
            VictoryAchievement achievement = Make<VictoryAchievement>("VictoryAchievement");
            SpriteObject("AchievementImage", achievement.transform, -1f, 0f);
            Label("AchievementText", achievement.transform, 0.2f, 0f);
            // There is one sprite for each Achievement value.
            achievement.achievementImgs = Sprites("Achievement", Enum.GetValues(typeof(Achievement)).Length);
            Prefab(achievement.gameObject);
            return achievement;
        }

        static void ArcadeScreen(ArcadeScreenMenu arcade, GameObject topUi)
        {
            Transform t = arcade.transform;
            int charas = CharacterCount + 1;
            SkeletonAnimation[] cinematic = new SkeletonAnimation[3];
            for (int i = 0; i < 3; i++)
            {
                // The two character renderers are children of the first cinematic only, and each
                // follows a bone through BoneFollower.
                cinematic[i] = Anim("Cinematic" + (i + 1), t, 0f, 0f, null, false, false);
            }
            SpriteRenderer[] cinematicChara = new SpriteRenderer[2];
            for (int i = 0; i < 2; i++)
            {
                cinematicChara[i] = SpriteObject("CinematicChara" + (i + 1), cinematic[0].transform);
                cinematicChara[i].Add<BoneFollower>();
            }
            arcade.Set("cinematicAnim", cinematic);
            arcade.Set("cinematicCharaRenderer", cinematicChara);
            arcade.Set("cinematicPortraits", Sprites("CinematicPortrait", charas));
            // The three cinematic event names start out null.
            arcade.Set("cinematicEvent", new string[3]);

            // The game-over choices wait at y -8, below the view.
            GameObject gameOver = Make("GameOverOptions", t, 0f, -8f);
            Entry<MenuEntry>("Continue", gameOver.transform, 0f, 0.5f, TextCode.continue_txt);
            Entry<MenuEntry>("Exit", gameOver.transform, 0f, -0.5f, TextCode.exit);
            arcade.Set("gameOverOptions", gameOver.AddComponent<GameOverOptions>());

            SpriteRenderer outroBg = SpriteObject("OutroBG", t, 0f, 0f, false);
            SpriteRenderer solo = SpriteObject("SoloAnchor", outroBg.transform);
            SpriteRenderer[] coop = { SpriteObject("CoopAnchor1", outroBg.transform, -2f, 0f), SpriteObject("CoopAnchor2", outroBg.transform, 2f, 0f) };
            TextMesh finalScore = Label("FinalScore", outroBg.transform, 0f, -3f);
            finalScore.Add<TextOutline>();
            CongratulationsOutro outro = outroBg.Add<CongratulationsOutro>();
            outro.Set("renderers", new SpriteRenderer[] { outroBg, solo, coop[0], coop[1] });
            outro.Set("textRenderers", new TextMesh[] { finalScore });
            arcade.Set("outroBgRenderer", outroBg);
            arcade.Set("outroPortraits", Sprites("OutroPortrait", charas));
            arcade.Set("outroBG", Sprites("OutroBG", 2));
            arcade.Set("outro", outro);
            arcade.Set("soloAnchor", solo);
            arcade.Set("coopAnchor", coop);
            arcade.Set("finalScoreText", finalScore);

            MeshRenderer[] leftIntro = { Make<MeshRenderer>("LeftIntro1", t, -5f, 0f, false), Make<MeshRenderer>("LeftIntro2", t, -5f, -2f, false) };
            arcade.Set("leftIntroRenderer", leftIntro);
            arcade.Set("charaIntroTextures", Textures("CharaIntro", charas));
            arcade.Set("rightIntroRenderer", SpriteObject("RightIntro", t, 5f, 0f));
            // There is one sprite per ArcadeIndex value, LENGTH included, so this array holds one
            // more sprite than there are stage icons.
            arcade.Set("challengesSprites", Sprites("Challenge", Enum.GetValues(typeof(ArcadeIndex)).Length));
            arcade.Set("versusAnim", Anim("Versus", t, 0f, 0f, null, false, false));

            GameObject parkour = Make("ParkourGUI", t, 0f, -4f, false);
            // Icons are centred with integer division, and the boss icon takes the next slot. With
            // 6 stages, the icons run from x -4.5 to 3 and the boss sits at 4.5.
            int stages = (int)ArcadeIndex.LENGTH;
            for (int i = 0; i < stages; i++)
            {
                SpriteObject("Stage" + (i + 1), parkour.transform, (i - stages / 2) * 1.5f, 0f);
            }
            arcade.Set("parkourGUI", parkour);
            arcade.Set("bossIconRenderer", SpriteObject("BossIcon", parkour.transform, (stages - stages / 2) * 1.5f, 0f));
            arcade.Set("bossIcon", Sprite("BossIcon"));
            arcade.Set("bossIconCN", Sprite("BossIconCN"));
            arcade.Set("oobPrefab", Prefab(SpriteObject("Oob", null).gameObject));
            arcade.Set("oobSprites", Sprites("Oob", charas));
            arcade.Set("achievementPrefab", AchievementPrefab());

            // The remaining-time and score labels start hidden.
            arcade.Set("remainingTimeText", Label("RemainingTime", t, 0f, 2f, "", false));
            arcade.Set("scoreText", Label("Score", t, 0f, 3f, "", false));
            // The score popup becomes a prefab carrying a MeshRenderer and a TextMesh.
            ScoreFX scoreFX = Make<ScoreFX>("ScoreFX");
            scoreFX.Add<MeshRenderer>();
            scoreFX.Add<TextMesh>();
            Prefab(scoreFX.gameObject);
            arcade.Set("scoreFXPrefab", scoreFX);
            GameObject targetCount = Make("TargetCount", t, 0f, 1f, false);
            arcade.Set("arcadeTargetCountText", Label("Text", targetCount.transform));
            arcade.Set("topUi", topUi);
        }

        static void CreditsMenu(Credits credits, GameObject topUi)
        {
            // The credits text starts at y -8, below the view.
            credits.Set("creditsTextMesh", Label("CreditsText", credits.transform, 0f, -8f));
            credits.Set("topUi", topUi);
        }

        static void ArcadeDifficulty(ArcadeDifficultyMenu difficulty, CharaSelectHandler chara, MainMenuHandler main)
        {
            // The entries run from easy at y 1.5 down to back at -1.5.
            TextCode[] codes = { TextCode.easy, TextCode.medium, TextCode.hard, TextCode.back };
            for (int i = 0; i < codes.Length; i++)
            {
                Entry<MenuEntry>(codes[i].ToString(), difficulty.transform, 0f, 1.5f - i, codes[i]);
            }
            difficulty.Set("charaSelect", chara);
            difficulty.Set("mainMenu", main);
            difficulty.Set("mouseCursor", mouse);
        }

        static void CharaUnlock(CharaUnlockMenu unlock)
        {
            // There is one portrait texture per CharaName up to RANDCHAR.
            unlock.Set("charactersPortraits", Textures("Portrait", CharacterCount + 1));
            unlock.Set("portraitRenderer", Make<MeshRenderer>("Portrait", unlock.transform));
        }
    }
}
