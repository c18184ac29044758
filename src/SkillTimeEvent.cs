/*
 * Runs a callback once after a delay. Create makes a new GameObject carrying this component, Open
 * stores the callback and delay, and Update adds frame time until it exceeds the delay, then
 * invokes the callback and destroys the object.
 */
using UnityEngine;

public class SkillTimeEvent : MonoBehaviour
{
    UnityEngine.Events.UnityAction m_eventFunction ;
    UnityEngine.Events.UnityAction<int> m_eventFunctionWithParam;
    int m_ParamValue;
    float m_time = 0f;
    float m_maxTime = 2f;
    
    public static void Create(UnityEngine.Events.UnityAction _event , float _time)
    {
        GameObject eventObj = new GameObject();

        var eventObjScript = eventObj.AddComponent<SkillTimeEvent>();
        eventObjScript.Open(_event, _time);
    }

    public void Open(UnityEngine.Events.UnityAction _event ,float _time)
    {
        m_eventFunction = _event;
        m_maxTime = _time;
        m_time = 0f;
    }

    public static void Create(UnityEngine.Events.UnityAction<int> _event,int value ,float _time)
    {
        GameObject eventObj = new GameObject();

        var eventObjScript = eventObj.AddComponent<SkillTimeEvent>();
        eventObjScript.Open(_event, value,  _time);
    }

    public void Open(UnityEngine.Events.UnityAction<int> _event, int value , float _time)
    {
        m_eventFunctionWithParam = _event;
        m_maxTime = _time;
        m_ParamValue = value;

        m_time = 0f;
    }

    void Update()
    {
        m_time += Time.deltaTime;

        // The comparison is strict, so a delay of 0 still waits one frame; both callbacks run if
        // both were set through separate Open calls.
        if (m_time > m_maxTime)
        {
            if(null != m_eventFunction)
                m_eventFunction();

            if (null != m_eventFunctionWithParam)
                m_eventFunctionWithParam(m_ParamValue);


            // Destroying the host object ends the timer, so each callback fires at most once.
            GameObject.Destroy(this.gameObject);
        }

    }
}
