/*
 * Presents tutorial coach messages and step cards for TutorialManager. RequestShow fills either
 * the message view or the info view. Info steps show the step text and a demo animation, while
 * success steps play a Spine success animation that goes from start to a looping idle. Pressing
 * Next on a success step plays end, whose completion calls EndPanel; EndPanel hides both views and
 * asks TutorialManager for the next step.
 */
using System;
using UnityEngine;

public class TutorialPanel : BasePanel
{
    public enum StepInfoType
    {
        info,
        success
    }

    [SerializeField] private GameObject m_SkipBtn;
    [SerializeField] private GameObject m_StartBtn;
    [SerializeField] private GameObject m_NextBtn;

    [SerializeField] private GameObject m_MessageObject;
    [SerializeField] private GameObject m_InfoObject;

    [SerializeField] private UILabel m_MessageLabel;
    [SerializeField] private UILabel m_StepLabel;
    [SerializeField] private UILabel m_InfoLabel;

    [SerializeField] private SkeletonAnimation m_CoachAnimation;
    [SerializeField] private SkeletonAnimation m_TutorialAnimation;
    [SerializeField] private SkeletonAnimation m_Cookie_Animation;

    [SerializeField] private SkeletonAnimation m_SuccessAnimation;

    [SerializeField] private GameObject m_InfoAnimationObject;
    [SerializeField] private GameObject m_SuccessAnimationObject;
    [SerializeField] private UILabelFont m_BtnLabel;

    [SerializeField] private GameObject m_OvenBGObject;

    /// <summary>
    /// Kind of step last shown; PressNextBtn uses it to choose between playing the end animation
    /// and ending at once.
    /// </summary>
    private StepInfoType m_InfoType;

    private void Start()
    {
        UIEventListener.OnClickEvent(m_SkipBtn, PressSkipBtn);
        UIEventListener.OnPressEvent(m_StartBtn, PressNextBtn);
        UIEventListener.OnPressEvent(m_NextBtn, PressNextBtn);
        ResetSuccessAnimation();
    }

    /// <summary>
    /// Loads one of two success skeletons by screen_ani_type and clears the animation name, so
    /// nothing plays until a success step starts it.
    /// </summary>
    public void ResetSuccessAnimation()
    {
        int _screen_ani_type = SpineName.screen_ani_type(); //0 origin 1 chn
        if (_screen_ani_type == 0)
        {
            m_SuccessAnimation.skeletonDataAsset = SingletonObject<ResourceManager>.Instance.LoadSkeletonDataAsset("success");
        }
        else
        {
            m_SuccessAnimation.skeletonDataAsset = SingletonObject<ResourceManager>.Instance.LoadSkeletonDataAsset("success_chn");
        }

        m_SuccessAnimation.AnimationName = null;
        m_SuccessAnimation.loop = false;
        m_SuccessAnimation.Reset();
    }

    public void ResetInfoAnimation()
    {
        m_TutorialAnimation.AnimationName = null;
        m_TutorialAnimation.loop = true;
        m_TutorialAnimation.Reset();
        m_TutorialAnimation.gameObject.SetActive(false);
    }

    public void RequestShow(Tutorial_Type tuto_type, string key, StepInfoType step_type = StepInfoType.info)
    {
        // Skip is offered only on info steps while AccountManager.isTutorial is set.
        m_SkipBtn.SetActive(AccountManager.isTutorial && step_type == StepInfoType.info);
        m_InfoType = step_type;

        m_OvenBGObject.SetActive(false);

        switch (tuto_type)
        {
            case Tutorial_Type.Message:
                {
                    m_MessageLabel.text = Singleton<DataManager>.Instance.GetLanguage(key);
                    // Clearing the name first makes the reassignment replay the animation even
                    // when active was already set.
                    m_CoachAnimation.AnimationName = null;
                    m_CoachAnimation.AnimationName = "active";
                    SingletonObject<UIManager>.Instance.OpenPanel(UIKey.LobbyPanel);
                }
                break;

            case Tutorial_Type.Info:
                {
                    m_InfoAnimationObject.SetActive(step_type == StepInfoType.info);
                    m_StepLabel.Parent.gameObject.SetActive(step_type == StepInfoType.info);
                    m_SuccessAnimationObject.SetActive(step_type == StepInfoType.success);

                    if (step_type == StepInfoType.info)
                    {
                        BaseMode.canShoot = false;
                        m_InfoLabel.text = Singleton<DataManager>.Instance.GetLanguage(string.Format("tutorial_{0}", key));
                        // key must be numeric here: "5" gives the animation tutorial_05, and a
                        // non-numeric key makes Convert.ToInt32 throw.
                        m_TutorialAnimation.AnimationName = string.Format("tutorial_{0:00}", Convert.ToInt32(key));
                        m_StepLabel.text = string.Format(Singleton<DataManager>.Instance.GetLanguage("step"), key);
                        m_BtnLabel.ChangeLabel("START");

                        // The oven background appears only for step 5.
                        m_OvenBGObject.SetActive(key == "5");
                        m_TutorialAnimation.gameObject.SetActive(true);
                    }
                    else
                    {
                        BaseMode.canShoot = false;
                        m_TutorialAnimation.gameObject.SetActive(false);
                        m_InfoLabel.text = Singleton<DataManager>.Instance.GetLanguage("success_tutorial");

                        // The cookie skeleton is loaded on the first success step and kept
                        // afterwards.
                        if (m_Cookie_Animation.skeletonDataAsset == null)
                        {
                            m_Cookie_Animation.skeletonDataAsset = SingletonObject<ResourceManager>.Instance.LoadSkeletonDataAsset("cha_shootori");
                            m_Cookie_Animation.Reset();
                        }

                        m_Cookie_Animation.AnimationName = null;
                        m_Cookie_Animation.AnimationName = PlayerAnimation.success_none.ToString();
                        m_SuccessAnimation.AnimationName = null;
                        m_SuccessAnimation.loop = false;
                        m_SuccessAnimation.AnimationName = "start";
                        // When start completes, CompleteAnimation switches to the looping idle.
                        m_SuccessAnimation.state.Complete += CompleteAnimation;
                        m_BtnLabel.ChangeLabel("NEXT");
                    }
                }
                break;
        }
        // Shows only the view that matches the type, then the panel.
        ActiveType(tuto_type);
        SetActive(true);
    }

    /// <summary>
    /// Advances the success animation: start moves to a looping idle, end closes the panel through
    /// EndPanel, and idle does nothing. Exceptions are logged rather than rethrown.
    /// </summary>
    public void CompleteAnimation(Spine.AnimationState state, int trackIndex, int loopCount)
    {
        try
        {
            switch (m_SuccessAnimation.AnimationName)
            {
                case "start":
                    m_SuccessAnimation.loop = true;
                    m_SuccessAnimation.AnimationName = "idle";
                    break;

                case "idle":
                    break;

                case "end":
                    EndPanel();
                    break;
            }
        }
        catch (Exception ex)
        {
            Debug.LogFormat("end {0} : {1} : {2}", ex.StackTrace, ex.Source, ex.Message);
        }
    }

    private void ActiveType(Tutorial_Type type)
    {
        m_MessageObject.SetActive(type == Tutorial_Type.Message);
        m_InfoObject.SetActive(type == Tutorial_Type.Info);
    }

    public void ShowSuccess(bool isLastTutorial)
    {
        // Steps before index 11 play the goodshot goal sound, and later ones play the wonderful
        // sound.
        if (SingletonObject<TutorialManager>.Instance.m_stepIndex < 11)
        {
            SingletonObject<SoundManager>.Instance.PlayFX(SoundName.ingame_goal(GoalOpenType.goodshot));
        }
        else
        {
            SingletonObject<SoundManager>.Instance.PlayFX(SoundName.ingame_goal(GoalOpenType.wonderful));
        }
        SingletonObject<SoundManager>.Instance.PlayFX("fx_Cheer");
        RequestShow(Tutorial_Type.Info, "success", StepInfoType.success);
        // Replaces the success_tutorial text that RequestShow just set.
        if (isLastTutorial)
        {
            m_InfoLabel.text = Singleton<DataManager>.Instance.GetLanguage("last_tutorial");
        }
    }

    private void PressSkipBtn(GameObject go)
    {
        // Asks with a yes/no popup before TutorialManager.SkipTutorial runs.
        SingletonObject<UIManager>.Instance.OpenNoticeYesNoPopupPanel("Tutorial_Skip", SingletonObject<TutorialManager>.Instance.SkipTutorial);
    }

    /// <summary>
    /// Registered as a press handler, so it acts on release (isTouch false) and ignores the
    /// press-down.
    /// </summary>
    private void PressNextBtn(GameObject go, bool isTouch)
    {
        if (isTouch)
            return;

        if (m_InfoType == StepInfoType.success)
        {
            m_SuccessAnimation.Reset();
            m_SuccessAnimation.AnimationName = null;
            // The Complete handler calls EndPanel once end finishes, so a success step closes only
            // after its end animation.
            m_SuccessAnimation.AnimationName = "end";
            m_SuccessAnimation.state.Complete += CompleteAnimation;
        }
        else
        {
            EndPanel();
        }
    }

    /// <summary>
    /// Hides both views and the panel, then lets TutorialManager start the next step.
    /// </summary>
    public override void EndPanel()
    {
        m_MessageObject.SetActive(false);
        m_InfoObject.SetActive(false);
        SetActive(false);
        SingletonObject<TutorialManager>.Instance.StartNextStep();
    }
}
