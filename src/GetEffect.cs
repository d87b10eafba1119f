/*
 * Plays the "get" Spine animation once and destroys its own GameObject ttl seconds (one second)
 * after Start.
 */
using UnityEngine;
using Spine.Unity;
using Spine;


public class GetEffect : MonoBehaviour {

    private SkeletonAnimation m_Anim;

    private float ttl = 1f;

    void Start() {
        Destroy(gameObject, ttl);

        m_Anim = GetComponent<SkeletonAnimation>();
        m_Anim.AnimationName = "get";
    }
    
    // Update is called once per frame
    void FixedUpdate () {
        
    }
}
