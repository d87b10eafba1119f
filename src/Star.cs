/*
 * Spawns a short-lived star that drifts in a random direction and is destroyed 0.3 seconds after
 * Start. Its animation and motion are divided by Time.timeScale, so it keeps real-time speed
 * during slow motion. Its speed decays as exp(-liveTime): at 0.3 seconds it moves at about 0.74 of
 * its start speed.
 */
using UnityEngine;
using Spine.Unity;
using Spine;
using Event = Spine.Event;

namespace Splash
{
    public class Star : MonoBehaviour {

        float liveTime = 0f;
        float livePeriod = 0.3f;
        float speed = 3f;

        public Vector3 direction;
        SkeletonAnimation m_Anim;

        // Use this for initialization
        void Awake () {
            direction = new Vector3(Random.Range(-1.0f, 1.0f), Random.Range(-1.0f, 1.0f), 0).normalized;
            
            m_Anim = GetComponent<SkeletonAnimation>();
        }
        void Start() {
            Destroy(gameObject, livePeriod);
        }
        
        // Update is called once per frame
        void Update () {
            // Skipping frames while the game is paused avoids dividing by a zero timeScale.
            if (Time.timeScale == 0f) return;

            m_Anim.timeScale = 1f / Time.timeScale;
            liveTime += Time.deltaTime / Time.timeScale;
            transform.position += Mathf.Exp(-liveTime) * speed * direction * Time.deltaTime / Time.timeScale ;
        }
    }

}
