/*
 * Cycles a Spine skeleton between its idle animation and an "active" one. An idle timer runs for a
 * random wait, then the active clip plays for its own duration, and the skeleton switches back to
 * idle with a fresh wait.
 */
using UnityEngine;

using Spine.Unity;

namespace Splash{
public class PipeAnim : MonoBehaviour {

    private Chronometer idleTimer = new Chronometer(-1.0f, 0.0f);
    private Chronometer animTimer = new Chronometer(-1.0f, 0.0f);
	private bool animating = false;

	private SkeletonAnimation m_Anim;

    private void Start () {
		m_Anim = GetComponent<SkeletonAnimation>();

        // The first wait is drawn from 3 to 10 seconds; every later wait uses 3 to 6.
        idleTimer.period = Random.Range(3.0f, 10.0f);
        animTimer.period = m_Anim.GetAnimDuration("active");
    }

    private void Update () {
        if (animating) {

            animTimer.Update(Time.deltaTime);

            if (animTimer.Over()) {
				//animation end, back to idle
				m_Anim.AnimationName = "idle";
				animating = false;

                idleTimer.period = Random.Range (3.0f, 6.0f);
                idleTimer.Reset();
            }

        } else {
            idleTimer.Update(Time.deltaTime);

            if (idleTimer.Over()) {

				m_Anim.AnimationName = "active";
                animating = true;

                animTimer.Reset();
            }
        }
    }


}
}
