/*
 * Gathers the movement requests made during a physics step and resolves them once in FixedUpdate.
 * Callers queue a wanted velocity with SetVelocity, forces with AddForce or WantedSpeed, and a
 * hard velocity with CapVelocity, each with a priority. FixedUpdate applies the winning request to
 * the Rigidbody2D and then clears all of them, so a request must be repeated every step it should
 * hold. The other methods convert between speed changes and forces or toggle the body and
 * collider, and each does nothing without a Rigidbody2D.
 */
using UnityEngine;

namespace Splash
{
    public class PlayerPhysics : MonoBehaviour
    {
        public BoxCollider2D mainBox = null;
        private Rigidbody2D m_Body = null;
        public int velPriority = 0;
        public int forcePriority = 0;
        public int capPriority = 0;
        public Vector2 wantedVelocity = Vector2.zero;
        public Vector2 totalForce = Vector2.zero;
        public Vector2 capVel = Vector2.zero;

        void Awake()
        {
            m_Body = GetComponent<Rigidbody2D>();
            mainBox = GetComponent<BoxCollider2D>();
        }

        void FixedUpdate()
        {
            if (m_Body != null)
            {
                // A velocity request that outranks the forces is met with the force that reaches
                // it in one step: mass 1, velocity (0,-2), wanted (3,0) and a 0.02 step give
                // (150,100).
                if (velPriority > forcePriority)
                {
                    Vector2 currentVel = m_Body.velocity;
                    Vector2 neededForce = m_Body.mass * (wantedVelocity - currentVel) / Time.deltaTime;
                    m_Body.AddForce(neededForce);
                }
                else if (velPriority == forcePriority)
                {
                    m_Body.velocity = wantedVelocity;
                    m_Body.AddForce(totalForce);
                }
                else
                {
                    m_Body.AddForce(totalForce);
                }

                // A zero cap means no cap. A cap at least as high as both priorities overwrites
                // the velocity outright instead of limiting it.
                if (capVel != Vector2.zero)
                {
                    if (capPriority >= velPriority && capPriority >= forcePriority)
                    {
                        m_Body.velocity = capVel;
                    }
                }
            }

            // Reset velocity
            velPriority = 0;
            forcePriority = 0;
            totalForce = Vector2.zero;
            wantedVelocity = Vector2.zero;
            capVel = Vector2.zero;
            capPriority = 0;
        }

        public float GetVelocityMagnitude()
        {
            if (m_Body != null)
            {
                return (m_Body.velocity.magnitude);
            }
            return 0.0f;
        }

        /// <summary>
        /// An equal priority adds to the total, and a higher one replaces the forces already
        /// queued at lower priority.
        /// </summary>
        public void AddForce(Vector2 newForce, int priority)
        {
            if (m_Body != null && forcePriority <= priority)
            {
                if (priority > forcePriority)
                {
                    totalForce = Vector2.zero;
                }
                forcePriority = priority;
                totalForce += newForce;
            }
        }

        public void SetBoxActive(bool active)
        {
            if (mainBox != null)
            {
                mainBox.enabled = active;
            }
        }

        public void SetBoxTrigger(bool trigger)
        {
            if (mainBox != null)
            {
                mainBox.isTrigger = trigger;
            }
        }

        public void SetKinematic(bool isKinematic)
        {
            if (m_Body != null)
            {
                m_Body.isKinematic = isKinematic;
            }
        }

        /// <summary>
        /// Requests at equal priority add up, and a higher priority replaces earlier ones, e.g. (1,0) and (0,2) at the same priority
        /// give (1,2).
        /// </summary>
        public void SetVelocity(Vector2 newVelocity, int priority)
        {
            if (m_Body != null && velPriority <= priority)
            {
                if (priority > velPriority)
                {
                    wantedVelocity = Vector2.zero;
                }
                wantedVelocity += newVelocity;
                velPriority = priority;
            }
        }

        public void ChangeVelocity(Vector2 newVelocity)
        {
            if (m_Body != null)
            {
                m_Body.velocity = newVelocity;
            }
        }

        /// <summary>
        /// The cap is checked against velPriority only at call time; a later SetVelocity can raise
        /// velPriority above it, and FixedUpdate then skips the cap. A later allowed call replaces
        /// the earlier cap.
        /// </summary>
        public void CapVelocity(Vector2 newVelocity, int priority)
        {
            if (m_Body != null && velPriority <= priority)
            {
                capPriority = priority;
                capVel = newVelocity;
            }
        }

        public Vector2 GetVelocity()
        {
            if(m_Body != null)
            {
                return (m_Body.velocity);
            }
            return Vector2.zero;
        }

        /// <summary>
        /// Turns a speed change into the force that gives it in one step and limits that force's
        /// length to newCap when newCap is positive. It then multiplies the force component-wise by
        /// direction and queues it through AddForce. Mass 1, deltaSpeed (0,5) and a 0.02 step give
        /// (0,250), which becomes (0,100) with newCap 100.
        /// </summary>
        public void WantedSpeed(Vector2 direction, Vector2 deltaSpeed, float newCap, int priority)
        {
            if (m_Body != null && forcePriority <= priority)
            {
                Vector2 newForce = m_Body.mass * deltaSpeed / Time.deltaTime;
                if(newCap > 0 && Mathf.Abs(newForce.magnitude) > newCap)
                {
                    newForce = newForce.normalized * newCap;
                }
                AddForce(new Vector2(newForce.x * direction.x, newForce.y * direction.y), priority);
            }
        }

        public float WantedSpeedToForce(float deltaSpeed)
        {
            if (m_Body != null)
            {
                float newForce = m_Body.mass * deltaSpeed / Time.deltaTime;
                return (newForce);
            }
            return 0;
        }

        /// <summary>
        /// Returns the force that moves the current vertical speed to wantedSpeed in one step; the
        /// force is only returned, not queued.
        /// </summary>
        public float WantedSpeedYFromCurrent(float wantedSpeed)
        {
            if (m_Body != null)
            {
                float newForce = m_Body.mass * (wantedSpeed - GetVelocity().y) / Time.deltaTime;
                return (newForce);
            }
            return 0;
        }

        /// <summary>
        /// Inverse of WantedSpeedToForce: returns the speed change a force gives over one step.
        /// </summary>
        public float ForceToSpeed(float force)
        {
            if (m_Body != null)
            {
                float newSpeed = force / m_Body.mass * Time.deltaTime;
                return (newSpeed);
            }
            return 0;
        }

        /// <summary>
        /// Zeroes gravity and mass and takes the body out of the simulation until EnableBody runs.
        /// </summary>
        public void DisableBody()
        {
            if (m_Body != null)
            {
                m_Body.gravityScale = 0;
                m_Body.mass = 0;
                m_Body.isKinematic = true;
                m_Body.simulated = false;
            }
        }

        /// <summary>
        /// Restores fixed values of gravity 1 and mass 1, not the values the body had before
        /// DisableBody. It also locks rotation and switches to continuous collision detection.
        /// </summary>
        public void EnableBody()
        {
            if (m_Body != null)
            {
                m_Body.simulated = true;
                m_Body.gravityScale = 1;
                m_Body.mass = 1;
                m_Body.isKinematic = false;
                m_Body.freezeRotation = true;
                m_Body.collisionDetectionMode = CollisionDetectionMode2D.Continuous;
            }
        }
        public bool DoesBodyExist()
        {
            return (m_Body != null);
        }
    }
}
