/*
 * Runs a tutorial-style text popup. PlayAnimation restarts the in-animation from its first frame.
 * ShowIEnumerator makes the label opaque, waits m_WaitTime seconds, then runs Utility.FlashSprite
 * at m_HideSpeed with EndPanel as its callback.
 */
using UnityEngine;
using System.Collections;

public class PopupText : PopupBase
{
    [SerializeField]
    private Animator m_animation = null;

    [SerializeField]
    private float m_WaitTime = 3f;

    [SerializeField]
    private float m_HideSpeed = 1f;

    public void PlayAnimation()
    {
        m_animation.ForceStateNormalizedTime(0f);
        m_animation.Play("tuto_popup_in");
    }

    private IEnumerator ShowIEnumerator()
    {
        m_label.alpha = 1;

        yield return new WaitForSeconds(m_WaitTime);
        yield return StartCoroutine(Utility.FlashSprite(m_label, m_HideSpeed, EndPanel));
    }
}
