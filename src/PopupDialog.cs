/*
 * Dialog popup that plays in, keep and out animations on its text animator, chaining each phase
 * through the utility coroutine's completion callback. A reference count rises on each show and
 * falls on each StartEnd. The out animation and the close happen only when the count drops below
 * one. With auto-hide on, the keep phase calls StartEnd itself.
 */
using UnityEngine;

public class PopupDialog : PopupBase
{
    [SerializeField]
    private Animator m_TextAnimator;

    private const string dialog_in = "dialog1_in";

    private const string dialog_keep = "dialog1_keep";

    private const string dialog_out = "dialog1_out";

    private bool m_isAutoHide;

    private int m_refCount;

    public override void ShowPanel(System.Action action)
    {
        base.ShowPanel(action);
        StartCoroutine(Utility.CheckStopAnimationEnumerator(m_TextAnimator, "dialog1_in", StartKeep));
        m_refCount++;
    }

    public void SetAutoHide(bool isHide)
    {
        m_isAutoHide = isHide;
    }

    private void StartKeep()
    {
        if (m_isAutoHide)
        {
            StartCoroutine(Utility.CheckStopAnimationEnumerator(m_TextAnimator, "dialog1_keep", StartEnd));
        }
        else
        {
            StartCoroutine(Utility.CheckStopAnimationEnumerator(m_TextAnimator, "dialog1_keep"));
        }
    }

    public void StartEnd()
    {
        m_refCount--;
        if (m_refCount < 1)
        {
            StartCoroutine(Utility.CheckStopAnimationEnumerator(m_TextAnimator, "dialog1_out", EndPanel));
        }
    }

    public override void EndPanel()
    {
        // Checked again because a ShowPanel during the out animation raises the count, and then
        // the panel stays open.
        if (m_refCount < 1)
        {
            base.EndPanel();
            m_refCount = 0;
        }
    }
}
