/*
 * Wraps a moving platform horizontally: after the base step, one moving right past x 19.2 shifts
 * 38.4 left, the span between both edges, at a random height from -4 to 4; leftward motion mirrors
 * this.
 */
using UnityEngine;

namespace Splash
{
    public class TicTacPlatform : MovingPlatform
    {
        protected override void FixedUpdate()
        {
            base.FixedUpdate();
            if (speed.x > 0f)
            {
                if (transform.position.x > 19.2f)
                {
                    transform.position = transform.position.withX(transform.position.x - 38.4f).withY(Random.Range(-4f, 4f));
                }
            }
            
            if (speed.x < 0f)
            {
                if (transform.position.x < -19.2f)
                {
                    transform.position = transform.position.withX(transform.position.x + 38.4f).withY(Random.Range(-4f, 4f));
                }
            }
        }
    }
}
