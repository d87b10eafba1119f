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
            return new Super[]
            {
                Super<SuperCat>(CharaName.CAT),
                Super<SuperOwl>(CharaName.OWL),
                Super<SuperRobo>(CharaName.ROBO),
                Super<SuperLucha>(CharaName.LUCHA),
                Super<SuperShin>(CharaName.SHIN),
                Super<SuperShinobi>(CharaName.SHINOBI),
                Super<SuperLuchadette>(CharaName.LUCHADETTE),
                Super<SuperHunter>(CharaName.HUNTER),
                Super<SuperKoala>(CharaName.KOALA),
                Super<SuperMoose>(CharaName.MOOSE),
                Super<SuperDjinn>(CharaName.DJINN),
                // No super script of its own is declared for the last fighter.
                Super<SuperRobo>(CharaName.MECHANICA)
            };
        }

        static T Super<T>(CharaName chara) where T : Super
        {
            SkeletonAnimation anim = Anim("Super" + chara, null, 0f, 0f, "super", true);
            anim.Add<Rigidbody2D>().isKinematic = true;
            T super = StageHazards.Events(anim.Add<T>());
            BoxCollider2D zone = Make<BoxCollider2D>("Collision", anim.transform);
            zone.gameObject.layer = LayerMask.NameToLayer("Super");
            zone.isTrigger = true;
            zone.size = new Vector2(2f, 2f);
            SuperCollision collision = zone.Add<SuperCollision>();
            collision.super = super;
            super.collision = collision;
            Prefab(anim.gameObject);
            return super;
        }
    }
}
