// Stand-in for the Spine runtime's SkeletonData: the animations (name, length) and skins of a skeleton.
using System.Collections.Generic;

namespace Spine
{
    public class SkeletonData
    {
        /// <summary>Length of an animation the data does not list.</summary>
        public const float DefaultDuration = 1f;

        readonly Dictionary<string, Animation> animations = new Dictionary<string, Animation>();
        readonly Dictionary<string, Skin> skins = new Dictionary<string, Skin>();

        public SkeletonData(IEnumerable<Animation> listed)
        {
            if (listed != null)
            {
                foreach (Animation a in listed)
                {
                    if (a != null && !string.IsNullOrEmpty(a.name))
                    {
                        animations[a.name] = a;
                    }
                }
            }
        }

        /// <summary>A listed animation, else one of the default length (null only for an empty name).</summary>
        public Animation FindAnimation(string animationName)
        {
            if (string.IsNullOrEmpty(animationName))
            {
                return null;
            }
            Animation a;
            if (!animations.TryGetValue(animationName, out a))
            {
                a = new Animation(animationName, DefaultDuration);
                animations[animationName] = a;
            }
            return a;
        }

        /// <summary>Skins are not described, so every named skin exists (null only for an empty name).</summary>
        public Skin FindSkin(string skinName)
        {
            if (string.IsNullOrEmpty(skinName))
            {
                return null;
            }
            Skin skin;
            if (!skins.TryGetValue(skinName, out skin))
            {
                skin = new Skin(skinName);
                skins[skinName] = skin;
            }
            return skin;
        }
    }
}
