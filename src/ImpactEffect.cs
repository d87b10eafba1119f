/*
 * Plays the Spine animation "impact" plus resistancePhase, capped at 3, destroys its object after
 * a one-second ttl, and starts its AudioSource only for water bombs.
 */
using Spine.Unity;
using UnityEngine;

public class ImpactEffect : MonoBehaviour
{
	private void Start()
	{
		Destroy(base.gameObject, this.ttl);
		this.m_Anim = base.GetComponent<SkeletonAnimation>();
		if (this.resistancePhase > 3)
		{
			this.resistancePhase = 3;
		}
		this.m_Anim.AnimationName = "impact" + this.resistancePhase;
		if (this.waterBomb)
		{
			base.GetComponent<AudioSource>().Play();
		}
	}

	private void FixedUpdate()
	{
	}

	private SkeletonAnimation m_Anim;

	public bool waterBomb;

	private float ttl = 1f;

	public int resistancePhase = 1;
}
