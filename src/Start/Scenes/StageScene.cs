// The parts every stage scene shares: the match manager with its HUD, the camera, the game limit,
// the spawn points, the pause screen, the death flash, the bots' pathfinding, the floor, and the
// prefabs the manager instantiates (the fighter, items, couple and chain, the HUD panels). Each
// stage's own hazard and platforms come from StageHazards.
using System;
using System.Collections.Generic;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using static Splash.Start.SceneKit;

namespace Splash.Start
{
    /// <summary>
    /// The menu's pad-to-player bindings, given back to the stage's input manager once its Start
    /// has listed the pads (the engine keeps one input manager across loads; each scene here
    /// makes its own).
    /// </summary>
    public class PadBindings : MonoBehaviour
    {
        void Start()
        {
            GameObject data = GameObject.Find("GameData");
            GameManager manager = data == null ? UnityEngine.Object.FindObjectOfType<GameManager>() : null;
            GameData gameData = data != null ? data.GetComponent<MenuDataManager>().gameData : manager != null ? manager.gameData : null;
            for (int i = 0; gameData != null && i < gameData.controls.Length; i++)
            {
                if (gameData.controls[i] != ControllerNumber.NONE)
                {
                    SplashInputManager.Instance.AssignController((PlayerNumber)(i + 1), gameData.controls[i]);
                }
            }
        }
    }

    public static class StageScene
    {
        public static void RegisterAll()
        {
            for (int i = 0; i < GameConst.sceneNames.Length; i++)
            {
                int stage = i;
                StandIn.RegisterScene(GameConst.sceneNames[i], () => Build(stage));
            }
        }

        static void Build(int stage)
        {
            InputManager().gameObject.AddComponent<PadBindings>();
            Camera camera = StageCamera(StageHazards.MovingStage(stage));
            LocalGameManager manager = GameManager();
            GameLimit();
            Spawn();
            PauseScreen();
            DeathEffect();
            Make<PathfindingManager>("PathfindingManager");
            manager.Set("levelGimmick", StageHazards.Build(stage, manager, camera));
            ArcadeScene.Stage(manager);
        }

        /// <summary>A solid block on the Ground (or MovingPlatform) layer the fighters stand on.</summary>
        public static BoxCollider2D Ground(string name, Transform parent, float x, float y, float width, float height = 0.5f, string layer = "Ground")
        {
            SpriteRenderer r = SpriteObject(name, parent, x, y, true, Sprite(name, width, height));
            r.gameObject.layer = LayerMask.NameToLayer(layer);
            BoxCollider2D box = r.Add<BoxCollider2D>();
            box.size = new Vector2(width, height);
            return box;
        }

        /// <summary>The main floor (top at y -3, from x -6 to 6) and two ledges above it.</summary>
        public static GameObject Floor(bool ledges = true)
        {
            GameObject level = Make("Level");
            Ground("Floor", level.transform, 0f, -3.25f, 12f);
            if (ledges)
            {
                Ground("LedgeLeft", level.transform, -4f, 0f, 3f, 0.3f);
                Ground("LedgeRight", level.transform, 4f, 0f, 3f, 0.3f);
            }
            return level;
        }

        /// <summary>The zooming main camera: child 0 darkens the screen during a super's preparation.</summary>
        internal static Camera StageCamera(bool moving)
        {
            Camera camera = MainCamera();
            SpriteObject("Darken", camera.transform, 0f, 0f, false);
            camera.Add<ScreenShaker>();
            if (moving)
            {
                camera.Add<MovingCamera>();
            }
            ZoomingCamera zoom = camera.Add<ZoomingCamera>();
            zoom.DashpactPrefab = Prefab(Anim("Dashpact", null, 0f, 0f, "idle").gameObject);
            return camera;
        }

        /// <summary>
        /// Four triggers in BoxGameLimitSide order, some way outside the view: a fighter just off
        /// screen is shown by its out icon, and a bot there turns back (DummyAIControl.SaveWhenOut).
        /// </summary>
        internal static void GameLimit()
        {
            GameObject limit = Make("GameLimit");
            Limit("Left", limit.transform, -14f, 0f, 2f, 36f);
            Limit("Right", limit.transform, 14f, 0f, 2f, 36f);
            Limit("Up", limit.transform, 0f, 14f, 36f, 2f);
            Limit("Down", limit.transform, 0f, -10f, 36f, 2f);
        }

        static void Limit(string name, Transform parent, float x, float y, float width, float height)
        {
            BoxCollider2D box = Make<BoxCollider2D>(name, parent, x, y);
            box.gameObject.layer = LayerMask.NameToLayer("GameLimit");
            box.size = new Vector2(width, height);
            box.isTrigger = true;
        }

        internal static void Spawn()
        {
            GameObject spawn = Make("Spawn");
            float[] xs = { -4.5f, 4.5f, -1.5f, 1.5f };
            for (int i = 0; i < 4; i++)
            {
                Make("Player" + (i + 1), spawn.transform, xs[i], -2.3f);
            }
        }

        internal static LocalGameManager GameManager()
        {
            GameObject go = Make("GameManager");
            GameManagerView view = go.AddComponent<GameManagerView>();
            LocalGameManager manager = go.AddComponent<LocalGameManager>();

            // Child 0 the announcer, child 1 the speed lines, then the four intro banners.
            Anim("Announcer", go.transform, 0f, 0f, null, false, false);
            SpriteRenderer lines = SpriteObject("SpeedLines", go.transform);
            lines.Add<SpeedLines>().imgs = Sprites("SpeedLines", 3);
            foreach (string corner in new[] { "TopLeft", "TopRight", "BotLeft", "BotRight" })
            {
                GameObject banner = Make(corner, go.transform, 0f, 0f, false);
                SpriteObject("bg", banner.transform);
                SpriteObject("border", banner.transform);
                Make<MeshRenderer>("head", banner.transform).material = Material("Head");
                SpriteObject("intro", banner.transform);
            }
            TimerLabel(go.transform);

            view.statPrefab = PlayerUIPrefab();
            view.Set("charHeads", Textures("CharHead", CharacterCount + 1));
            view.Set("outiconPrefab", OutIconPrefab());
            view.introBG = Sprites("IntroBG", 16);
            view.minusOnePrefab = Prefab(Make<MinusOne>("MinusOne").gameObject);
            view.plusOnePrefab = Prefab(Make<PlusOne>("PlusOne").gameObject);
            view.ejectFXPrefab = Prefab(Anim("EjectFX", null, 0f, 0f, "eject").gameObject);

            manager.Set("playerPrefab", PlayerPrefab());
            manager.Set("charsPrefab", FighterParts.Bodies());
            manager.Set("armsPrefab", FighterParts.Arms());
            manager.Set("playerSounds", FighterParts.Sounds());
            manager.Set("chains", Sprites("Chain", 2));
            manager.Set("itemsPrefab", Items());
            manager.m_ItemSpawnPrefab = Prefab(Make<ItemSpawnFX>("ItemSpawn").gameObject);
            manager.itemsAvailable = new List<ItemType>((ItemType[])Enum.GetValues(typeof(ItemType)));
            manager.couplePrefab = CouplePrefab();
            manager.bomb = Prefab(BombWata("FallingBomb").gameObject);
            manager.Set("crowdYeahEvent", "event:/crowd/yeah");
            manager.Set("crowdBooEvent", "event:/crowd/boo");
            return manager;
        }

        /// <summary>The countdown of a timed match, with its "TIME" caption.</summary>
        static void TimerLabel(Transform parent)
        {
            TextMesh time = Label("Timer", parent, 0f, 4.6f);
            time.Add<Timer>();
            Label("TimeText", time.transform, 0f, 0.4f);
        }

        /// <summary>
        /// A player's HUD panel: name, life faces in the score container, one stat graphic per
        /// fighter name, the super and reserve bars, and the fallen count of a timed match.
        /// </summary>
        static PlayerUI PlayerUIPrefab()
        {
            PlayerUI ui = Make<PlayerUI>("PlayerUI");
            Label("PlayerText", ui.transform, 0f, 0.5f);
            SpriteObject("ScoreContainer", ui.transform);
            GameObject graphics = Make("Graphics", ui.transform);
            foreach (string name in GameConst.charactersName)
            {
                Make<StatContainer>(name, graphics.transform).scoreFace = Sprite(name + "Face");
            }
            SkeletonAnimation superbar = Anim("Superbar", ui.transform, 0f, -0.6f, "superbar_0percent");
            SuperBar bar = superbar.Add<SuperBar>();
            bar.button = SpriteObject("Button", superbar.transform, 1f, 0f);
            bar.psButton = Sprite("PSButton");
            SkeletonAnimation reserve = Anim("ReserveBar", ui.transform, 0f, -0.9f);
            ReserveBar reserveBar = reserve.Add<ReserveBar>();
            Anim("Frame", reserve.transform);
            int guns = Enum.GetValues(typeof(GunMode)).Length;
            GameObject[] icons = new GameObject[guns];
            for (int g = 0; g < guns; g++)
            {
                icons[g] = Prefab(SpriteObject(((GunMode)g) + "Icon", null).gameObject);
            }
            reserveBar.Set("gunsIcon", icons);
            TextMesh fallen = Label("FallenText", ui.transform, 0f, -1.3f, "", false);
            fallen.Add<AchievementText>();
            // An idle panel (no fighter yet) shows the random fighter's stat graphic.
            ui.charName = GameConst.charactersName[GameConst.charactersName.Length - 1];
            ui.containers = Sprites("ScoreContainer", 4);
            ui.fallenText = fallen;
            Prefab(ui.gameObject);
            return ui;
        }

        /// <summary>The arrow at the screen's edge pointing at a fighter out of view.</summary>
        static OutIconView OutIconPrefab()
        {
            OutIconView icon = Make<OutIconView>("OutIcon");
            SpriteObject("Arrow", icon.transform);
            SpriteObject("Circle", icon.transform);
            SpriteObject("Head", icon.transform);
            SpriteObject("BubbleIcon", icon.transform, 0f, 0f, false);
            icon.heads = Sprites("OutHead", CharacterCount + 1);
            icon.circles = Sprites("OutCircle", 4);
            Prefab(icon.gameObject);
            return icon;
        }

        /// <summary>
        /// The fighter: body, physics, control (human and bot), arm and items, super, titles and
        /// ghost, with the children the scripts look up. The body, arm and sounds of the picked
        /// character are added by GameManager.InitChara.
        /// </summary>
        static LocalPlayerCharacter PlayerPrefab()
        {
            GameObject go = Make("PlayerCharacter");
            Rigidbody2D body = go.AddComponent<Rigidbody2D>();
            body.collisionDetectionMode = CollisionDetectionMode2D.Continuous;
            body.freezeRotation = true;
            go.AddComponent<BoxCollider2D>().size = new Vector2(0.8f, 1.2f);
            LocalPlayerCharacter player = go.AddComponent<LocalPlayerCharacter>();
            go.AddComponent<UserControl>();
            go.AddComponent<DummyAIControl>().enabled = false;
            go.AddComponent<PlayerAnim>();
            PlayerActions actions = go.AddComponent<PlayerActions>();
            go.AddComponent<PlayerFX>();
            PlayerItems items = go.AddComponent<PlayerItems>();
            go.AddComponent<SuperManager>().Set("m_SuperPrefabs", StageSupers.Supers());
            go.AddComponent<PlayerAchievement>();
            GhostPlayer ghost = go.AddComponent<GhostPlayer>();
            ghost.enabled = false;
            go.AddComponent<PlayerCollisions>();
            // Last, so in each fixed step it applies what the fighter and its control asked for
            // in that step (the velocity cap reads the body's speed before it is reset).
            go.AddComponent<PlayerPhysics>();

            // InitChara moves it under the body; PlayerItems plays it and has it follow the head bone.
            Anim("SpikeHelmet", go.transform, 0f, 0.8f, null, false, false).Add<BoneFollower>();
            Anim("Mirror", go.transform, 0f, 0f, "idle", true, false).Add<Mirror>();
            Anim("Clouds", go.transform, 0f, -0.6f, "respawn", true, false);
            Anim("GoldGlow", go.transform, 0f, 0f, null, false, false);
            Anim("Waggle", go.transform);
            GameObject bodyPart = FighterParts.BodyPart(go.transform);
            BoxCollider2D head = Make<Head>("Head", bodyPart.transform, 0f, 0.6f).Add<BoxCollider2D>();
            head.isTrigger = true;
            head.size = new Vector2(0.6f, 0.1f);
            SpriteObject("Shadow", go.transform, 0f, -0.6f);
            FighterParts.MouseCursor(go.transform);
            FighterParts.NumberBadge(go.transform);

            Wata wata = FighterParts.Water();
            actions.wataPrefab = wata;
            actions.megaWataPrefab = Shot<Wata>("MegaWata", 0.6f);
            actions.megaWataPrefab.isMega = true;
            actions.bombWataPrefab = BombWata("BombWater");
            actions.bubblePrefab = Shot<BubbleWata>("BubbleWata", 0.5f).Events("bubble");
            actions.homingPrefab = Shot<HomingWata>("HomingWata", 0.3f);
            actions.canonPrefab = CanonWata();
            ghost.wataPrefab = wata;
            items.sentiGunPrefab = SentiGunPrefab(wata);
            player.landingFX = Prefab(Anim("LandingFX", null).gameObject);
            player.Set("blockPrefab", IceBlock());
            Prefab(go);
            return player;
        }

        /// <summary>A water shot of type T: a sprite, a body and a trigger.</summary>
        public static T Shot<T>(string name, float size) where T : Wata
        {
            GameObject go = Make(name);
            go.AddComponent<SpriteRenderer>().sprite = Sprite(name, size, size);
            go.AddComponent<MeshRenderer>();
            go.AddComponent<SkeletonAnimation>();
            go.AddComponent<Rigidbody2D>();
            go.AddComponent<CircleCollider2D>().isTrigger = true;
            T wata = go.AddComponent<T>();
            Prefab(go);
            return wata;
        }

        public static BombWater BombWata(string name)
        {
            BombWater bomb = Shot<BombWater>(name, 0.5f);
            bomb.wataPrefab = FighterParts.Water();
            bomb.Set("m_SkeletonAnimation", bomb.GetComponent<SkeletonAnimation>());
            return bomb;
        }

        static CanonWater CanonWata()
        {
            CanonWater canon = Shot<CanonWater>("CanonWata", 0.4f);
            LeftWata between = Make<LeftWata>("BetweenWata", canon.transform);
            between.Add<LineRenderer>();
            canon.betweenWata = between;
            canon.cannonWata = Sprite("CannonWata");
            canon.wataMiddle = Sprite("WataMiddle");
            canon.wataBack = Sprite("WataBack");
            canon.wataFront = Sprite("WataFront");
            canon.fxPrefab = WataFX();
            return canon;
        }

        public static WataEffect WataFX()
        {
            WataEffect fx = Make<WataEffect>("WataEffect");
            fx.Add<SpriteRenderer>().sprite = Sprite("WataEffect", 0.2f, 0.2f);
            fx.Add<Rigidbody2D>();
            Prefab(fx.gameObject);
            return fx;
        }

        static IceyBlock IceBlock()
        {
            IceyBlock block = Make<IceyBlock>("IceyBlock");
            block.Add<SpriteRenderer>().sprite = Sprite("IceyBlock", 1.2f, 1.4f);
            block.Add<Rigidbody2D>();
            block.Add<BoxCollider2D>().size = new Vector2(1.2f, 1.4f);
            Prefab(block.gameObject);
            return block;
        }

        /// <summary>The floating turret the sentinel item gives: it turns its "Canon" and shoots.</summary>
        public static SentiGun SentiGunPrefab(Wata wata)
        {
            SkeletonAnimation go = Anim("SentiGun", null, 0f, 0f, "idle", true);
            SentiGun senti = go.Add<SentiGun>();
            Anim("Canon", go.transform, 0f, 0f, "idle", true);
            senti.wataPrefab = wata;
            senti.sparklePrefab = Prefab(Anim("Sparkle", null).gameObject);
            Prefab(go.gameObject);
            return senti;
        }

        /// <summary>One falling pick-up per ItemType, in the enum's order.</summary>
        public static Item[] Items()
        {
            ItemType[] types = (ItemType[])Enum.GetValues(typeof(ItemType));
            Item[] items = new Item[types.Length];
            for (int i = 0; i < types.Length; i++)
            {
                GameObject go = Make(types[i].ToString());
                go.AddComponent<MeshRenderer>();
                go.AddComponent<SpriteRenderer>().sprite = Sprite(types[i].ToString(), 0.6f, 0.6f);
                go.AddComponent<Rigidbody2D>().gravityScale = 0f;
                BoxCollider2D box = go.AddComponent<BoxCollider2D>();
                box.size = new Vector2(0.6f, 0.6f);
                box.isTrigger = true;
                items[i] = go.AddComponent<Item>();
                items[i].itemType = types[i];
                Prefab(go);
            }
            return items;
        }

        /// <summary>
        /// The pair holder of a linked team match and the links of its chain (Couple gives the
        /// links and the second fighter their joints).
        /// </summary>
        static GameObject CouplePrefab()
        {
            Couple couple = Make<Couple>("Couple");
            GameObject chain = Make("Chain");
            chain.AddComponent<SpriteRenderer>().sprite = Sprite("Chain", 0.2f, 0.2f);
            chain.AddComponent<Rigidbody2D>();
            chain.AddComponent<Chain>();
            couple.chainPrefab = Prefab(chain);
            return Prefab(couple.gameObject);
        }

        /// <summary>
        /// The pause overlay: who paused, the four players' vote panels in player order, and the
        /// three captions.
        /// </summary>
        internal static void PauseScreen()
        {
            GameObject go = Make("PauseScreen");
            Image paused = Make<Image>("PlayerPausedImg", go.transform, 0f, 2f);
            paused.Add<PlayerPausedImage>().backPlayer = Sprites("PausedBack", 4);
            Make<Text>("PlayerNumber", paused.transform);
            GameObject panel = Make("PauseMenuPanel", go.transform);
            for (int i = 0; i < 4; i++)
            {
                Image image = Make<Image>("P" + (i + 1), panel.transform, -3f + 2f * i, 0f);
                PauseChar pauseChar = image.Add<PauseChar>();
                pauseChar.playerNmb = (PlayerNumber)(i + 1);
                pauseChar.selectedSprite = Sprite("PauseSelected");
                pauseChar.unselectedSprite = Sprite("PauseUnselected");
                Make<Text>("Quit", image.transform, 0f, -0.5f);
            }
            Make<Text>("HasPaused", go.transform, 0f, 3f);
            Make<Text>("AllMust", go.transform, 0f, -2f);
            Make<Text>("ToExit", go.transform, 0f, -2.5f);
            go.AddComponent<PauseScreen>();
        }

        /// <summary>The backdrops that flash when a fighter falls.</summary>
        internal static void DeathEffect()
        {
            GameObject go = Make("DeathEffect");
            Anim("Back", go.transform, 0f, 0f, "idle", true);
            go.AddComponent<DeathEffect>();
        }
    }
}
