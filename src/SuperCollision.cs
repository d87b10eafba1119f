/*
 * On start, registers itself as the collision of the Super assigned to it.
 */
using UnityEngine;

namespace Splash {
    public class SuperCollision : MonoBehaviour {
        public Super super;
        public int previousPlayer;

        // Use this for initialization
        void Start() {
            super.collision = this;
        }
    }
}
