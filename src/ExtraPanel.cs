/*
 * Shows the extra-time panel: normally plays the fx_extra_time sound and the Extra_time animation,
 * then from the callback starts the looping extra-time music and Extra_time_on; after
 * SkipAnimation it goes straight to the music and Extra_time_on.
 */
using UnityEngine;

public class ExtraPanel : BasePanel
{
    private bool m_SkipAni = false;

    public override void ShowPanel(System.Action action)
    {
        base.ShowPanel(action);
        if (m_SkipAni == false)
        {
            animator.StopPlayback();
            SingletonObject<SoundManager>.Instance.PlayFX("fx_extra_time");
            StartCoroutine(Utility.CheckStopAnimationEnumerator(animator, "Extra_time", () =>
            {
                SingletonObject<SoundManager>.Instance.PlayBGM("bgm_extra_time", true);
                animator.Play("Extra_time_on");
            }));
        }
        else
        {
            SingletonObject<SoundManager>.Instance.PlayBGM("bgm_extra_time", true);
            animator.Play("Extra_time_on");
        }
        // The skip applies to one show only.
        m_SkipAni = false;
    }

    public void SkipAnimation()
    {
        m_SkipAni = true;
    }
}
