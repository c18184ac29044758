/*
 * Plays the goal screen. CreateSkeletonData must run first: it maps character name plus "blue" or
 * "red" to the Spine objects in m_CookieAnimationObject and loads the goal banner. ShowPanel fills
 * names and scores, and RunGoalAnimation picks the shooter's entry, its animation, sound and
 * banner type, starts the sound and firework coroutines and subscribes CompleteAnimation, which
 * stops the fireworks, reports to GameManager and hides the panel.
 */
using UnityEngine;
using System.Collections;
using Spine;
using System.Collections.Generic;
using System;

public class GoalPanel : BasePanel
{
    [SerializeField]
    private SkeletonAnimation m_GoalAnimator;
    [SerializeField]
    private SkeletonAnimation m_GoalLightAnimator;
    [SerializeField]
    private SkeletonAnimation[] m_CookieAnimationObject;
    private SkeletonAnimation m_CookieAnimation;

    [SerializeField]
    private UILabel m_MyName;
    [SerializeField]
    private UILabel m_OtherName;
    [SerializeField]
    private UILabel m_MyScore;
    [SerializeField]
    private UILabel m_OtherScore;

    private Dictionary<string, SkeletonAnimation> m_SkeletonData;

    private bool m_EfLoop = false;
    private EffectBehaviour m_Effect;

    private PlayerAnimation m_goal_animation = PlayerAnimation.success_none;
    private PlayerAnimation m_own_goal_animation = PlayerAnimation.fail1;

    /// <summary>
    /// Outer keys are compared with AccountManager.user_idx to give the local user the blue skin
    /// and others red; inner keys are cookie IDs.
    /// </summary>
    public void CreateSkeletonData(Dictionary<ulong, Dictionary<ushort, Player>> playerDic)
    {
        m_SkeletonData = new Dictionary<string, SkeletonAnimation>();

        int index = 0;
        string color;
        foreach (var item in playerDic)
        {
            var cookieData = item.Value;
            foreach (var cookie in cookieData)
            {
                CookieInfo info = Singleton<DataManager>.Instance.GetCookieData(cookie.Key, 1);
                // Cookies missing from DataManager are skipped, and a cookie already loaded for
                // the same colour reuses that entry, so two identical cookies on one side take one
                // object.
                if (info == null)
                {
                    Debug.LogErrorFormat("Datamanager에 {0} cookie가 존재하지 않습니다.", cookie.Key);
                    continue;
                }
                else if (m_SkeletonData.ContainsKey(string.Format("{0}_{1}", info.char_Name, item.Key == AccountManager.user_idx ? "blue" : "red")))
                    continue;

                SkeletonDataAsset cookieAni = SingletonObject<ResourceManager>.Instance.LoadSkeletonDataAsset(info.char_Name);
                if (cookieAni == null)
                {
                    Debug.LogErrorFormat("{0} SkeletonData가 존재하지 않습니다.", info.char_Name);
                    continue;
                }

                // index grows only on success; with three slots and two players of two distinct
                // cookies each, the second player's second cookie finds no slot.
                if (m_CookieAnimationObject.Length <= index)
                {
                    break;
                }

                m_CookieAnimationObject[index].skeletonDataAsset = cookieAni;
                if (item.Key == AccountManager.user_idx)
                {
                    color = "blue";
                }
                else
                {
                    color = "red";
                }
                m_CookieAnimationObject[index].initialSkinName = color;
                m_CookieAnimationObject[index].Reset();
                m_CookieAnimationObject[index].SetActive(false);
                m_SkeletonData.Add(string.Format("{0}_{1}", info.char_Name, color), m_CookieAnimationObject[index++]);
            }
        }

        var screen_type = SpineName.screen_ani_type();
        string ani_name = SpineName.screen_ani(ScreenAni.goal, screen_type);

        var goalData = SingletonObject<ResourceManager>.Instance.LoadSkeletonDataAsset(ani_name);

        m_GoalAnimator.skeletonDataAsset = goalData;
        m_GoalAnimator.Reset();
    }

    public override void ShowPanel(System.Action action)
    {
        base.ShowPanel(action);

        // Goal_ani_P2 when m_GoalTeamColor is blue, Goal_ani_P1 for any other colour.
        animator.Play(string.Format("Goal_ani_P{0}", BaseMode.m_GoalTeamColor == Team_Color.blue ? 2 : 1));
        if (GameManager.m_GameMode == eGameMode.LOCAL)
        {
            // Local games show the localized offline_blue label instead of the account nickname.
            m_MyName.text = Singleton<DataManager>.Instance.GetLanguage("offline_blue");
        }
        else
        {
            m_MyName.text = AccountManager.nick_name;
        }
        
        m_OtherName.text = BaseMode.m_OtherUserInfo.nick_name;
        m_MyScore.text = BaseMode.m_PlayerGoals.ToString();
        m_OtherScore.text = BaseMode.m_OpponentGoals.ToString();
    }

    public void RunGoalAnimation(GoalOpenType type)
    {
        CookieInfo cookieInfo = Singleton<DataManager>.Instance.GetCookieData(BaseMode.m_ShooterID, 1);
        if(cookieInfo == null)
        {
            return;
        }
        try
        {
            // The key uses the enum name, so blue or red meets the strings from
            // CreateSkeletonData; if that never ran, m_SkeletonData is null and the catch hides
            // the panel.
            if (!m_SkeletonData.TryGetValue(string.Format("{0}_{1}", cookieInfo.char_Name, BaseMode.m_ShooterColor.ToString()), out m_CookieAnimation))
            {
                return;
            }

            SetActive(true);
            m_CookieAnimation.SetActive(true);

            string playSound = string.Empty;
            Debug.LogFormat("{0} {1}", BaseMode.m_GoalTeamColor, BaseMode.m_ShooterColor);
            // Shooter colour differs from m_GoalTeamColor: the light plays with the success
            // animation and goal voice; otherwise the light hides and fail1 plays with a cry
            // chosen by gender.
            if (BaseMode.m_GoalTeamColor != BaseMode.m_ShooterColor)
            {
                m_GoalLightAnimator.SetActive(true);

                // Setting null first makes the next name a change, so the animation restarts even
                // if already current.
                m_CookieAnimation.AnimationName = null;
                m_CookieAnimation.loop = true;
                m_CookieAnimation.AnimationName = m_goal_animation.ToString();
                m_GoalLightAnimator.AnimationName = null;
                m_GoalLightAnimator.AnimationName = "goal";

                if (cookieInfo != null)
                {
                    playSound = string.Format("cha_goal_{0}", cookieInfo.name);
                }
            }
            else
            {
                m_GoalLightAnimator.SetActive(false);

                m_CookieAnimation.AnimationName = null;
                m_CookieAnimation.loop = true;
                m_CookieAnimation.AnimationName = m_own_goal_animation.ToString();

                if (cookieInfo != null)
                {
                    playSound = string.Format("fx_game_cry_{0}", cookieInfo.gender);
                }
            }

            // Range(0, 2) yields 0 or 1: a collision count of 5 with 1 gives bigjar, a count of 1
            // with 0 gives amazing, and counts of 2 or 3 keep the passed type.
            if(BaseMode.m_isExtraGame && type == GoalOpenType.goal)
            {
                type = GoalOpenType.goldengoal;
            }
            else
            {
                int ramdomValue = UnityEngine.Random.Range(0, 2);
                if (BaseMode.m_Ball.m_CollisionCount >= 4)
                {
                    type = (ramdomValue == 0) ? GoalOpenType.kijar : GoalOpenType.bigjar;
                }
                else if (BaseMode.m_Ball.m_CollisionCount == 1)
                {
                    type = (ramdomValue == 0) ? GoalOpenType.amazing : GoalOpenType.super;
                }
            }

            StartCoroutine(PlaySound(type, playSound));
            StartCoroutine(ShowFireWork(BaseMode.m_GoalTeamColor));

            m_GoalAnimator.AnimationName = null;
            m_GoalAnimator.AnimationName = type.ToString();
            // CompleteAnimation removes this handler, so subscriptions do not pile up across
            // goals.
            m_GoalAnimator.state.Complete += CompleteAnimation;
        }
        catch(Exception e)
        {
            Debug.LogFormat("init {0} : {1} : {2}", e.StackTrace, e.Source, e.Message);
            SetActive(false);
        }
    }

    private IEnumerator PlaySound(GoalOpenType type, string cha_sound)
    {
        // A frame later the base goal sound, 0.5 s later the type sound unless it is plain goal,
        // then 1 s later the character sound.
        yield return null;
        var sound = SingletonObject<SoundManager>.Instance;
        sound.PlayFX(SoundName.ingame_goal(GoalOpenType.goal));
        yield return new WaitForSeconds(0.5f);
        if (type != GoalOpenType.goal)
        {
            sound.PlayFX(SoundName.ingame_goal(type));
        }
        yield return new WaitForSeconds(1);
        sound.PlayFX(cha_sound);
    }

    private IEnumerator ShowFireWork(Team_Color color)
    {
        // Fireworks use the opposite colour: blue becomes red, any other colour becomes blue.
        color = color == Team_Color.blue ? Team_Color.red : Team_Color.blue;

        m_EfLoop = true;
        if (m_Effect)
        {
            // The previous goal's effect is returned to EffectManager only here, when the next one
            // starts.
            SingletonObject<EffectManager>.Instance.Push(m_Effect);
        }
        m_Effect = SingletonObject<EffectManager>.Instance.GetEffect("fx_firecracker", Vector3.zero);

        WaitForSeconds wait = new WaitForSeconds(1);
        if (m_Effect == null)
        {
            yield break;
        }

        m_Effect.ShowEffectObject(null, null, new object[] { color });
        while (m_EfLoop)
        {
            // Once a second the effect moves to a random point, x in -2.5..2.5 and y in -8..8, and
            // fires again until CompleteAnimation clears m_EfLoop.
            Vector3 randPosition = new Vector3(UnityEngine.Random.Range(-2.5f, 2.5f), UnityEngine.Random.Range(-8f, 8f), 0);
            m_Effect.Position = randPosition;
            m_Effect.ShowEffectObject(null, null, new object[] { color });
            yield return wait;
        }
    }

    private void CompleteAnimation(Spine.AnimationState state, int trackIndex, int loopCount)
    {
        try
        {
            m_EfLoop = false;
            m_GoalAnimator.state.Complete -= this.CompleteAnimation;
            m_CookieAnimation.SetActive(false);
            SingletonObject<GameManager>.Instance.SubScreenGoalAniCount();
            SetActive(false);
        }
        catch(Exception e)
        {
            Debug.LogFormat("end {0} : {1} : {2}", e.StackTrace, e.Source, e.Message);
        }
        
        
    }
}
