/*
 * Calls a list of bool checks one per Invoke and moves to the next check only when the current one
 * returns true; a false result makes isExit true until Reset.
 */
using System;
using System.Collections.Generic;

public class CheckConditionFlowGroup : FlowGroup
{
    bool m_isNextStep;

    public CheckConditionFlowGroup(FlowState state, FlowState startState, List<Func<bool>> actionList)
        : base(actionList)
    {
        InitState(state, startState);
        m_isNextStep = true;
        m_Type = 2;
    }

    public override bool isNext()
    {
        return m_Index < m_CheckConditionList.Count;
    }

    public override bool isExit()
    {
        return (m_isNextStep == false) || (isNext() == false);
    }

    public override void Reset()
    {
        base.Reset();
        m_isNextStep = true;
    }


    public override void Invoke()
    {
        if (m_CheckConditionList.Count > 0 && m_Index < m_CheckConditionList.Count)
        {
            var step = m_CheckConditionList[m_Index];
            // A null entry keeps the previous result, so it is passed over only when the check
            // before it succeeded.
            if (step != null)
                m_isNextStep = step();

            if (m_isNextStep == true)
                m_Index++;
        }
    }
}
