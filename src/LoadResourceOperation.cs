/*
 * Loads every object under one Resources folder synchronously in Load, then walks them in
 * BaseEnumerator to index atlas sprites and raise m_Percent.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// 리소스 폴더에 있는 파일 로딩
/// </summary>
public class LoadResourceOperation : LoadOperation
{
	protected bool m_isDone;

	protected Object[] m_ResourceObjs;

	public LoadResourceOperation(string path, RESOURCETYPE resource_type, System.Action complete_action = null) 
		: base(path, resource_type, complete_action)
	{

	}

	public override void Load()
	{
		m_ResourceObjs = Resources.LoadAll(m_Path);
		m_isDone = true;
	}

	public override bool isDone()
	{
		return m_isDone;
	}

	// 일단 폴더 전부 로딩
	public override IEnumerator BaseEnumerator()
	{
		float percent = 1f / m_ResourceObjs.Length;

		for (int i = 0; i < m_ResourceObjs.Length; i++)
		{
			var ob = m_ResourceObjs[i];
			// Each object adds 1/Length to the progress, so 45 objects step by about 0.022 each,
			// and the loop yields a frame at i = 0, 20 and 40.
			m_Percent += percent;
			// Only ATLAS objects are indexed; other types just advance the progress.
			switch (m_ResourceType)
			{
			case RESOURCETYPE.ATLAS:
				SingletonObject<ResourceManager>.Instance.IndexingSprite(ob);
				break;
			}

			// 프레임 보장
			if (i % 20 == 0)
			{
				yield return null;
			}
		}
	}
}
