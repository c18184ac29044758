// Stand-in for spine-unity's SkeletonDataAsset: the animation lengths of a skeleton, as a prefab description lists them.
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class SpineAnimationLength
{
    public string name;
    public float length;
}

public class SkeletonDataAsset : MonoBehaviour
{
    /// <summary>Animation lengths (seconds); an animation not listed lasts Spine.SkeletonData.DefaultDuration.</summary>
    public List<SpineAnimationLength> animations = new List<SpineAnimationLength>();

    public Spine.SkeletonData GetSkeletonData(bool quiet)
    {
        List<Spine.Animation> list = new List<Spine.Animation>();
        if (animations != null)
        {
            for (int i = 0; i < animations.Count; ++i)
            {
                if (animations[i] != null)
                {
                    list.Add(new Spine.Animation(animations[i].name, animations[i].length));
                }
            }
        }
        return new Spine.SkeletonData(list);
    }
}
