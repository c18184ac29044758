/*
 * Plays a Spine animation on a player: the constructor stores the player, animation, loop flag and
 * completion callback, and Execute first records the animation with GameManager, then plays it on
 * the player's SpineAnimator.
 */
using UnityEngine;

public class CookieAnimationJob : BaseGameJob
{
    private bool m_loop;
    private Player m_player;
    private PlayerAnimation m_animation;
    private Spine.AnimationState.CompleteDelegate m_callback;

    public CookieAnimationJob(object owner, FlowState startState, Player player, bool loop, PlayerAnimation ani, Spine.AnimationState.CompleteDelegate action)
        : base(owner, startState)
    {
        m_jobType = CheckExecuteType.Animation;
        m_animation = ani;
        m_player = player;
        m_callback = action;
        m_loop = loop;
        Enter();
    }

    protected override void Enter()
    {
    }

    public override void Execute()
    {
        Log("execute");
        SingletonObject<GameManager>.Instance.AddPlayerAniCount(m_player, m_animation);
        // The enum member's ToString text is passed as the animation name, so renaming a member
        // changes which animation is requested.
        Utility.PlayAnimation(m_player.SpineAnimator, m_animation.ToString(), m_loop, m_callback);
    }

    protected override void Exit()
    {
    }

    public override void Log(string condition)
    {
    }
};
