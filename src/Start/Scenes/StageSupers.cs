// Each fighter's super, indexed by CharaName: the prefab SuperManager instantiates on SUPER, a
// skeleton with its super script and a child zone on the Super layer that hits the others.
using Spine.Unity;
using UnityEngine;
using static Splash.Start.SceneKit;

namespace Splash.Start
{
    public static class StageSupers
    {
        public static Super[] Supers()
        {
            SuperCat cat = Super<SuperCat>(CharaName.CAT);
            cat.Set("m_RedButtonPrefab", Part("RedButton"));
            SuperOwl owl = Super<SuperOwl>(CharaName.OWL);
            // The feather burst is a second owl super that only plays its explosion.
            SuperOwl plumes = Super<SuperOwl>(CharaName.OWL, "OwlPlumes");
            plumes.state = SuperOwl.State.FX;
            owl.Set("plumesFX", plumes.gameObject);
            Wata mega = StageScene.Shot<Wata>("RoboMegaWata", 0.6f);
            mega.isMega = true;
            SentiGun senti = StageScene.SentiGunPrefab(FighterParts.Water());
            SuperLucha lucha = Super<SuperLucha>(CharaName.LUCHA);
            lucha.Set("m_ArrowPrefab", Part("LuchaArrow"));
            SuperShinobi shinobi = Super<SuperShinobi>(CharaName.SHINOBI);
            shinobi.Set("superZonePrefab", Part("ShinobiZone"));
            shinobi.Set("sakuraPetalPrefab", Part("SakuraPetal"));
            shinobi.shurikenPrefab = Zone("Shuriken", shinobi, false);
            SuperLuchadette luchadette = Super<SuperLuchadette>(CharaName.LUCHADETTE);
            luchadette.Set("slapPrefab", Part("Slap"));
            luchadette.Set("superZonePrefab", Zone("LuchadetteZone", luchadette, true));
            SuperMoose moose = Super<SuperMoose>(CharaName.MOOSE, polygon: true);
            moose.Set("m_ArrowPrefab", Part("MooseArrow"));
            moose.Set("m_BombWaterPrefab", StageScene.BombWata("MooseBomb"));
            SuperDjinn djinn = Super<SuperDjinn>(CharaName.DJINN);
            djinn.Set("chestPrefabs", StageScene.Items());
            return new Super[]
            {
                cat,
                owl,
                Robo(CharaName.ROBO, mega, senti),
                lucha,
                Super<SuperShin>(CharaName.SHIN),
                shinobi,
                luchadette,
                Super<SuperHunter>(CharaName.HUNTER),
                Super<SuperKoala>(CharaName.KOALA),
                moose,
                djinn,
                // No super script of its own is declared for the last fighter.
                Robo(CharaName.MECHANICA, mega, senti)
            };
        }

        static SuperRobo Robo(CharaName chara, Wata mega, SentiGun senti)
        {
            SuperRobo robo = Super<SuperRobo>(chara);
            robo.Set("megaWata", mega);
            robo.Set("roboSentiGun", senti);
            robo.Set("canon", Anim("Canon", robo.transform, 0f, 1f, "idle", true).gameObject);
            return robo;
        }

        /// <summary>A skeleton a super instantiates (arrow, button, slap, zone, petals).</summary>
        static GameObject Part(string name)
        {
            return Prefab(Anim(name, null, 0f, 0f, "idle", true).gameObject);
        }

        /// <summary>A moving hit zone of a super: a trigger on the Super layer with its SuperCollision.</summary>
        static GameObject Zone(string name, Super super, bool circle)
        {
            SkeletonAnimation anim = Anim(name, null, 0f, 0f, "idle", true);
            anim.gameObject.layer = LayerMask.NameToLayer("Super");
            anim.Add<Rigidbody2D>().isKinematic = true;
            Collider2D zone = circle ? (Collider2D)anim.Add<CircleCollider2D>() : anim.Add<BoxCollider2D>();
            zone.isTrigger = true;
            anim.Add<SuperCollision>().super = super;
            return Prefab(anim.gameObject);
        }

        /// <summary>A super's prefab with its hit zone, a "Collision" child: a 2x2 box, or a polygon where the super switches one on.</summary>
        static T Super<T>(CharaName chara, string name = null, bool polygon = false) where T : Super
        {
            SkeletonAnimation anim = Anim(name ?? "Super" + chara, null, 0f, 0f, "super", true);
            anim.Add<Rigidbody2D>().isKinematic = true;
            T super = StageHazards.Events(anim.Add<T>());
            Collider2D zone = polygon ? Make<PolygonCollider2D>("Collision", anim.transform) : Make<BoxCollider2D>("Collision", anim.transform);
            zone.gameObject.layer = LayerMask.NameToLayer("Super");
            zone.isTrigger = true;
            if (zone is BoxCollider2D box)
            {
                box.size = new Vector2(2f, 2f);
            }
            SuperCollision collision = zone.Add<SuperCollision>();
            collision.super = super;
            super.collision = collision;
            Prefab(anim.gameObject);
            return super;
        }
    }
}
