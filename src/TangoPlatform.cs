/*
 * Measures the platform's movement each physics step for other code to read.
 */
using UnityEngine;

namespace Splash
{
    public class TangoPlatform : MonoBehaviour
    {

        public Vector3 deltaPos = Vector3.zero;
        Vector3 previousPos = Vector3.zero;
        public Vector2 velocity = Vector2.zero;

        void Start()
        {
            previousPos = transform.position;
        }
        void FixedUpdate()
        {
            // Previous minus current points against the motion: rising 0.1 in a 0.02 step gives
            // velocity (0, -5).
            deltaPos = previousPos - transform.position;
            velocity = deltaPos / Time.deltaTime;
            previousPos = transform.position;
        }
    }
}
