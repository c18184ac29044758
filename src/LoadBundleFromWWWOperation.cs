/*
 * Downloads a bundle from a URL through Unity's cache, where the BundleInfo version decides
 * whether a cached copy is reused, then reuses the file-based indexing step. The base constructor
 * reads the resource type from info, so info must already be mapped to a type.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// 서버에서 번들 파일 읽어오기
/// </summary>
public class LoadBundleFromWWWOperation : LoadBundleFromFileOperation
{
	protected WWW m_Web;
	public BundleInfo m_BundleInfo;

	public LoadBundleFromWWWOperation(string path, BundleInfo info,System.Action complete_action = null)
		: base(path, info.resource_type, complete_action)
	{
		m_BundleInfo = info;
	}

	public override void Load()
	{
		Debug.LogFormat("LoadBundleFromWWWOperatin::Load@ {0}, {1}", m_Path, m_BundleInfo.version);
		// Only the first version seen for a bundle name is recorded; later loads of the same name
		// leave it as it is.
		if (false == DataManager.m_BundleVersion.ContainsKey(m_BundleInfo.name))
		{
			DataManager.m_BundleVersion.Add(m_BundleInfo.name, m_BundleInfo.version);
		}
	   
		m_Web = WWW.LoadFromCacheOrDownload(m_Path, m_BundleInfo.version);
	}

	public override bool isDone()
	{
		if (m_Web == null)
			return true;
		m_Percent = m_Web.progress;

		if (m_Web.isDone)
		{
			m_Bundle = m_Web.assetBundle;
		}
		return m_Web.isDone;
	}

	public override IEnumerator BaseEnumerator()
	{
		IEnumerator en = base.BaseEnumerator();
		while (en.MoveNext())
		{
			yield return null;
		}
		m_Web.Dispose();
	}
}
