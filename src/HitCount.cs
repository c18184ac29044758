/*
 * Sets the sprite to img_hit_ plus the count, so 3 gives img_hit_3, and after ingame_hit hands
 * itself back to UIManager with Push.
 */
using UnityEngine;

public class HitCount : PoolObject
{
    public UISprite m_HitSprite;

    public void Show(int count)
    {
        m_HitSprite.spriteName = string.Format("img_hit_{0}", count);

        animator.StopPlayback();
        StartCoroutine(Utility.CheckStopAnimationEnumerator(animator, "ingame_hit", () => SingletonObject<UIManager>.Instance.Push(this, true)));
    }
}
