// Each fighter's super, indexed by CharaName: the prefab SuperManager instantiates on SUPER.
using UnityEngine;
using static Splash.Start.SceneKit;

namespace Splash.Start
{
    public static class StageSupers
    {
        public static Super[] Supers()
        {
            return new Super[CharacterCount];
        }
    }
}
