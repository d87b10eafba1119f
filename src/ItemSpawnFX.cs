/*
 * On every physics step, keeps its x and pins y to the camera's originCameraSize, plus the moving
 * camera's y offset when there is one.
 */
using UnityEngine;

namespace Splash {
    public class ItemSpawnFX : MonoBehaviour {
        // Use this for initialization
        void Start() {

        }

        void FixedUpdate() {
            transform.position = new Vector3(transform.position.x, Camera.main.GetComponent<ZoomingCamera>().originCameraSize, 0);
            if(Camera.main.GetComponent<MovingCamera>() != null) {
                transform.position += new Vector3(0,Camera.main.GetComponent<MovingCamera>().movingPos.y, 0);
            }
        }
    }
}
