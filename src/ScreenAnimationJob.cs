/*
 * Plays a screen-wide animation at most once while it is already running. Enter, called from
 * either constructor, asks GameManager whether that animation is executing and, if not, asks the
 * controller whether it can be shown, storing the answer in m_isExecute. Execute then opens the
 * turn panel for turn_panel, or otherwise plays the animation through the controller, and counts
 * it with GameManager. Exit finally applies the stored position, scale and rotation to the played
 * skeleton.
 */
using UnityEngine;

public class ScreenAnimationJob : BaseGameJob
{
    private ScreenAni m_animation;
    private SkeletonAnimation m_mainAni;
    private ScreenAniController m_controller;
    private bool m_reverse;
    private Vector3 m_pos;
    private Vector3 m_scale;

    public ScreenAnimationJob(object owner, FlowState startState, ScreenAni ani)
        :base(owner, startState)
    {
        m_jobType = CheckExecuteType.Animation;
        m_animation = ani;
        m_controller = BaseMode.m_ScreenAniController;
        // These defaults leave the skeleton at the origin, unscaled and unrotated when Exit
        // applies them.
        m_reverse = false;
        m_pos = Vector3.zero;
        m_scale = Vector3.one;
        Enter();
    }

    public ScreenAnimationJob(object owner, FlowState startState, ScreenAni ani, Vector3 pos, Vector3 scale, bool reverse)
        :base(owner, startState)
    {
        m_jobType = CheckExecuteType.Animation;
        m_animation = ani;
        m_controller = BaseMode.m_ScreenAniController;
        m_reverse = reverse;
        m_pos = pos;
        m_scale = scale;
        Enter();
    }

    protected override void Enter()
    {
        m_isExecute = false;
        if(false == SingletonObject<GameManager>.Instance.CheckExecutingScreenAnimation(m_animation))
        {           
            m_isExecute = m_controller.CheckShowAni(m_animation, null);
        }
        else
        {
            Log(string.Format("{0}는 already play", m_animation));
        }
    }

    public override void Execute()
    {
        if(m_isExecute)
        {
            if(m_animation == ScreenAni.turn_panel)
            {
                // m_mainAni is not set on this path, so Exit leaves any transform untouched for
                // the turn panel.
                SingletonObject<UIManager>.Instance.OpenPanel(
                    UIKey.TurnPanel, new System.Action(SingletonObject<GameManager>.Instance.SubScreenTurnAniCount));
                Log("Turn   execute");
            }
            else
            {
                m_mainAni = m_controller.PlayShowAni(m_animation, null);
                Log(string.Format("{0}     execute", m_animation));
            }
            SingletonObject<GameManager>.Instance.AddScreenAniCount(m_animation);
        }
        Exit();
    }

    protected override void Exit()
    {
        if(null == m_mainAni)
            return;

        m_mainAni.localPosition = m_pos;
        m_mainAni.localScale = m_scale;
        // Reverse turns the skeleton 180 degrees about Z; otherwise its rotation is reset to
        // identity.
        if (m_reverse)
            m_mainAni.EulerAngles = new Vector3(0, 0, 180);
        else
            m_mainAni.rotation = Quaternion.identity;
    }

    public override void Log(string condition)
    {
    }

};
