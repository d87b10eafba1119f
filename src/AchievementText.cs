/*
 * Animates a label by achievement type. Anything but NONE wobbles by up to 3 degrees with a 2
 * second period, STALEMATE holds a fixed color at normal scale, and LEADING switches color and
 * pulses the size each time bumpTimer runs out. setAchievement is the only input, and all the
 * motion runs in Update.
 */
using UnityEngine;

namespace Splash
{
	public class AchievementText : MonoBehaviour {
		float bumpAmplitude = 0.5f;
		public float bumpPeriod = 0.75f;

		bool bumping = false;
		
		AchievementType achievementType;

		Chronometer bumpTimer = new Chronometer(-1, 2f);
		float rotateT = 0f;
		float bumpT = 0f;
		Vector3 originPos;
		
		Color goodColor = new Color(247f/255f,87f/255f,6f/255f);
		Color mehColor = new Color(67f/255f, 139f/255f, 217f/255f);
		
		TextMesh textMesh;
		
		// Use this for initialization
		void Start () {
			textMesh = GetComponent<TextMesh>();
		}
		
		// Update is called once per frame
		void Update () {
			if(achievementType != AchievementType.NONE) {
				rotateT += Time.deltaTime;
				// Sine of rotateT over a 2 second period gives a swing between -3 and +3 degrees.
				transform.eulerAngles = new Vector3(0, 0, 3 * Mathf.Sin(2 * Mathf.PI * rotateT / 2f));
			}
			
			if(achievementType == AchievementType.STALEMATE) {
				textMesh.color = mehColor;
				transform.localScale = Vector3.one;
			}
			else if(achievementType == AchievementType.LEADING) {
				textMesh.color = goodColor;
				bumpTimer.Update(Time.deltaTime);
				
				if(!bumping && bumpTimer.Over()) {
					bumping = true;
					bumpT = 0f;
				}
				if(bumping) {
					if(bumpT < bumpPeriod) {
						bumpT += Time.deltaTime;
						// The absolute sine peaks twice per period: with 0.75 seconds and
						// amplitude 0.5, the scale reaches 1.5 at 0.1875 and 0.5625 seconds.
						transform.localScale = new Vector3(1f + Mathf.Abs(bumpAmplitude * Mathf.Sin(2 * Mathf.PI * bumpT / bumpPeriod)),
					                                       1f + Mathf.Abs(bumpAmplitude * Mathf.Sin(2 * Mathf.PI * bumpT / bumpPeriod)), 0f);
					}
					else {
						bumping = false;
						// Restarts the wait, so the next pulse begins only when the timer is over
						// again.
						bumpTimer.Reset();
					}	
				}
			}
		}

		public void setAchievement(AchievementType achievement) {
			this.achievementType = achievement;
		}
	}
}
