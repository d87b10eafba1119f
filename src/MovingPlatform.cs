/*
 * Base for platforms moved by velocity. Each physics step copies speed into the Rigidbody2D
 * fetched in Start, so subclasses set speed before calling base.FixedUpdate.
 */
using UnityEngine;

namespace Splash
{
    public abstract class MovingPlatform : MonoBehaviour
    {
        public Vector2 speed = Vector2.zero;
        protected Rigidbody2D m_Body;

        protected virtual void Start()
        {
            m_Body = GetComponent<Rigidbody2D>();
        }

        protected virtual void FixedUpdate()
        {
            m_Body.velocity = speed;
        }
    }
}
