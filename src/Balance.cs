/*
 * Drives one pan of a see-saw. Each pan reads the other pan's foot counts, which other scripts
 * keep up to date. Whichever pan has the larger count sinks and the other rises, at 0.5 units per
 * second, and the height stays within 2 to 7.
 */
using UnityEngine;

namespace Splash
{
    public class Balance : MonoBehaviour
    {
        public Balance otherBalance;
        public int foot;
        public int hard_foot;
        private float maxUp = 7;
        private float maxDown = 2;
        private float speed = 0.5f;
        // Start is called before the first frame update
        void Start()
        {
            
        }

        // Update is called once per frame
        void FixedUpdate()
        {
            // Compares the smaller of foot and hard_foot on each side. The other pan having more
            // makes this one rise, and equal values leave both still.
            if (Mathf.Min(otherBalance.foot, otherBalance.hard_foot) > Mathf.Min(foot, hard_foot))
            {
                transform.position += new Vector3(0, speed, 0) * Time.deltaTime;
                if (transform.position.y > maxUp)
                {
                    transform.position = new Vector3(transform.position.x, maxUp, transform.position.z);
                }
            } else if (Mathf.Min(otherBalance.foot, otherBalance.hard_foot) < Mathf.Min(foot, hard_foot))
            {
                transform.position -= new Vector3(0, speed, 0) * Time.deltaTime;
                if (transform.position.y < maxDown)
                {
                    transform.position = new Vector3(transform.position.x, maxDown, transform.position.z);
                }
            }
        }
    }
}
