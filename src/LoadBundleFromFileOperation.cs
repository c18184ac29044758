/*
 * Loads one asset bundle from a local file asynchronously, then registers its contents in the
 * ResourceManager lookup tables. The manager calls Load and polls isDone each frame until it
 * returns true. It then runs DoAction, which steps BaseEnumerator and fires the completion action.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// 폴더에 있는 번들 읽어오기. 
/// </summary>
public class LoadBundleFromFileOperation : LoadOperation
{
	protected AssetBundleCreateRequest m_Request;

	public AssetBundle m_Bundle;

	public LoadBundleFromFileOperation(string path, RESOURCETYPE resource_type, System.Action complete_action = null) 
		: base(path, resource_type, complete_action)
	{
		if (resource_type == RESOURCETYPE.TEXT)
		{
			// Text bundles always finish by applying language data, which replaces any completion
			// action passed in.
			m_CompleteAction = Singleton<DataManager>.Instance.SetLanguageData;
		}
	}

    public override void Load()
    {
        m_Request = AssetBundle.LoadFromFileAsync(m_Path);
    }

    public override bool isDone()
    {
		if (m_Request == null)
		{
			return true;
		}

		m_Percent = m_Request.progress;
        if (m_Request.isDone)
        {
            m_Bundle = m_Request.assetBundle;
        }
        return m_Request.isDone;
	}

	public override IEnumerator BaseEnumerator()
	{
		switch (m_ResourceType)
		{
		case RESOURCETYPE.ATLAS:
			SingletonObject<ResourceManager>.Instance.IndexingSprite(m_Bundle);
			break;
		default:
			SingletonObject<ResourceManager>.Instance.IndexingAssetBundle(m_ResourceType, m_Bundle);
			break;
		}

		yield break;
	}
}
