/*
 * Sends a spinning boost from where it spawned toward the player's UI panel. Once its timer is
 * over it calls superManager.SuperBoost and destroys itself.
 */
using UnityEngine;

namespace Splash
{
    public class SuperBoost : MonoBehaviour {
        private Vector3 originPos;
        public Vector3 targetPos;
        
        public SuperManager superManager;
        
        public PlayerUI playerStat;
        
        float rotationSpeed = 1f;

        float deltaPos;

        private Chronometer m_boostTimer = new Chronometer(1f, 1f);

        void Start() {
            // A random horizontal offset of up to 1 either way, so several boosts do not land on
            // the same spot.
            deltaPos = Random.Range(-1f, 1f);
            originPos = transform.position;
            
            targetPos = playerStat.transform.position - new Vector3(deltaPos, 1f, 0f);
        }
        
        // Update is called once per frame
        void FixedUpdate () {
            m_boostTimer.Update(Time.deltaTime);
            if (m_boostTimer.Over()) {
                superManager.SuperBoost();
                Destroy(gameObject);
            } else {
                // The position follows the cube of the timer's current value, starting slowly and
                // speeding up. The spin rate starts at one turn per second and grows by 3 turns
                // per second each second.
                transform.position = originPos + Mathf.Pow(m_boostTimer.Current(), 3f) * (targetPos - originPos);
                transform.eulerAngles += new Vector3(0, 0, 360 * rotationSpeed) * Time.deltaTime;
                rotationSpeed += 3f * Time.deltaTime;
            }
            // The target is recomputed every step so the boost follows a moving panel. From the
            // first step on it uses a 0.1 vertical offset rather than the 1 set in Start.
            targetPos = playerStat.transform.position - new Vector3(deltaPos, 0.1f, 0f);

        }
    }

}
