/*
 * Runs a data-driven tutorial by walking an ordered list of TutorialInfo entries taken from
 * DataManager. TutorialManager.StartNextStep starts each entry, and the entry's OnStart does one
 * of three things: it shows a panel, it calls a private TutorialManager method by name through
 * reflection, or it hands a BaseTutorialStep to AssignmentClass. The manager's Update then polls
 * that step each frame and calls OnExit when the step reports completion. RequestNextStep rewinds
 * the index when the current step has not succeeded, so the preceding entry runs again. The skip
 * and end paths shut tutorial mode down and destroy the singleton.
 */
using UnityEngine;
using System.Reflection;
using SimpleJSON;
using System.Collections.Generic;

public class TutorialInfo
{
    /// <summary>
    /// Depending on type, the key is a panel key, a manager method name or a step class name.
    /// </summary>
    public TutorialInfo(JSONNode node)
    {
        idx = node["tuto_idx"].AsInt;
        type = (Tutorial_Type)node["tuto_type"].AsInt;
        key = node["tuto_key"].Value;
    }
    public int idx { get; protected set; }
    public Tutorial_Type type { get; protected set; }
    public string key { get; protected set; }


    /// <summary>
    /// Only Execute_Class entries get the subclass, so their step object is built once at load time
    /// and reused whenever the entry is started again.
    /// </summary>
    public static TutorialInfo NewTutorialInfo(JSONNode node)
    {
        Tutorial_Type type = (Tutorial_Type)node["tuto_type"].AsInt;
        switch (type)
        {
            case Tutorial_Type.Execute_Class:
                return new TutorialInfoIncludeClass(node);
            default:
                return new TutorialInfo(node);
        }
    }

    /// <summary>
    /// Types outside these four cases do nothing. For Execute_Method, ExecuteMethod itself moves on
    /// to the next entry.
    /// </summary>
    public void OnStart()
    {
        switch (type)
        {
            case Tutorial_Type.Message:
            case Tutorial_Type.Info:
                SingletonObject<TutorialManager>.Instance.RequestShowPanel(type, key);
                break;
            case Tutorial_Type.Execute_Method:
                SingletonObject<TutorialManager>.Instance.ExecuteMethod(key);
                break;
            case Tutorial_Type.Execute_Class:
                OnExecuteClass();
                break;
        }
    }


    /// <summary>
    /// Empty here; only TutorialInfoIncludeClass overrides it.
    /// </summary>
    public virtual void OnExecuteClass()
    {
    }

}

public class TutorialInfoIncludeClass : TutorialInfo
{
    public TutorialInfoIncludeClass(JSONNode node) : base(node)
    {
        Tutorial_Class = Utility.CreateClass<BaseTutorialStep>(key);
    }

    public BaseTutorialStep Tutorial_Class { get; protected set; }
    public override void OnExecuteClass()
    {
        // m_isSuccess is cleared before assignment because the step object is reused on replay,
        // and most steps' OnEnter returns early while it is still true.
        if (Tutorial_Class == null)
            return;
        Tutorial_Class.m_isSuccess = false;
        SingletonObject<TutorialManager>.Instance.AssignmentClass(Tutorial_Class);
    }
}


/// <summary>
/// Step contract: the manager calls OnEnter once, calls Update every frame until it returns true,
/// then calls OnExit, whose base version sets m_isSuccess.
/// </summary>
public abstract class BaseTutorialStep
{
    public bool m_isLast { get; protected set; }
    public bool m_isSuccess;
    public BaseTutorialStep()
    {
        m_isLast = false;
    }
    public abstract bool Update(float dt);


    public virtual void OnEnter()
    {
        m_isSuccess = false;
    }

    public virtual void OnExit()
    {
        m_isSuccess = true;
    }

    /// <summary>
    /// Analytics are only posted when AccountManager.isTutorial is false.
    /// </summary>
    protected void PostFormDataEventAnalysis(string eventId)
    {
        // 튜토리얼인 경우가 아닐때만 request
        if (!AccountManager.isTutorial)
        {
            Singleton<NetworkManager>.Instance.PostFormDataEventAnalysis(eventId);
        }
    }
}

public class Tutorial_CheckGoal : BaseTutorialStep
{
    private PopupBase m_Panel;

    public Tutorial_CheckGoal()
    {
    }

    public override void OnEnter()
    {
        if (m_isSuccess) return;
        base.OnEnter();

        SingletonObject<GameManager>.Instance.PushChangeFlowStateJob(this, FlowState.TUTORIAL_NEXT_TURN);
        BaseMode.canShoot = true;
        TutorialMode.SetGoalTutorial();
        m_Panel = SingletonObject<UIManager>.Instance.OpenPopupTextPanel("Guide_goal");
        PostFormDataEventAnalysis("tutorial2");
    }

    public override void OnExit()
    {
        base.OnExit();
        // The goal counter is reset so a later step that tests m_PlayerGoals, such as
        // Tutorial_MultiTouch, starts from zero.
        BaseMode.m_PlayerGoals = 0;
		PostFormDataEventAnalysis("tutorial3");
        if (m_Panel)
        {
            m_Panel.Inactivated();
        }
        m_Panel = null;
    }

    public override bool Update(float dt)
    {
        return (BaseMode.m_PlayerGoals > 0);
    }
}

public class Tutorial_MultiTouch : BaseTutorialStep
{
    private bool m_isMultiTouch;
    private PopupBase m_Panel;
    public Tutorial_MultiTouch()
    {
    }

    public override void OnEnter()
    {
        if (m_isSuccess) return;
        base.OnEnter();

        SingletonObject<GameManager>.Instance.PushChangeFlowStateJob(this, FlowState.TUTORIAL_NEXT_TURN);
        m_isMultiTouch = false;
        // The handler is added only when the event has no subscribers, which prevents adding it a
        // second time on replay.
        if (SingletonObject<GameManager>.Instance.m_MultiTouchEvent == null)
            SingletonObject<GameManager>.Instance.m_MultiTouchEvent += OnMultiTouch;

        TutorialMode.SetMultiTouchTutorial();
        m_isMultiTouch = true;

        m_Panel = SingletonObject<UIManager>.Instance.OpenPopupTextPanel("multi_guide_goal");
        PostFormDataEventAnalysis("tutorial4");
    }
    public override void OnExit()
    {
        base.OnExit();
        // The handler is removed on exit so it does not outlive the step.
        SingletonObject<GameManager>.Instance.m_MultiTouchEvent -= OnMultiTouch;

        PostFormDataEventAnalysis("tutorial5");
        if (m_Panel)
        {
            m_Panel.Inactivated();
        }
        m_Panel = null;
    }

    public override bool Update(float dt)
    {
        // Completes once the flag is set and at least one goal has been scored.
        return m_isMultiTouch && (BaseMode.m_PlayerGoals > 0);
    }

    private void OnMultiTouch()
    {
        m_isMultiTouch = true;
    }

}

public class Tutorial_Crash : BaseTutorialStep
{
    private Player m_OtherPlayer;
    private PopupBase m_Panel;
    public Tutorial_Crash()
    {
    }

    public override void OnEnter()
    {
        if (m_isSuccess) return;
        base.OnEnter();

        SingletonObject<GameManager>.Instance.PushChangeFlowStateJob(this, FlowState.TUTORIAL_NEXT_TURN);
        TutorialMode.SetCrashTutorial();
        m_OtherPlayer = TutorialMode.m_OtherPlayer;

        m_Panel = SingletonObject<UIManager>.Instance.OpenPopupTextPanel("crash_cookie");
        PostFormDataEventAnalysis("tutorial6");
    }
    public override void OnExit()
    {
        base.OnExit();
        PostFormDataEventAnalysis("tutorial7");
        if (m_Panel)
        {
            m_Panel.Inactivated();
        }
        m_Panel = null;
    }
    public override bool Update(float dt)
    {
        // Completes once the opponent has taken any hit. With Max_Stamina 100, a stamina of 100
        // keeps polling, and a stamina of 90 ends the step.
        return (m_OtherPlayer.Stamina != m_OtherPlayer.Max_Stamina);
    }
}
public class Tutorial_Skill : BaseTutorialStep
{
    private PopupBase m_Panel;
    public Tutorial_Skill()
    {
    }

    public override void OnEnter()
    {
        if (m_isSuccess) return;
        base.OnEnter();

        SingletonObject<GameManager>.Instance.PushChangeFlowStateJob(this, FlowState.TUTORIAL_NEXT_TURN);
        TutorialMode.SetCookieDieTutorial();
        m_Panel = SingletonObject<UIManager>.Instance.OpenPopupTextPanel("crash_cookie");
        PostFormDataEventAnalysis("tutorial8");
    }

    public override void OnExit()
    {
        base.OnExit();
        PostFormDataEventAnalysis("tutorial9");
        if (m_Panel)
        {
            m_Panel.Inactivated();
        }
        m_Panel = null;
    }
    public override bool Update(float dt)
    {
        // Completes when the opponent player is dead.
        return TutorialMode.m_OtherPlayer.isDead;
    }
}

public class Tutorial_Oven : BaseTutorialStep
{
    private OpenBoxPopupPanel m_Panel;
    private bool m_isOpen;
    public Tutorial_Oven()
    {
        // Only this step marks itself last. ShowSuccessPanel passes this flag to the panel.
        m_isLast = true;
    }

    /// <summary>
    /// There is no m_isSuccess guard and no base call here. Touch input is re-enabled because
    /// InGameTutorialEnd blocked it, and the box opens with the JSON stored by ReceiveOvenData.
    /// </summary>
    public override void OnEnter()
    { 
        SingletonObject<UIManager>.Instance.BlockTouchEvent(false);
        m_Panel = OpenBoxPopupPanel.OpenCommand(SingletonObject<TutorialManager>.Instance.m_oven_Json, 1);

        PostFormDataEventAnalysis("tutorial10");
    }
    /// <summary>
    /// Two phases. The panel must be seen active once, and then the step waits until it is
    /// inactive. For example, frame 1 sees it active and returns false; a later frame sees it
    /// closed and returns true.
    /// </summary>
    public override bool Update(float dt)
    {
        if (m_Panel == null)
            return false;
        if(m_Panel.gameObject.activeInHierarchy)
        {
            m_isOpen = true;
        }
        return (m_isOpen && !m_Panel.gameObject.activeInHierarchy);
    }
    public override void OnExit()
    {
        base.OnExit();
        SingletonObject<UIManager>.Instance.OpenPanel(UIKey.LobbyPanel);
        PostFormDataEventAnalysis("tutorial11");

        // ShowSuccessPanel reads m_CurStepClass, so it must be called while this step is still the
        // current one.
        SingletonObject<TutorialManager>.Instance.ShowSuccessPanel();

    }
   
}



public class TutorialManager : SingletonObject<TutorialManager>
{
    /// <summary>
    /// The manager's own type, cached for the reflection lookup in ExecuteMethod.
    /// </summary>
    private System.Type m_Type;
    private TutorialPanel m_Panel;
    private BaseTutorialStep m_CurStepClass;
    /// <summary>
    /// Index of the next entry to start; the running entry is at m_stepIndex - 1.
    /// </summary>
    public int m_stepIndex;
    private List<TutorialInfo> m_TutorialList;
    private TutorialInfo m_CurTutorial;
    /// <summary>
    /// Once set, StartNextStep, RequestNextStep and ReceiveOvenData all return immediately.
    /// </summary>
    private bool m_isSkip;
    public JSONNode m_oven_Json;
    

    private bool m_isTutorial;
    public bool isTutorial
    {
        get { return m_isTutorial; }
    }

    public TutorialManager() { }
    protected override void Awake()
    {
        base.Awake();
        m_Type = this.GetType();
        m_TutorialList = Singleton<DataManager>.Instance.TutorialList;
    }
    /// <summary>
    /// Must run before the first step. RequestShowPanel, ShowSuccessPanel and ReceiveOvenData rely
    /// on the panel it opens.
    /// </summary>
    public void Init()
    {
        m_Panel = SingletonObject<UIManager>.Instance.OpenPanel<TutorialPanel>(UIKey.TutorialPanel);
        m_isTutorial = true;
        m_isSkip = false;
        m_stepIndex = 0;
        m_oven_Json = null;
    }


    /// <summary>
    /// If no method matches key, nothing is invoked, but the tutorial still advances.
    /// InGameTutorialEnd is the one name that does not advance here; its own path moves on through
    /// OvenSkipTutorial or later data.
    /// </summary>
    public void ExecuteMethod(string key, params object[] arg)
    {   // 구현한 클래스의 메서드 실행
        MethodInfo info = m_Type.GetMethod(key, CustomBindingFlags.private_instance);
        if (info != null)
            info.Invoke(this, arg);

        if (key.CompareTo("InGameTutorialEnd") != 0)
        {
            StartNextStep();
        }
    }
    public void RequestShowPanel(Tutorial_Type type, string key)
    {
        if (m_Panel)
        {
            m_Panel.SetActive(true);
            m_Panel.RequestShow(type, key, global::TutorialPanel.StepInfoType.info);
        }
    }
    /// <summary>
    /// m_CurStepClass must be non-null whenever the panel exists.
    /// </summary>
    public void ShowSuccessPanel()
    {
        if(m_Panel)
        {
            m_Panel.SetActive(true);
            m_Panel.ShowSuccess(m_CurStepClass.m_isLast);
        }
    }
   

    /// <summary>
    /// The step stays current after it completes, so Update keeps returning true. The m_isSuccess
    /// check, which base OnExit sets, limits OnExit to one call per start.
    /// </summary>
    void Update()
    {
        if(m_CurStepClass != null && m_CurStepClass.Update(Time.deltaTime))
        {
            if(!m_CurStepClass.m_isSuccess)
                m_CurStepClass.OnExit();
        }
    }
    /// <summary>
    /// Clears the current step first, so a step from a method-only entry is not polled further.
    /// </summary>
    public void StartNextStep() // 다음단계 시작
    {
        if (m_isSkip) return;
        m_CurStepClass = null;

        // With 3 entries and m_stepIndex at 3, the tutorial ends and the lobby guide opens;
        // otherwise entry 3 would be read.
        if (m_TutorialList.Count <= m_stepIndex)
        {
            m_isTutorial = false;
            SingletonObject<UIManager>.Instance.OpenPanel(UIKey.Guide_lobby);
            return;
        }

        m_CurTutorial = m_TutorialList[m_stepIndex++];

        m_CurTutorial.OnStart();
        
    }

    public void AssignmentClass(BaseTutorialStep _class)
    {
        m_CurStepClass = _class;
        if (m_CurStepClass == null)
            return;

        m_CurStepClass.OnEnter();
    }


    /// <summary>
    /// Returns true to proceed. If the current step has not succeeded, it rewinds and returns
    /// false. For example, with m_stepIndex at 5 the running entry is 4; the index becomes 3, and
    /// StartNextStep runs entry 3 again.
    /// </summary>
    public bool RequestNextStep()
    {
        if (m_isSkip) return true;

        bool isNext = true;
        // 성공 실패 검사
        if(m_CurStepClass != null)
        {
            if(!m_CurStepClass.m_isSuccess)
            {
                m_stepIndex -= 2;
                StartNextStep();
                isNext = false;
            }
        }
        return isNext;
    }


    /// <summary>
    /// Has no direct caller here; it runs when an Execute_Method entry names it, like the other
    /// private methods below.
    /// </summary>
    void StartTutorialGame()
    {
        SingletonObject<UIManager>.Instance.HidePanel(UIKey.LobbyPanel);
        SingletonObject<UIManager>.Instance.HidePanel(UIKey.StadiumPanel);
        SingletonObject<UIManager>.Instance.HidePanel(UIKey.BGPanel);
    }

    void InGameTutorialEnd()
    {
        Debug.LogFormat("인게임 투토리얼 종료");
        SingletonObject<UIManager>.Instance.HidePanel(UIKey.ingame);
        SingletonObject<UIManager>.Instance.OpenPanel(UIKey.BGPanel);
        SingletonObject<UIManager>.Instance.BlockTouchEvent(true);
        // Outside tutorial accounts the result is reported to the network; otherwise the oven
        // steps are skipped locally.
        if(!AccountManager.isTutorial)
            Singleton<NetworkManager>.Instance.successTutorial(false);
        else
            OvenSkipTutorial();

		// 튜토리얼 성공 후 fx 로딩
		SingletonObject<SoundManager>.Instance.LoadResources();
		SingletonObject<SoundManager>.Instance.AddSoundFX("fx_game_goal_wonderful");
		SingletonObject<SoundManager>.Instance.AddSoundFX("fx_Cheer");
    }

    void EndTutorial()
    {
        Debug.LogFormat("오븐 투토리얼 종료");

        TutorialMode.TutorialEnd();
        SingletonObject<GameManager>.Instance.OnExitGameSceneEvent();
        // The singleton is destroyed last, after tutorial mode and the game scene have been
        // exited.
        DestroyInstance();
    }
    public void SkipTutorial()
    {
        Debug.LogFormat("투토리얼 스킵");
        m_isTutorial = false;
        // The skip flag makes any later StartNextStep, RequestNextStep or ReceiveOvenData call a
        // no-op.
        m_isSkip = true;
        TutorialMode.TutorialEnd();
        SingletonObject<GameManager>.Instance.OnExitGameSceneEvent();
        DestroyInstance();
    }

    public void ReceiveOvenData(JSONNode node)
    {
        if (m_isSkip) return;
        m_Panel.ResetInfoAnimation();

        // Stored for Tutorial_Oven.OnEnter, which the following StartNextStep is expected to
        // reach.
        m_oven_Json = node;

        StartNextStep();

    }
     void OvenSkipTutorial()
    {
        Debug.LogFormat("투토리얼 오븐 스킵");
        // Moves the index just past the entry keyed Tutorial_Oven. For example, starting at 5 with
        // that entry at 7, indices 5, 6 and 7 are checked and the loop leaves the index at 8, so
        // that entry is skipped.
        while(true)
        {
            if (m_TutorialList[m_stepIndex++].key.CompareTo("Tutorial_Oven") == 0)
                break;
        }
        SingletonObject<UIManager>.Instance.BlockTouchEvent(false);
        StartNextStep();
    }

}
