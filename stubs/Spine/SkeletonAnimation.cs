// Stands in for spine-unity's components (namespace Spine.Unity): a skeleton playing one animation on track 0, drawing nothing.
using System;
using UnityEngine;

namespace Spine.Unity
{
    [Serializable]
    public class SkeletonDataAsset
    {
        readonly SkeletonData data = new SkeletonData();

        public SkeletonData GetSkeletonData(bool quiet)
        {
            return data;
        }
    }

    public class SkeletonRenderer : MonoBehaviour
    {
        [SerializeField] SkeletonDataAsset dataAsset;
        [NonSerialized] Skeleton ownSkeleton;

        // A placeholder asset when none is set; a copy made by Instantiate shares the asset.
        public SkeletonDataAsset skeletonDataAsset
        {
            get { return dataAsset ?? (dataAsset = new SkeletonDataAsset()); }
            set { dataAsset = value; }
        }

        // Each component builds its own skeleton, so copies never share one.
        public Skeleton skeleton
        {
            get { return ownSkeleton ?? (ownSkeleton = new Skeleton()); }
        }
    }

    public class SkeletonAnimation : SkeletonRenderer
    {
        public bool loop;
        public float timeScale = 1f;
        [SerializeField] string animationName;
        [NonSerialized] Animation current;
        [NonSerialized] bool playingLoop;

        // Game time the current animation has played (scaled by timeScale); a non-looping one stops at its end.
        [field: NonSerialized] public float TrackTime { get; private set; }

        // Setting the name starts that animation on track 0 with the current loop, unless it is already playing
        // with that loop; null or empty clears the track.
        public string AnimationName
        {
            get { return Current == null ? null : Current.Name; }
            set
            {
                if (Current != null && Current.Name == value && playingLoop == loop)
                {
                    return;
                }
                animationName = value;
                current = string.IsNullOrEmpty(value) ? null : skeletonDataAsset.GetSkeletonData(false).FindAnimation(value);
                playingLoop = loop;
                TrackTime = 0f;
            }
        }

        // The name set before the first Update (in a scene or a prefab) starts on its own.
        Animation Current
        {
            get
            {
                if (current == null && !string.IsNullOrEmpty(animationName))
                {
                    current = skeletonDataAsset.GetSkeletonData(false).FindAnimation(animationName);
                    playingLoop = loop;
                }
                return current;
            }
        }

        void Update()
        {
            Update(Time.deltaTime);
        }

        public void Update(float deltaTime)
        {
            if (Current == null)
            {
                return;
            }
            TrackTime += deltaTime * timeScale;
            if (!playingLoop && TrackTime > current.duration)
            {
                TrackTime = current.duration;
            }
        }
    }

    public class BoneFollower : MonoBehaviour
    {
        public SkeletonRenderer skeletonRenderer;
        public string boneName;
        public bool followBoneRotation = true;

        // The placeholder skeleton has no bones to follow: the follower keeps the place it is given.
        public void Initialize()
        {
        }
    }
}
