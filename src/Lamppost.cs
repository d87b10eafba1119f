/*
 * Lets a player push a lamppost by running into it. When a PlayerCharacter enters the trigger,
 * that player's Rigidbody2D velocity is applied as a force at the lamppost's CircleCollider2D
 * offset point, so the hit adds torque as well as push when that point is away from the centre of
 * mass.
 */
using UnityEngine;

namespace Splash
{
    public class Lamppost : MonoBehaviour
    {
        Rigidbody2D m_Body;
        // Use this for initialization
        void Start()
        {
            m_Body = GetComponent<Rigidbody2D>();
        }

        void OnTriggerEnter2D(Collider2D collider)
        {
            // Both components must sit on the object that entered the trigger itself, so a
            // collider on a child object of a player is ignored.
            if (collider.gameObject.GetComponent<PlayerCharacter>() != null &&
               collider.gameObject.GetComponent<Rigidbody2D>() != null)
                
            {
                Debug.Log("COLLISION LAMP " + collider.gameObject.GetComponent<Rigidbody2D>().velocity.x);
                m_Body.AddForceAtPosition(collider.gameObject.GetComponent<Rigidbody2D>().velocity, transform.position + new Vector3(GetComponent<CircleCollider2D>().offset.x, GetComponent<CircleCollider2D>().offset.y));
            }
        }
    }
}
