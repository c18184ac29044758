/*
 * Plays full-screen Spine animations keyed by ScreenAni, where each kind can have a main object
 * and a sub object played with it. Awake registers completion handlers for each kind and loads
 * skeleton data into both serialized maps. CheckShowAni decides whether a request may play and
 * starts goal handling. PlayShowAni then plays it, sending goals to the goal panel and hit kinds
 * to a pooled counter. The handlers attached in PlayAnimation hide the objects when the clip
 * completes, and StopAnimation or StopAll detach them and hide the objects early.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Spine;

public class ScreenAniController : BaseMonoBehaviour 
{
    /// <summary>
    /// CreateDic turns each kind and object pair into a dictionary entry, so a kind listed twice
    /// makes Dictionary.Add throw.
    /// </summary>
    [SerializeField]
    ScreenAniMap[] m_Animations;
	Dictionary<ScreenAni, SkeletonAnimation> m_AnimationsDic;

	/// <summary>
	/// Sub objects are started without a handler of their own, so for most kinds the main kind's
	/// completion handler is what hides them.
	/// </summary>
	[SerializeField]
	ScreenAniMap[] m_SubAnimations;
	Dictionary<ScreenAni, SkeletonAnimation> m_SubAnimationsDic;

	Dictionary<ScreenAni, Action> m_CallbackDic;
	/// <summary>
	/// Holds one handler per kind. PlayAnimation adds it to the main object's Complete event, and
	/// the stop methods remove that same delegate.
	/// </summary>
	Dictionary<ScreenAni, Spine.AnimationState.CompleteDelegate> m_CompleteDelegateDic;

    /// <summary>
    /// Kinds that play a sound effect as they start; only critical is listed.
    /// </summary>
    Dictionary<ScreenAni, string> m_OnReplaySoundDic;
    void Awake()
	{
        m_CallbackDic = new Dictionary<ScreenAni, Action>();

        m_CompleteDelegateDic = new Dictionary<ScreenAni, Spine.AnimationState.CompleteDelegate>();
		m_CompleteDelegateDic.Add(ScreenAni.critical, CompleteAnimation_critical);
		m_CompleteDelegateDic.Add(ScreenAni.foul, CompleteAnimation_foul);
		m_CompleteDelegateDic.Add(ScreenAni.timeup, CompleteAnimation_timeup);
		m_CompleteDelegateDic.Add(ScreenAni.count, CompleteAnimation_count);
        m_CompleteDelegateDic.Add(ScreenAni.goal_sign, CompleteAnimation_goal_sign);
        m_CompleteDelegateDic.Add(ScreenAni.ball_sign, CompleteAnimation_ball_sign);
        m_CompleteDelegateDic.Add(ScreenAni.doublekill, CompleteAnimation_doublekill);
        m_CompleteDelegateDic.Add(ScreenAni.triplekill, CompleteAnimation_tripplekill);
        m_CompleteDelegateDic.Add(ScreenAni.allkill, CompleteAnimation_allkill);

        m_OnReplaySoundDic = new Dictionary<ScreenAni, string>();
        m_OnReplaySoundDic.Add(ScreenAni.critical, "fx_game_react_critical");

        ResetScreenAnimation();
	}

	/// <summary>
	/// Can be called again to reload skeleton data into the same scene objects and rebuild both
	/// dictionaries.
	/// </summary>
	public void ResetScreenAnimation()
	{
		m_AnimationsDic = CreateDic(m_Animations);
		m_SubAnimationsDic = CreateDic(m_SubAnimations);
	}

	Dictionary<ScreenAni, SkeletonAnimation> CreateDic(ScreenAniMap[] map)
	{
		// The table key is read once per build and combined with each entry's kind to name the
		// skeleton data to load.
		int tableKey = SpineName.screen_ani_type();
		Dictionary<ScreenAni, SkeletonAnimation> _dic = new Dictionary<ScreenAni, SkeletonAnimation>();
		for (int i = 0; i < map.Length; i++)
		{
			SkeletonDataAsset dataAsset = null;
			string json = SpineName.screen_ani(map[i].ani_type, tableKey);
			dataAsset = SingletonObject<ResourceManager>.Instance.LoadSkeletonDataAsset(json);
			// When loading returns null, the object keeps the data asset it already had and is
			// still added to the dictionary.
			if (dataAsset != null)
			{
				map[i].ani_object.skeletonDataAsset = dataAsset;
				map[i].ani_object.Reset();
			}

			_dic.Add(map[i].ani_type, map[i].ani_object);
		}

		return _dic;
	}

	/// <summary>
	/// Hides every main and sub object but leaves any attached completion handlers in place, unlike
	/// StopAll.
	/// </summary>
	public void Initialize()
	{
		HideDictionaryObject(m_AnimationsDic);
		HideDictionaryObject(m_SubAnimationsDic);
	}

	void HideDictionaryObject(Dictionary<ScreenAni, SkeletonAnimation> dic)
	{
		if(dic == null || dic.Count == 0)
		{
			return;		
		}
		
		Dictionary<ScreenAni, SkeletonAnimation>.Enumerator iter = dic.GetEnumerator();
        while (iter.MoveNext())
		{
			iter.Current.Value.SetActive(false);
		}
	}

	/// <summary>
	/// Returns true only when the kind may go on to be played; for goals it also starts goal
	/// handling as a side effect.
	/// </summary>
	public bool CheckShowAni(ScreenAni aniName, Action callback)
	{
		// Once the game has finished only timeup passes, and the none and max markers never pass.
		if((BaseMode.m_GameIsFinished && aniName != ScreenAni.timeup)
            || aniName == ScreenAni.none 
            || aniName == ScreenAni.max)
		{
			return false;		
		}

        // When league_grade is 0, every kind that GameManager groups with goalAction is refused; a
        // plain goal still starts the goal animation for the scoring team first.
        if (BaseMode.m_Rule.league_grade == 0 &&
            SingletonObject<GameManager>.Instance.EqualScreenAni(aniName, ScreenAni.goalAction))
        {
            if(aniName == ScreenAni.goal)
            {
                // The goal animation starts only when no goal is already being processed.
                if (!BaseMode.isGoalProcess())
                {
                    int teamLayer = BaseMode.GetTeamLayerOfGoal();
                    GameManager.m_ModeObject.GoalProcessAnimation(teamLayer);
                }
            }

            return false;
        }

        if (aniName == ScreenAni.foul)
        {
            if (BaseMode.isGoalProcess())
                return false;

            // The foul flag is set only when no goal is being processed, so a foul during a goal
            // is dropped.
            BaseMode.m_isFoulEvent = true;
        }

        //골 처리!!!! 
        if (aniName == ScreenAni.goal)
		{
            if (BaseMode.isGoalProcess())
                return false;

            // Goal handling starts here, and the true result lets the caller go on to PlayShowAni,
            // which opens the goal panel.
            int team = BaseMode.GetTeamLayerOfGoal();
            GameManager.m_ModeObject.GoalProcessAnimation(team);
        }

		return true;
	}

    /// <summary>
    /// Opens the goal panel in its extra variant during an extra game, records the ball for the
    /// replay, then marks the goal event.
    /// </summary>
    private void PlayGoalAni()
    {
        GoalPanel goalPanel = SingletonObject<UIManager>.Instance.OpenPanel<GoalPanel>(UIKey.GoalPanel);
        if (goalPanel)
        {
            // 골(기본, 연출 없는 골)전달
            goalPanel.RunGoalAnimation((BaseMode.m_isExtraGame == true) ? GoalOpenType.Extra : GoalOpenType.Normal);
        }

        BaseMode.m_ReplayController.AddBallData(BaseMode.m_Ball, CollisionObjectType.None, eSkillHit.none);
        BaseMode.m_isGoalEvent = true;
    }

    /// <summary>
    /// Returns the main object that was played, or null for goals, hit counts and kinds with no
    /// main object.
    /// </summary>
    public SkeletonAnimation PlayShowAni(ScreenAni aniName, Action callback = null)
	{
        if(aniName == ScreenAni.goal)
        {
            PlayGoalAni();
            return null;
        }

        if (aniName == ScreenAni.foul)
        {
            SingletonObject<SoundManager>.Instance.PlayFX("fx_game_end");
        }

		// Relies on hit1 through hit6 being consecutive enum values; for example hit4 shows a
		// count of 4 on a pooled HitCount object.
		if ((ScreenAni.hit1 <= aniName) && (aniName <= ScreenAni.hit6))
		{
			int hitCount = 1;

			switch (aniName)
			{
				case ScreenAni.hit1: hitCount = 1; break;
				case ScreenAni.hit2: hitCount = 2; break;
				case ScreenAni.hit3: hitCount = 3; break;
				case ScreenAni.hit4: hitCount = 4; break;
				case ScreenAni.hit5: hitCount = 5; break;
				case ScreenAni.hit6: hitCount = 6; break;
				default: hitCount = 1; break;
			}

            PoolObject pool = SingletonObject<UIManager>.Instance.PopObject("hit", true);
            var count = pool.GetComponent<HitCount>();
            if (count != null)
                count.Show(hitCount);

            return null;
		}

		Spine.AnimationState.CompleteDelegate _delegate = null;
		// A kind with no registered handler plays with a null delegate, so nothing hides it on
		// completion.
		m_CompleteDelegateDic.TryGetValue(aniName, out _delegate);

		SkeletonAnimation ani_object = PlayAnimation(aniName, m_AnimationsDic, _delegate);

        // A kind missing from the main dictionary also gets no sound, shake or sub animation.
        if(ani_object == null)
        {
            return null;
        }

        string sound = string.Empty;
        if(m_OnReplaySoundDic.TryGetValue(aniName, out sound))
        {
            SingletonObject<SoundManager>.Instance.PlayFX(sound);
        }

        //critical_anim > critical_accent_anim
        if (aniName == ScreenAni.critical)
        {
            // Shakes the camera for 0.5 and switches the kind to critical_accent, so the sub
            // dictionary plays the accent object.
            CameraEventController.Instance.StartShake(0.5f);
            aniName = ScreenAni.critical_accent;
        }

        //doublekill, triple ,all
        if(SingletonObject<GameManager>.Instance.EqualScreenAni(aniName, ScreenAni.doublekillAni))
        {
            // The kill sound is chosen from the kind and plays only for kinds that GameManager
            // groups with doublekillAni.
            SingletonObject<SoundManager>.Instance.PlayFX(SoundName.ingame_kill(aniName));
        }

        //Sub Animation
        PlayAnimation(aniName, m_SubAnimationsDic);

        return ani_object;
	}

	/// <summary>
	/// Shows the object and starts its non-looping "active" clip; returns null when the kind is
	/// missing.
	/// </summary>
	public SkeletonAnimation PlayAnimation(ScreenAni ani_name, Dictionary<ScreenAni, SkeletonAnimation> dic, Spine.AnimationState.CompleteDelegate _delegate = null)
    {
		SkeletonAnimation ani_object = null;
        
		if (dic.TryGetValue(ani_name, out ani_object))
		{
			ani_object.SetActive(true);
            // The name is cleared before "active" is set, so the assignment is a change even when
            // the object last played "active".
            ani_object.AnimationName = null;
			ani_object.loop = false;
			ani_object.AnimationName = "active";
            
			if (null != _delegate)
			{
				ani_object.state.Complete += _delegate;
			}
		}

		return ani_object;
	}

	public SkeletonAnimation StopAnimation(ScreenAni ani_name, Dictionary<ScreenAni, SkeletonAnimation> dic)
	{
		SkeletonAnimation ani_object = null;

		if (dic.TryGetValue(ani_name, out ani_object))
		{
			// Utility.CheckDictionary decides which delegate is removed: when it returns true,
			// null is removed, which leaves the Complete event as it was.
			ani_object.state.Complete -= Utility.CheckDictionary(ani_name, m_CompleteDelegateDic) ? null : m_CompleteDelegateDic[ani_name];
			ani_object.SetActive(false);
		}

		return ani_object;
	}

    public void StopAnimation(ScreenAni ani_name)
    {
        SkeletonAnimation ani_object = null;

        if (m_AnimationsDic.TryGetValue(ani_name, out ani_object))
        {
            ani_object.state.Complete -= Utility.CheckDictionary(ani_name, m_CompleteDelegateDic) ? null : m_CompleteDelegateDic[ani_name];
            ani_object.SetActive(false);
        }

        if (m_SubAnimationsDic.TryGetValue(ani_name, out ani_object))
        {
            ani_object.state.Complete -= Utility.CheckDictionary(ani_name, m_CompleteDelegateDic) ? null : m_CompleteDelegateDic[ani_name];
            ani_object.SetActive(false);
        }
    }

    /// <summary>
    /// Detaches each kind's handler and hides every object in both dictionaries, whether or not it
    /// was playing.
    /// </summary>
    public void StopAll()
    {
        Dictionary<ScreenAni, SkeletonAnimation>.Enumerator iter = m_AnimationsDic.GetEnumerator();
        while (iter.MoveNext())
        {
            ScreenAni ani_name = iter.Current.Key;
            Spine.AnimationState.CompleteDelegate _delegate = null;
            if (m_CompleteDelegateDic.TryGetValue(ani_name, out _delegate))
            {
                iter.Current.Value.state.Complete -= _delegate;
            }

            iter.Current.Value.SetActive(false);
        }

        Dictionary<ScreenAni, SkeletonAnimation>.Enumerator iter_ = m_SubAnimationsDic.GetEnumerator();
        while (iter_.MoveNext())
        {
            ScreenAni ani_name = iter_.Current.Key;
            Spine.AnimationState.CompleteDelegate _delegate = null;
            if (m_CompleteDelegateDic.TryGetValue(ani_name, out _delegate))
            {
                iter_.Current.Value.state.Complete -= _delegate;
            }

            iter_.Current.Value.SetActive(false);
        }
    }

    /// <summary>
    /// Called from the completion handlers: detaches the kind's handler and hides its main and sub
    /// objects.
    /// </summary>
    public void ExecuteCallBack(ScreenAni aniName)
    {
        StopAnimation(aniName, m_AnimationsDic);
        StopAnimation(aniName, m_SubAnimationsDic);
    }
    #region callback

    /// <summary>
    /// Also stops critical_accent, because PlayShowAni played the sub animation under that name.
    /// </summary>
    void CompleteAnimation_critical(Spine.AnimationState state, int trackIndex, int loopCount)
	{
        ExecuteCallBack(ScreenAni.critical);
        StopAnimation(ScreenAni.critical_accent, m_SubAnimationsDic);
	}

    void CompleteAnimation_foul(Spine.AnimationState state, int trackIndex, int loopCount)
    {
        // Foul and timeup do not hide their objects here; they only report completion of that kind
        // to GameManager.
        SingletonObject<GameManager>.Instance.SubScreenAniCount(ScreenAni.foul);
    }

    void CompleteAnimation_timeup(Spine.AnimationState state, int trackIndex, int loopCount)
    {
        SingletonObject<GameManager>.Instance.SubScreenAniCount(ScreenAni.timeup);
    }

    void CompleteAnimation_count(Spine.AnimationState state, int trackIndex, int loopCount)
	{
        ExecuteCallBack(ScreenAni.count);
	}

    void CompleteAnimation_goal_sign(Spine.AnimationState state, int trackIndex, int loopCount)
    {
        ExecuteCallBack(ScreenAni.goal_sign);
    }

    void CompleteAnimation_ball_sign(Spine.AnimationState state, int trackIndex, int loopCount)
    {
        ExecuteCallBack(ScreenAni.ball_sign);
    }

    void CompleteAnimation_doublekill(Spine.AnimationState state, int trackIndex, int loopCount)
    {
        ExecuteCallBack(ScreenAni.doublekill);
    }

    void CompleteAnimation_tripplekill(Spine.AnimationState state, int trackIndex, int loopCount)
    {
        ExecuteCallBack(ScreenAni.triplekill);
    }

    void CompleteAnimation_allkill(Spine.AnimationState state, int trackIndex, int loopCount)
    {
        ExecuteCallBack(ScreenAni.allkill);
    }
    #endregion
}
