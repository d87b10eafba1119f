using Spine.Unity;

namespace Splash
{
	public static class SkeletonAnimationExtensions
	{
		/// <summary>
		/// Length in seconds of the named animation of the skeleton's data, 0 if it has none.
		/// </summary>
		public static float GetAnimDuration(this SkeletonAnimation anim, string animName)
		{
			Spine.Animation animation = anim.skeletonDataAsset.GetSkeletonData(true).FindAnimation(animName);
			return animation == null ? 0f : animation.duration;
		}

		/// <summary>
		/// Clears the current animation, so setting a name again starts it from the beginning even
		/// if it was already playing; with replay the current animation starts over at once.
		/// </summary>
		public static void ResetAnimation(this SkeletonAnimation anim, bool replay = true)
		{
			string animName = anim.AnimationName;
			anim.AnimationName = null;
			if (replay)
			{
				anim.AnimationName = animName;
			}
		}
	}
}
