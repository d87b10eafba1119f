/*
 * Makes the object throb. It waits betweenPeriod seconds, then for pulsePeriod sets its scale to 1
 * + addedScale·sin(π·c), with c taken from the pulse timer's Current(), and snaps back to scale 1
 * before waiting again. Start copies the public periods into both timers, and the first pulse
 * comes only after one wait.
 */
using UnityEngine;

namespace Splash {
public class Pulse : MonoBehaviour 
{
	private enum PulseState
	{
		PULSING,
		BETWEEN
	}
	public float betweenPeriod = 0.1f;
	Chronometer betweenTimer = new Chronometer(-1f, 0f);
	public float pulsePeriod = 0.3f;
	Chronometer pulseTimer = new Chronometer(-1f, 0f);

	public float addedScale = 0.5f;

	PulseState pulseState = PulseState.BETWEEN;

	void Start () 
	{
		betweenTimer.period = betweenPeriod;
		pulseTimer.period = pulsePeriod;
	}
	
	void FixedUpdate () 
	{
		if(pulseState == PulseState.BETWEEN)
		{
			betweenTimer.Update(Time.deltaTime);
			if(betweenTimer.Over())
			{
				pulseState = PulseState.PULSING;
				pulseTimer.Reset();
			}
		}
		else if(pulseState == PulseState.PULSING)
		{
			pulseTimer.Update(Time.deltaTime);
			if(pulseTimer.Over())
			{
				pulseState = PulseState.BETWEEN;
				transform.localScale = Vector3.one;
				betweenTimer.Reset();
			}
			else
			{
				float mulScale = Mathf.Sin(2f*Mathf.PI*pulseTimer.Current()/2f);
				transform.localScale = new Vector3(1f + addedScale*mulScale, 1f + addedScale*mulScale, 1f);
			}
		}
	}
}
}
