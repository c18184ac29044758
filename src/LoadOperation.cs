/*
 * Base for queued loads. Load starts the work, isDone is polled until it returns true, and then
 * DoAction runs BaseEnumerator to completion.
 */
using System.Collections;
using UnityEngine;

public abstract class LoadOperation
{
	/// <summary>
	/// 자원형 별로 구분하여준다.
	/// </summary>
	public RESOURCETYPE m_ResourceType;
	/// 로딩 퍼센트를 업데이트 해줌
	public float m_Percent;
	/// <summary>
	/// 리소스 경로를 의미한다.
	/// </summary>
	public string m_Path = string.Empty;
	public System.Action m_CompleteAction;
    
	public LoadOperation(string path,RESOURCETYPE resource_type, System.Action complete_action = null)
	{
		m_Path = path;
		m_ResourceType = resource_type;
		m_CompleteAction = complete_action;
	}

	public IEnumerator DoAction()
	{
		IEnumerator en = BaseEnumerator();
		while (en.MoveNext())
		{
			yield return null;
		}
		// The completion action runs once, and only after every step of BaseEnumerator has been
		// advanced, one frame per step.
		if (m_CompleteAction != null)
		{
			m_CompleteAction.Invoke();
		}
	}
	public abstract IEnumerator BaseEnumerator();

	public abstract void Load();

	public abstract bool isDone();
}
