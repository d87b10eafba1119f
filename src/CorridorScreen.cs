/*
 * Marks one screen of a scrolling corridor. Its bounds, fixed at Start around its position, tell
 * whether a point lies on it, and its extends tell the corridor manager how far the camera may
 * move past its center.
 */
using UnityEngine;

namespace Splash {
    [System.Serializable]
    public struct ScreenExtends {
        public int minX, maxX, minY, maxY;
        public ScreenExtends(int minX, int maxX, int minY, int maxY) {
            this.minX = minX;
            this.maxX = maxX;
            this.minY = minY;
            this.maxY = maxY;
        }
    }

    public class CorridorScreen : MonoBehaviour {

        public ScreenExtends extends;

        private Bounds screenBounds;

        void Start() {
            // Sized at twice Camera.main.Size() and not updated if the screen moves later.
            screenBounds = new Bounds(transform.position, (Vector3)(Camera.main.Size() * 2));
        }

        void Update() {

        }

        public bool Contains(Vector3 pos) {
            return screenBounds.Contains(pos);
        }
    }
}
