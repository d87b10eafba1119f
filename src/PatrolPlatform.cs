/*
 * Moves a platform along a sine path around its start position. Each physics step it computes the
 * target point initPos + sign * amplitude * sin(2π(t + startingTime) / period) and passes the
 * offset from the current position to the base class as velocity.
 */
using UnityEngine;

namespace Splash
{
    public class PatrolPlatform : MovingPlatform
    {
        public Vector2 deltaPos;
        public float amplitude = 2, period = 2;
        public Vector2 sign;
        Vector2 initPos;
        float totalTime;
        public float startingTime;

        protected override void Start()
        {
            base.Start();
            deltaPos = Vector2.zero;
            initPos = new Vector2(transform.position.x, transform.position.y);
        }

        protected override void FixedUpdate()
        {
            totalTime += Time.deltaTime;
            // sign selects the axes and direction. For example, sign (1, 0) with amplitude 2 and
            // period 2 swings x between initPos.x - 2 and initPos.x + 2 once every 2 seconds.
            // startingTime shifts the phase.
            Vector3 amplitudeVector = new Vector3(initPos.x + (sign.x * amplitude * Mathf.Sin(2 * Mathf.PI * (totalTime + startingTime) / period)), (initPos.y + (sign.y * amplitude * Mathf.Sin(2 * Mathf.PI * (totalTime + startingTime) / period))), (transform.position.z));
            deltaPos = new Vector2((amplitudeVector.x - transform.position.x), (amplitudeVector.y - transform.position.y));

            // The offset is applied in units per second, so the body moves toward the target
            // rather than snapping to it.
            speed = new Vector2(deltaPos.x, deltaPos.y);
            base.FixedUpdate();
        }
    }
}
