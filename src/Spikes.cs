/*
 * A swinging spike hazard moved by the public speed velocity each physics step and rocked about
 * its z axis, knocking back any player it touches through HitBomb.
 */
using UnityEngine;

namespace Splash
{
    public class Spikes : MonoBehaviour
    {
        Rigidbody2D m_Body;
        [SerializeField]
        int direction = 1;

        const float amplitude = 20, period = .1f;
        // Start is called before the first frame update
        void Start()
        {
            m_Body = GetComponent<Rigidbody2D>();
        }

        void FixedUpdate()
        {
            m_Body.velocity = speed;
        }

        void Update()
        {
            // eulerAngles reports 0 to 360, so z is mapped into -180..180 before comparing with
            // ±20.
            float z = 0;
            z = transform.eulerAngles.z;
            if (z > 180)
            {
                z -= 360;
            }
            if (z < -180)
            {
                z += 360;
            }
            // The step is 20 * 2 / 0.1 = 400 degrees per second times deltaTime, about 6.7 degrees
            // a frame at 60 frames per second; the turn-around tests use the angle read before
            // this step.
            float v = amplitude * direction * 2 / period * Time.deltaTime;

            transform.eulerAngles = transform.eulerAngles.plusZ(v);
            if (z > 20 && direction == 1)
            {
                direction = -1;
            }
            if (z < -20 && direction == -1)
            {
                direction = 1;
            }
        }

        public Vector2 speed = Vector2.zero;

        void OnTriggerEnter2D(Collider2D collision)
        {
            if (collision.gameObject.GetComponent<PlayerCharacter>() != null)
            {
                PlayerCharacter pChar = collision.gameObject.GetComponent<PlayerCharacter>();
                // The knockback direction points from the spikes to the player's centre.
                pChar.HitBomb(pChar.centerPosition - transform.position, 2, PlayerNumber.NONE, true);
            }
        }

    }

}
