// The "Tutorial" scene: a stage's common parts with the tutorial's own manager, pause menu and
// fighter, the controller hints (LoadController) and the character select of super training.
using System;
using UnityEngine;
using UnityEngine.UI;
using static Splash.Start.SceneKit;

namespace Splash.Start
{
    public static class TutorialScene
    {
        public static void Register()
        {
            StandIn.RegisterScene("Tutorial", Build);
        }

        static void Build()
        {
            InputManager();
            StageScene.StageCamera(false);
            GameObject stageManager = StageScene.GameManager().gameObject;
            // The tutorial shows no clock.
            Drop(stageManager.transform.Find("Timer").gameObject);
            TutorialGameManager manager = Variant<TutorialGameManager>(stageManager, typeof(LocalGameManager), typeof(TutorialGameManager));
            Drop(stageManager);
            // Idle panels (nobody joined yet) still look up a stat graphic by the prefab's name.
            manager.GetComponent<GameManagerView>().statPrefab.charName = GameConst.charactersName[0];
            TutorialPlayerCharacter player = Variant<TutorialPlayerCharacter>(Field<PlayerCharacter>(manager, "playerPrefab").gameObject,
                typeof(LocalPlayerCharacter), typeof(TutorialPlayerCharacter),
                typeof(UserControl), typeof(TutorialUserControl),
                typeof(DummyAIControl), typeof(TutorialAI));
            Prefab(player.gameObject);
            manager.Set("playerPrefab", player);
            manager.gameData = Data();
            StageScene.GameLimit();
            StageScene.Spawn();
            StageScene.PauseScreen();
            GameObject stagePause = GameObject.Find("PauseScreen");
            PauseScreen(Variant<TutorialPauseScreen>(stagePause, typeof(PauseScreen), typeof(TutorialPauseScreen)));
            Drop(stagePause);
            StageScene.DeathEffect();
            Make<PathfindingManager>("PathfindingManager");
            StageScene.Floor();
            manager.controls = Hints();
            manager.tutorialCharaSelect = CharaSelect();
        }

        /// <summary>
        /// The scene's own setup: nobody picked, no items, and a timed match long enough never to
        /// end by itself (a stock match would end at the lone player's first fall).
        /// </summary>
        static GameData Data()
        {
            GameData data = new GameData();
            data.stage = "Tutorial";
            data.itemMode = ItemMode.None;
            data.matchMode = MatchMode.Time;
            data.timeNumber = 36000f;
            data.gameMode = GameMode.Local;
            for (int i = 0; i < 4; i++)
            {
                data.controls[i] = ControllerNumber.NONE;
                data.teamNumber[i] = i + 1;
            }
            return data;
        }

        /// <summary>The controller picture and one hint text per LoadControllerState, in its order.</summary>
        static LoadController Hints()
        {
            GameObject go = Make("LoadController", null, 0f, 2.5f, false);
            go.AddComponent<MeshRenderer>();
            go.AddComponent<Spine.Unity.SkeletonAnimation>();
            LoadController hints = go.AddComponent<LoadController>();
            string[] names = Enum.GetNames(typeof(LoadControllerState));
            TextMesh[] texts = new TextMesh[names.Length];
            for (int i = 0; i < names.Length; i++)
            {
                texts[i] = Label(names[i], go.transform, 2f, 0f, "", false);
            }
            hints.Set("textMeshes", texts);
            return hints;
        }

        /// <summary>The four training entries in TutorialItem order, each a button, its shadow and its caption.</summary>
        static void PauseScreen(TutorialPauseScreen pause)
        {
            TextCode[] codes = { TextCode.restart, TextCode.super_training, TextCode.item_training, TextCode.exit_to_menu };
            TutorialOptionItem[] items = new TutorialOptionItem[codes.Length];
            for (int i = 0; i < codes.Length; i++)
            {
                Image shadow = Make<Image>(codes[i] + "Shadow", pause.transform, 0f, 1f - i);
                Image button = Make<Image>(codes[i].ToString(), pause.transform, 0f, 1f - i);
                TutorialOptionItem item = button.Add<TutorialOptionItem>();
                item.Set("selectedSprite", Sprite("TutorialSelected"));
                item.Set("unselectedSprite", Sprite("TutorialUnselected"));
                item.Set("shadowImage", shadow);
                item.Set("buttonImage", button);
                item.Set("buttonText", Make<Text>("Text", button.transform));
                item.Set("textCode", codes[i]);
                items[i] = item;
            }
            pause.Set("items", items);
        }

        /// <summary>
        /// Super training's character select, hidden until then: one cursor per player (with its
        /// "PlayerName") and one square per fighter plus the random one (with "Img" and "White").
        /// </summary>
        static TutorialCharaSelect CharaSelect()
        {
            TutorialCharaSelect select = Make<TutorialCharaSelect>("TutorialCharaSelect", null, 0f, 0f, false);
            for (int i = 0; i <= CharacterCount; i++)
            {
                bool random = i == CharacterCount;
                SpriteRenderer r = SpriteObject(random ? "Random" : ((CharaName)i).ToString(), select.transform, -5f + 1.2f * i, 1f);
                SpriteObject("Img", r.transform);
                SpriteObject("White", r.transform);
                TutorialCharaSquare square = r.Add<TutorialCharaSquare>();
                square.charaName = random ? CharaName.NONE : (CharaName)i;
                square.random = random;
                square.Set("blueBackground", Sprite("BlueBackground"));
                square.Set("grayBackground", Sprite("GrayBackground"));
                square.Set("unknownChar", Sprite("UnknownChar"));
            }
            TutorialPlayerCursor[] cursors = new TutorialPlayerCursor[4];
            for (int i = 0; i < 4; i++)
            {
                SpriteRenderer r = SpriteObject("Cursor" + (i + 1), select.transform, -3f + 2f * i, -1f, true, Sprite("Cursor", 0.5f, 0.5f));
                Label("PlayerName", r.transform, 0f, 0.4f, "P" + (i + 1));
                cursors[i] = r.Add<TutorialPlayerCursor>();
                cursors[i].playerNumber = (PlayerNumber)(i + 1);
                cursors[i].Set("charaSelectMenu", select);
            }
            select.Set("cursors", cursors);
            return select;
        }

        /// <summary>A stage part the tutorial replaces: switched off before its scripts wake, then removed.</summary>
        static void Drop(GameObject part)
        {
            part.transform.SetParent(null, false);
            part.SetActive(false);
            UnityEngine.Object.Destroy(part);
        }
    }
}
