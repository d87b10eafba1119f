// The "Tutorial" scene: a stage's common parts with the tutorial's own manager, pause menu and
// fighter, the controller hints (LoadController) and the character select of super training.
using System;
using System.Collections.Generic;
using System.Reflection;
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
            TutorialGameManager manager = Retype(stageManager, typeof(LocalGameManager), typeof(TutorialGameManager)).GetComponent<TutorialGameManager>();
            Drop(stageManager);
            // Idle panels (nobody joined yet) still look up a stat graphic by the prefab's name.
            manager.GetComponent<GameManagerView>().statPrefab.charName = GameConst.charactersName[0];
            GameObject player = Retype(Field<PlayerCharacter>(manager, "playerPrefab").gameObject,
                typeof(LocalPlayerCharacter), typeof(TutorialPlayerCharacter),
                typeof(UserControl), typeof(TutorialUserControl),
                typeof(DummyAIControl), typeof(TutorialAI));
            manager.Set("playerPrefab", Prefab(player).GetComponent<TutorialPlayerCharacter>());
            manager.gameData = Data();
            StageScene.GameLimit();
            StageScene.Spawn();
            StageScene.PauseScreen();
            GameObject stagePause = GameObject.Find("PauseScreen");
            PauseScreen(Retype(stagePause, typeof(PauseScreen), typeof(TutorialPauseScreen)).GetComponent<TutorialPauseScreen>());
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

        static T Field<T>(object target, string name)
        {
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                if (f != null)
                {
                    return (T)f.GetValue(target);
                }
            }
            throw new MissingFieldException(target.GetType().Name, name);
        }

        /// <summary>A stage part the tutorial replaces: switched off before its scripts wake, then removed.</summary>
        static void Drop(GameObject part)
        {
            part.transform.SetParent(null, false);
            part.SetActive(false);
            UnityEngine.Object.Destroy(part);
        }

        /// <summary>
        /// A copy of a built object whose components of the given types (pairs: stage type,
        /// tutorial type) are the tutorial's: the same components in the same order with what the
        /// scene sets on them, and the same children. The stage's object is switched off, so its
        /// scripts never wake.
        /// </summary>
        static GameObject Retype(GameObject source, params Type[] swaps)
        {
            Dictionary<Type, Type> swap = new Dictionary<Type, Type>();
            for (int i = 0; i < swaps.Length; i += 2)
            {
                swap[swaps[i]] = swaps[i + 1];
            }
            GameObject copy = Make(source.name, source.transform.parent, source.transform.localPosition.x, source.transform.localPosition.y);
            copy.tag = source.tag;
            copy.layer = source.layer;
            List<Component> made = new List<Component>();
            foreach (Component c in source.GetComponentsInChildren(typeof(Component), true))
            {
                if (c.gameObject != source || c is Transform)
                {
                    continue;
                }
                Type type = swap.TryGetValue(c.GetType(), out Type to) ? to : c.GetType();
                // A component a former one required is already there.
                Component target = null;
                foreach (Component had in copy.GetComponentsInChildren(type, true))
                {
                    if (had.gameObject == copy && had.GetType() == type && !made.Contains(had))
                    {
                        target = had;
                    }
                }
                target = target ?? copy.AddComponent(type);
                made.Add(target);
                CopyInto(c, target);
            }
            foreach (Transform child in source.transform)
            {
                child.SetParent(copy.transform, false);
            }
            source.SetActive(false);
            return copy;
        }

        /// <summary>
        /// What the scene sets, for the types both components share: the public and
        /// [SerializeField] fields of the game's scripts, the settable properties of the engine's.
        /// </summary>
        static void CopyInto(Component from, Component to)
        {
            if (from is MonoBehaviour b)
            {
                ((MonoBehaviour)to).enabled = b.enabled;
            }
            for (Type t = from.GetType(); t != typeof(Component) && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                if (!t.IsAssignableFrom(to.GetType()))
                {
                    continue;
                }
                BindingFlags declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                if (t.Namespace == "UnityEngine")
                {
                    foreach (PropertyInfo p in t.GetProperties(declared))
                    {
                        if (p.CanRead && p.CanWrite && p.GetMethod.IsPublic && p.SetMethod.IsPublic && p.GetIndexParameters().Length == 0)
                        {
                            p.SetValue(to, p.GetValue(from));
                        }
                    }
                    continue;
                }
                foreach (FieldInfo f in t.GetFields(declared))
                {
                    if (!f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)))
                    {
                        f.SetValue(to, f.GetValue(from));
                    }
                }
            }
        }
    }
}
