// Stands in for the Spine runtime's skeleton model (namespace Spine): placeholder data, every animation one set length unless a builder sets another.
using System.Collections.Generic;

namespace Spine
{
    public class Animation
    {
        public const float PlaceholderDuration = 1f;

        public Animation(string name)
        {
            Name = name;
        }

        public string Name { get; }
        public float duration = PlaceholderDuration;
    }

    public class SkeletonData
    {
        readonly Dictionary<string, Animation> animations = new Dictionary<string, Animation>();

        // The placeholder data holds every animation a script names.
        public Animation FindAnimation(string animationName)
        {
            if (animationName == null)
            {
                return null;
            }
            if (!animations.TryGetValue(animationName, out Animation animation))
            {
                animations[animationName] = animation = new Animation(animationName);
            }
            return animation;
        }
    }

    public class Skin
    {
        public Skin(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    public class Skeleton
    {
        public Skin Skin { get; private set; }

        public void SetSkin(string skinName)
        {
            Skin = skinName == null ? null : new Skin(skinName);
        }
    }

    // Only named by an alias in the scripts.
    public class Event
    {
    }
}
