// The fighter prefabs the menus and the stages share: one Spine body, arm and sound manager per
// character (indexed by CharaName, RANDCHAR included), and the menu avatar.
using System;
using Spine.Unity;
using UnityEngine;
using static Splash.Start.SceneKit;

namespace Splash.Start
{
    public static class FighterParts
    {
        /// <summary>Prefab arrays are indexed by CharaName up to RANDCHAR.</summary>
        static int Count
        {
            get { return CharacterCount + 1; }
        }

        static string CharaLabel(int i)
        {
            return ((CharaName)i).ToString();
        }

        /// <summary>The body a fighter script renames "Anim": skeleton and trail (GameManager.InitChara moves the fighter's spike helmet under it).</summary>
        public static SkeletonAnimation[] Bodies()
        {
            SkeletonAnimation[] bodies = new SkeletonAnimation[Count];
            for (int i = 0; i < Count; i++)
            {
                SkeletonAnimation body = Anim(CharaLabel(i), null, 0f, 0f, "idle", true);
                body.Add<TrailRenderer>();
                Prefab(body.gameObject);
                bodies[i] = body;
            }
            return bodies;
        }

        /// <summary>A gun: its skeleton follows the arm's grip bone; child 0 is its contact zone.</summary>
        public static GameObject Gun(string name)
        {
            SkeletonAnimation gun = Anim(name, null, 0f, 0f, "idle", true);
            gun.Add<BoneFollower>();
            PolygonCollider2D contact = Make<PolygonCollider2D>("Contact", gun.transform, 0.5f, 0f, false);
            contact.isTrigger = true;
            return gun.gameObject;
        }

        /// <summary>ArmPivot (Arm) / arm skeleton / gun, with one gun prefab per GunMode.</summary>
        public static Arm[] Arms()
        {
            int gunCount = Enum.GetValues(typeof(GunMode)).Length;
            GameObject[] guns = new GameObject[gunCount];
            for (int g = 0; g < gunCount; g++)
            {
                guns[g] = Prefab(Gun(((GunMode)g).ToString()));
            }
            GameObject laserWata = Prefab(Anim("LaserWata", null).gameObject);

            Arm[] arms = new Arm[Count];
            for (int i = 0; i < Count; i++)
            {
                Arm arm = Make<Arm>(CharaLabel(i) + "Arm");
                arm.Add<BoneFollower>();
                // The ghost a fallen fighter becomes looks the arm skeleton up by this name.
                SkeletonAnimation armAnim = Anim("RightArm", arm.transform, 0f, 0f, "idle", true);
                GameObject gun = Gun("Gun");
                gun.transform.SetParent(armAnim.transform, false);
                arm.guns = guns;
                arm.Set("laserWataPrefab", laserWata);
                Prefab(arm.gameObject);
                arms[i] = arm;
            }
            return arms;
        }

        public static PlayerSoundManager[] Sounds()
        {
            PlayerSoundManager[] sounds = new PlayerSoundManager[Count];
            for (int i = 0; i < Count; i++)
            {
                PlayerSoundManager s = Make<PlayerSoundManager>(CharaLabel(i) + "Sounds");
                // The scene's list holds one gun sound more than the declared default.
                s.Set("wataGunEvents", new string[7]);
                s.Events(CharaLabel(i));
                Prefab(s.gameObject);
                sounds[i] = s;
            }
            return sounds;
        }

        /// <summary>The water shot the fighters' arms spawn.</summary>
        public static Wata Water()
        {
            GameObject go = Make("Wata");
            go.AddComponent<SpriteRenderer>().sprite = Sprite("Wata", 0.3f, 0.3f);
            Rigidbody2D body = go.AddComponent<Rigidbody2D>();
            body.gravityScale = 1f;
            go.AddComponent<CircleCollider2D>().isTrigger = true;
            Wata wata = go.AddComponent<Wata>();
            Prefab(go);
            return wata;
        }

        /// <summary>The keyboard player's cursor on a fighter, hidden, with a sprite for each team.</summary>
        internal static void MouseCursor(Transform fighter)
        {
            Make<MouseCursor>("MouseCursor", fighter, 0f, 0f, false).Set("mouseSprites", Sprites("MouseCursor", 4)).Add<SpriteRenderer>().sprite = Sprite("MouseCursor");
        }

        /// <summary>The number badge above a fighter: a team-coloured sprite and its P label.</summary>
        public static PlayerNumberView NumberBadge(Transform parent)
        {
            PlayerNumberView badge = Make<PlayerNumberView>("PlayerNumber", parent, 0f, 1.4f);
            badge.Add<SpriteRenderer>();
            badge.players = new System.Collections.Generic.List<Sprite>(Sprites("PlayerNumber", 4));
            TextMesh label = Label("Number", badge.transform);
            label.Add<InternationalText>().Set("textCode", TextCode.p);
            badge.Set("textMesh", label);
            return badge;
        }

        /// <summary>
        /// The avatar a character-select cursor spawns. MenuPlayerCharacter comes before
        /// MenuUserControl, whose Start looks up the body and arm the former builds in its Start.
        /// </summary>
        public static MenuPlayerCharacter MenuPlayer()
        {
            GameObject go = Make("MenuPlayerCharacter");
            go.AddComponent<Rigidbody2D>().collisionDetectionMode = CollisionDetectionMode2D.Continuous;
            go.AddComponent<BoxCollider2D>().size = new Vector2(0.8f, 1.2f);
            go.AddComponent<PlayerPhysics>();
            MenuPlayerCharacter player = go.AddComponent<MenuPlayerCharacter>();
            go.AddComponent<MenuUserControl>();
            go.AddComponent<PlayerAnim>();
            go.AddComponent<MenuPlayerAnim>();
            PlayerActions actions = go.AddComponent<PlayerActions>();
            go.AddComponent<PlayerFX>();

            NumberBadge(go.transform);
            BodyPart(go.transform);
            MouseCursor(go.transform);

            player.Set("m_CharAnimPrefab", Bodies());
            player.Set("m_CharArmPrefab", Arms());
            player.Set("playerSoundsPrefab", Sounds());
            Wata water = Water();
            player.Set("wataPrefab", water);
            actions.wataPrefab = water;
            Prefab(go);
            return player;
        }

        /// <summary>The fighter's "BodyPart": its two sides and its foot, as trigger boxes.</summary>
        internal static GameObject BodyPart(Transform fighter)
        {
            GameObject bodyPart = Make("BodyPart", fighter);
            Make<BodySide>("Right", bodyPart.transform, 0.4f, 0f).Add<BoxCollider2D>().isTrigger = true;
            Make<BodySide>("Left", bodyPart.transform, -0.4f, 0f).Add<BoxCollider2D>().isTrigger = true;
            BoxCollider2D foot = Make<Foot>("Foot", bodyPart.transform, 0f, -0.6f).Add<BoxCollider2D>();
            foot.isTrigger = true;
            foot.size = new Vector2(0.6f, 0.1f);
            return bodyPart;
        }
    }
}
