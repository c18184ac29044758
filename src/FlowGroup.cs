/*
 * Base for stepwise flows: a subclass walks its list with m_Index, running one entry per Invoke
 * call and reporting progress through isNext and isExit. Reset rewinds to the first entry and
 * clears isEnd. The two subclasses set Type to 1 for plain steps and 2 for condition checks.
 */
using System.Collections.Generic;

public abstract class FlowGroup
{
    protected bool m_EndFlow;
    protected int m_Index;
    protected int m_Type;

    FlowState m_MyState;
    FlowState m_StartState;

    /// <summary>
    /// Only the list passed to the constructor is assigned and the other stays null, so entries can
    /// only be added with the matching Set...FlowGroup method.
    /// </summary>
    protected List<System.Action> m_StepList;
    protected List<System.Func<bool>> m_CheckConditionList;
    protected System.Action<bool> m_Init;
    protected bool m_PlayGameTime;

    public FlowGroup(List<System.Action> actionList)
    {
        m_StepList = actionList;
    }

    public FlowGroup(List<System.Func<bool>> actionList)
    {
        m_CheckConditionList = actionList;
    }

    public bool PlayGameTime
    {
        get { return m_PlayGameTime;}
        set { m_PlayGameTime = value; }
    }

    public bool isEnd
    {
        get { return m_EndFlow; }
        set { m_EndFlow = value; }
    }

    public int Type
    {
        get { return m_Type; }
    }

    public int Index
    {
        get { return m_Index; }
    }

    public FlowState State
    {
        get { return m_MyState; }
    }

    public FlowState StartState
    {
        get { return m_StartState; }
    }

    protected void InitState(FlowState state, FlowState startState)
    {
        m_MyState = state;
        m_StartState = startState;
    }

    /// <summary>
    /// Returns this so that adding entries can be chained.
    /// </summary>
    public FlowGroup SetStepFlowGroup(System.Action action)
    {
        m_StepList.Add(action);
        return this;
    }

    public FlowGroup SetCheckConditionFlowGroup(System.Func<bool> action)
    {
        m_CheckConditionList.Add(action);
        return this;
    }

    public FlowGroup SetInitFunc(System.Action<bool> action)
    {
        m_Init = action;
        return this;
    }

    public virtual void Reset()
    {
        m_Index = 0;
        m_EndFlow = false;
    }

    /// <summary>
    /// Passes turn unchanged to the callback given to SetInitFunc, and does nothing when none was
    /// set.
    /// </summary>
    public virtual void Init(bool turn) {
        if (m_Init != null)
            m_Init(turn);
    }

    public abstract void Invoke();

    public abstract bool isExit();

    public abstract bool isNext();
}
