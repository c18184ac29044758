using System;
using System.Collections.Generic;

/// <summary>
/// >> 반복적인 실행에는 코루틴을 사용하지 말고 이 객체를 활용하시면 됩니다.
/// >> 연속된 실행은 내부에 m_StepList에 등록 해주면 됩니다.
/// </summary>
public class StepFlowGroup : FlowGroup
{
    /// <summary>
    /// The action list is held by reference, so later SetStepFlowGroup calls add to the caller's
    /// list.
    /// </summary>
    public StepFlowGroup(FlowState state, FlowState startState, List<Action> actionList)
        : base(actionList)
    {
        InitState(state, startState);
        m_Type = 1;
    }
    
    public override bool isNext()
    {
        return m_Index < m_StepList.Count;
    }

    public override bool isExit()
    {
        return m_EndFlow;
    }

    /// <summary>
    /// The index advances before the step runs, so a step that calls Reset starts over cleanly. A
    /// null step is skipped but still counts.
    /// </summary>
    public override void Invoke()
    {
        if (m_StepList.Count > 0 && m_Index < m_StepList.Count)
        {
            var step = m_StepList[m_Index];
            m_Index++; 
            if (step != null)
                step();
        }
    }
}
