// The arcade parts: the ArcadeGameManager prefab each stage hands the kept ArcadeManager (made from
// the stage's own match manager, with the targets, the space army, the boss, its life bar and the
// big boss), and the MechanicaCorridor scene.
using System;
using Spine.Unity;
using UnityEngine;
using static Splash.Start.SceneKit;

namespace Splash.Start
{
    /// <summary>
    /// Wakes an object once the match manager has made its players: in the project the manager's
    /// scripts start first, here the arcade manager is spawned after the scene's objects.
    /// </summary>
    public class AfterManager : MonoBehaviour
    {
        public GameObject held;

        void Update()
        {
            GameObject manager = GameObject.Find("GameManager");
            if (manager != null && manager.GetComponent<GameManager>().players != null)
            {
                held.SetActive(true);
                Destroy(gameObject);
            }
        }
    }

    public static class ArcadeScene
    {
        /// <summary>The corridor: nine screens side by side, the last platform at the far end.</summary>
        const int Screens = 9;
        const float ScreenWidth = 19.2f;

        static ArcadeTarget[] targets;
        static BossLifebar lifebar;
        static BigBoss bigBoss;

        public static void Register()
        {
            StandIn.RegisterScene("MechanicaCorridor", Corridor);
        }

        /// <summary>
        /// Called by a stage builder once its match manager is made: in an arcade run the kept
        /// ArcadeManager spawns a copy of this stage's manager that is an ArcadeGameManager.
        /// </summary>
        public static void Stage(LocalGameManager manager)
        {
            GameObject data = GameObject.Find("GameData");
            ArcadeManager arcade = ArcadeManager.instance;
            if (arcade == null || data == null || data.GetComponent<MenuDataManager>().gameData.gameMode != GameMode.Arcade)
            {
                return;
            }
            arcade.Events("arcade");
            if (arcade.arcadeIndex == ArcadeIndex.SERENG_TARGET || arcade.arcadeIndex == ArcadeIndex.STORM_TARGET)
            {
                // The targets come in on a ring through the view's corners (11 from the centre):
                // the limit's top and bottom lie past it, as in the target stages' scenes.
                Transform limit = GameObject.Find("GameLimit").transform;
                limit.Find("Up").localPosition = new Vector3(0f, 13f, 0f);
                limit.Find("Down").localPosition = new Vector3(0f, -13f, 0f);
            }
            GameObject player = Field<PlayerCharacter>(manager, "playerPrefab").gameObject;
            ArcadeGameManager arcadeManager = Swap<ArcadeGameManager>(manager.gameObject, typeof(LocalGameManager));
            arcadeManager.targets = Targets();
            arcadeManager.Set("spaceArmyPrefab", Swap<SpaceArmyCharacter>(player, typeof(LocalPlayerCharacter)));
            arcadeManager.Set("bossPrefab", Swap<BossPlayerCharacter>(player, typeof(LocalPlayerCharacter)));
            arcadeManager.Set("bossLifebarPrefab", Lifebar());
            arcadeManager.Set("bigBossPrefab", BigBoss());
            arcade.Set("gameManagerPrefab", arcadeManager);
        }

        /// <summary>A prefab variant of source in which the component of type replaced becomes a T.</summary>
        static T Swap<T>(GameObject source, Type replaced) where T : Component
        {
            T copy = Variant<T>(source, replaced, typeof(T));
            Prefab(copy.gameObject);
            return copy;
        }

        /// <summary>One gun skeleton per GunMode; child 0 is the muzzle flash the sentinels switch on.</summary>
        static SkeletonAnimation[] Guns()
        {
            int count = Enum.GetValues(typeof(GunMode)).Length;
            SkeletonAnimation[] guns = new SkeletonAnimation[count];
            for (int i = 0; i < count; i++)
            {
                guns[i] = Anim(((GunMode)i) + "Canon", null, 0f, 0f, "idle", true);
                guns[i].Add<BoneFollower>();
                Make("Flash", guns[i].transform, 0.5f, 0f, false);
                Prefab(guns[i].gameObject);
            }
            return guns;
        }

        /// <summary>The floating targets, one per difficulty (ArcadeDifficulty order); the hard one rolls a gun.</summary>
        static ArcadeTarget[] Targets()
        {
            if (targets != null && targets[0] != null)
            {
                return targets;
            }
            SkeletonAnimation[] guns = Guns();
            int count = guns.Length;
            GameObject[] bullets = new GameObject[count];
            float[] periods = new float[count];
            GameObject water = FighterParts.Water().gameObject;
            for (int i = 0; i < count; i++)
            {
                bullets[i] = water;
                periods[i] = 0.5f;
            }
            targets = new ArcadeTarget[3];
            for (int d = 0; d < targets.Length; d++)
            {
                SkeletonAnimation body = Anim("ArcadeTarget" + (ArcadeDifficulty)d, null, 0f, 0f, "idle", true);
                body.Add<Rigidbody2D>().gravityScale = 0f;
                CircleCollider2D circle = body.Add<CircleCollider2D>();
                circle.radius = 0.5f;
                circle.isTrigger = true;
                Anim("Canon", body.transform, 0f, 0f, "idle", true);
                ArcadeTarget target = body.Add<ArcadeTarget>();
                target.Set("m_BaseAnim", body);
                target.Set("meshRenderer", body.GetComponent<MeshRenderer>());
                target.Set("guns", guns);
                target.Set("bullets", bullets);
                target.Set("shootingPeriod", periods);
                target.Set("hardMode", d == (int)ArcadeDifficulty.HARD);
                target.Events("arcade/target");
                targets[d] = target;
                Prefab(body.gameObject);
            }
            return targets;
        }

        /// <summary>The boss's bar: a masked sprite whose mask slides as life is lost.</summary>
        static BossLifebar Lifebar()
        {
            if (lifebar != null)
            {
                return lifebar;
            }
            lifebar = Make<BossLifebar>("BossLifebar");
            SpriteRenderer bar = SpriteObject("Lifebar", lifebar.transform, 0f, 0f, true, Sprite("Lifebar", 8f, 0.4f));
            bar.material = Material("Lifebar");
            bar.material.SetTexture("_MaskTex", new Texture { name = "LifebarMask" });
            lifebar.Set("lifebar", bar);
            // Full, as the scene sets it: the fight checks the bar from its first frame.
            lifebar.totalLife = BossLifebar.smallBossLife;
            lifebar.currentLife = BossLifebar.smallBossLife;
            Prefab(lifebar.gameObject);
            return lifebar;
        }

        static Fireball FireballPrefab()
        {
            SkeletonAnimation ball = Anim("Fireball", null, 0f, 0f, "idle", true);
            ball.Add<Rigidbody2D>().gravityScale = 0f;
            ball.Add<CircleCollider2D>().isTrigger = true;
            Fireball fireball = ball.Add<Fireball>().Events("arcade/fireball");
            Prefab(ball.gameObject);
            return fireball;
        }

        /// <summary>A sprite with a trigger that hurts the players for the boss's supers.</summary>
        static GameObject Zone(string name, SuperBoss super, bool circle)
        {
            SkeletonAnimation zone = Anim(name, null, 0f, 0f, "idle", true);
            zone.Add<SpriteRenderer>().sprite = Sprite(name);
            zone.Add<Rigidbody2D>().gravityScale = 0f;
            Collider2D c = circle ? (Collider2D)zone.Add<CircleCollider2D>() : zone.Add<PolygonCollider2D>();
            c.isTrigger = true;
            zone.Add<SuperBossCollision>().super = super;
            return Prefab(zone.gameObject);
        }

        /// <summary>
        /// The phase 2 boss: its skeleton and body, two hands, two eyes, the GWA/HA letters and
        /// the three supers it throws (BossSuper order).
        /// </summary>
        static BigBoss BigBoss()
        {
            if (bigBoss != null)
            {
                return bigBoss;
            }
            SkeletonAnimation body = Anim("BigBoss", null, 0f, 2f, "idle", true);
            body.Add<Rigidbody2D>().gravityScale = 0f;
            body.Add<PolygonCollider2D>();
            bigBoss = body.Add<BigBoss>().Events("arcade/bigboss");
            Fireball fireball = FireballPrefab();
            GameObject laser = Prefab(SpriteObject("BossLaserCharge", null).gameObject);
            SkeletonAnimation laserWata = Anim("BossLaserWata", null, 0f, 0f, "idle", true, false);
            laserWata.Add<BoxCollider2D>().isTrigger = true;
            Prefab(laserWata.gameObject);

            BigBossHand[] hands = new BigBossHand[2];
            for (int i = 0; i < hands.Length; i++)
            {
                SkeletonAnimation hand = Anim(((BigBossHandType)i) + "Hand", body.transform, i == 0 ? -4f : 4f, -1f, "idle", true);
                hand.Add<CircleCollider2D>();
                if (i == 1)
                {
                    hand.transform.localScale = new Vector3(-1f, 1f, 1f);
                }
                hands[i] = hand.Add<BigBossHand>().Events("arcade/bigboss");
                hands[i].Set("bigBoss", bigBoss);
                hands[i].Set("laserPrefab", laser);
                hands[i].Set("laserWataPrefab", laserWata);
                hands[i].Set("fireballPrefab", fireball);
            }
            BigBossEye[] eyes = new BigBossEye[2];
            for (int i = 0; i < eyes.Length; i++)
            {
                eyes[i] = Make<BigBossEye>("Eye" + (i + 1), body.transform, i == 0 ? -0.8f : 0.8f, 1f).Set("bigBoss", bigBoss);
            }
            SkeletonAnimation letter = Anim("BigBossLetter", null, 0f, 0f, "letter");
            letter.Add<BigBossLetter>().Set("fireballPrefab", fireball);
            Prefab(letter.gameObject);

            bigBoss.Set("hands", hands);
            bigBoss.Set("eyes", eyes);
            bigBoss.Set("letterPrefab", letter.GetComponent<BigBossLetter>());
            bigBoss.Set("supers", new SuperBoss[] { LuchaSuper(), LuchadetteSuper(), ShinobiSuper() });
            Prefab(body.gameObject);
            return bigBoss;
        }

        static SuperBoss LuchaSuper()
        {
            SkeletonAnimation go = Anim("SuperLuchaBoss", null, 0f, 0f, "idle", true);
            SuperLuchaBoss super = go.Add<SuperLuchaBoss>().Events("arcade/boss");
            PolygonCollider2D hit = Make<PolygonCollider2D>("Collision", go.transform);
            hit.isTrigger = true;
            hit.enabled = false;
            hit.Add<SuperBossCollision>().super = super;
            super.Set("m_ArrowPrefab", Prefab(SpriteObject("LuchaArrow", null).gameObject));
            Prefab(go.gameObject);
            return super;
        }

        static SuperBoss LuchadetteSuper()
        {
            SkeletonAnimation go = Anim("SuperLuchadetteBoss", null, 0f, 0f, "idle", true);
            SuperLuchadetteBoss super = go.Add<SuperLuchadetteBoss>().Events("arcade/boss");
            super.Set("slapPrefab", Prefab(Anim("Slap", null, 0f, 0f, "luchadette_slap").gameObject));
            super.Set("superZonePrefab", Zone("LuchadetteZone", null, true));
            Prefab(go.gameObject);
            return super;
        }

        static SuperBoss ShinobiSuper()
        {
            SkeletonAnimation go = Anim("SuperShinobiBoss", null, 0f, 0f, "idle", true);
            SuperShinobiBoss super = go.Add<SuperShinobiBoss>().Events("arcade/boss");
            super.Set("superZonePrefab", Prefab(SpriteObject("ShinobiZone", null).gameObject));
            super.shurikenPrefab = Zone("Shuriken", null, true);
            super.Set("sakuraPetalPrefab", Prefab(Anim("SakuraPetal", null, 0f, 0f, "idle", true).gameObject));
            Prefab(go.gameObject);
            return super;
        }

        /// <summary>
        /// The Mechanica corridor: a stage's common parts with a moving camera that carries the
        /// game limit, the corridor level (floor, pipes, the last platform), the screens under
        /// MechanicaCorridorManager, the parallax backdrops and the sentinel spawn points.
        /// </summary>
        static void Corridor()
        {
            InputManager().gameObject.AddComponent<PadBindings>();
            Camera camera = StageScene.StageCamera(true);
            LocalGameManager manager = StageScene.GameManager();
            // The limit rides with the camera and is wide enough for the sentinels, which come in
            // a full view width from the player.
            StageScene.GameLimit();
            Transform limit = GameObject.Find("GameLimit").transform;
            limit.SetParent(camera.transform, false);
            foreach (Transform side in limit)
            {
                BoxCollider2D box = side.GetComponent<BoxCollider2D>();
                if (side.localPosition.x != 0f)
                {
                    side.localPosition = side.localPosition.withX(Mathf.Sign(side.localPosition.x) * 22f);
                }
                else
                {
                    box.size = box.size.withX(50f);
                }
            }
            StageScene.Spawn();
            StageScene.PauseScreen();
            StageScene.DeathEffect();
            Make<PathfindingManager>("PathfindingManager");

            GameObject level = Make("CorridorLevel");
            float end = (Screens - 1) * ScreenWidth;
            StageScene.Ground("Floor", level.transform, end / 2f - 2f, -3.25f, end + 15.2f);
            for (int i = 1; i < Screens - 1; i += 2)
            {
                SkeletonAnimation pipe = Anim("Pipe" + i, level.transform, i * ScreenWidth + 4f, -2.8f, "idle");
                SkeletonAnimation jet = Anim("WaterJet", pipe.transform, 0f, 2f, null, false, false);
                BoxCollider2D hit = Make<BoxCollider2D>("Jet", jet.transform, 0f, 0f, false);
                hit.size = new Vector2(0.6f, 4f);
                hit.isTrigger = true;
                Pipe p = pipe.Add<Pipe>().Events("arcade/pipe");
                p.updatePipeDir = true;
                p.Set("m_WaterJetAnim", jet);
            }
            BoxCollider2D last = StageScene.Ground("LastPlatform", level.transform, end + 7.6f, -3.25f, 4f, 0.5f, "MovingPlatform");
            last.Add<Rigidbody2D>().isKinematic = true;
            PatrolPlatform platform = last.Add<PatrolPlatform>();
            platform.amplitude = 0f;

            // Held back until the match manager has its players, as the project's script order does.
            MechanicaCorridorManager corridor = Make<MechanicaCorridorManager>("MechanicaCorridorManager", null, 0f, 0f, false);
            Make<AfterManager>("AfterManager").held = corridor.gameObject;
            for (int i = 0; i < Screens; i++)
            {
                CorridorScreen screen = Make<CorridorScreen>("Screen" + (i + 1), corridor.transform, i * ScreenWidth, 0f);
                screen.extends = new ScreenExtends(i == 0 ? 0 : -1, i == Screens - 1 ? 0 : 1, 0, 0);
            }
            GameObject[] backdrops = new GameObject[2];
            for (int i = 0; i < backdrops.Length; i++)
            {
                SpriteRenderer back = SpriteObject("Parrallax" + (i + 1), null, 0f, 0f, true, Sprite("Parrallax" + (i + 1), 40f + 20f * i, 10.8f));
                back.Add<Parrallax>().amplitude = 1f + i;
                backdrops[i] = back.gameObject;
            }
            GameObject[] spawnPoints = new GameObject[3];
            for (int i = 0; i < spawnPoints.Length; i++)
            {
                spawnPoints[i] = Make("SentiGunSpawn" + (i + 1), null, (2 * i + 1.5f) * ScreenWidth, 0f);
            }
            corridor.movingObjects = backdrops;
            corridor.Set("corridorLevel", level);
            corridor.Set("sentiGunSpawnPoints", spawnPoints);
            corridor.Set("lastPlatform", platform);
            manager.Set("levelGimmick", corridor);
            Stage(manager);
        }
    }
}
