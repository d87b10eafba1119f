/* Clouds script */

using UnityEngine;

namespace Splash
{
public class CloudEject : MonoBehaviour 
{
	Spine.Unity.SkeletonAnimation m_Anim;
	
	void Start () 
	{
		m_Anim = this.GetComponent<Spine.Unity.SkeletonAnimation>();
		// Destroyed when the "poof_blue" animation's length, read from the skeleton data, has
		// passed.
		GameObject.Destroy(this.gameObject, m_Anim.skeletonDataAsset.GetSkeletonData(true).FindAnimation("poof_blue").duration);
	}
	
	void Update () 
	{
		
	}
}
}
