/*
 * Keeps a clock podium upright. When a dashing player's foot enters its trigger, it tells the
 * TicTacManager which side was stomped.
 */
using UnityEngine;

namespace Splash
{
    public class ClockPlatform : MonoBehaviour
    {
        [SerializeField]
        TicTacManager ticTacManager;

        void Start()
        {
        }

        void Update()
        {
            // Forces zero rotation every frame, so that whatever the podium hangs from never tilts
            // it.
            transform.eulerAngles = Vector3.zero;
        }

        public void PressButton()
        {
            Debug.Log("STOMPING PLATFORM" + (int)Mathf.Sign(transform.position.x));
            // The side is the sign of x: -1 on the left, and +1 on the right or exactly at 0.
            ticTacManager.StompPodium((int)Mathf.Sign(transform.position.x));
        }

        void OnTriggerEnter2D(Collider2D collider)
        {
            if (collider.gameObject.GetComponent<Foot>() != null)
            {
                PlayerCharacter p = collider.gameObject.GetComponent<Foot>().m_Player;

                // Only a dash counts as a stomp, so walking onto the podium does nothing.
                if (p.dashing)
                {
                    PressButton();
                }
            }
        }
    }
}
