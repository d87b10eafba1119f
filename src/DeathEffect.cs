/*
 * Plays "ondeath" on every child's Spine animation when Death is called. After 0.5 s it sets them
 * back to "idle".
 */
using UnityEngine;

public class DeathEffect : MonoBehaviour
{
    const float deathPeriod = 0.5f;
    /// <summary>
    /// A positive value counts down the death animation. A value between -0.5 and 0 triggers the
    /// switch back to idle, and -1 means idle with nothing pending.
    /// </summary>
    float deathTime = -1f;

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void FixedUpdate()
    {
        if (deathTime > 0)
        {
            deathTime -= Time.deltaTime;
        }
        else if (deathTime > -deathPeriod)
        {
            foreach(Transform bg in transform)
            {
                bg.GetComponent<Spine.Unity.SkeletonAnimation>().AnimationName = "idle";
            }
            // Setting the value to -1, which is below -deathPeriod, makes the idle switch happen
            // only once.
            deathTime = -1f;
        }
    }

    public void Death()
    {
        foreach(Transform bg in transform)
        {
            bg.GetComponent<Spine.Unity.SkeletonAnimation>().AnimationName = "ondeath";
            deathTime = deathPeriod;
        }
    }
}
