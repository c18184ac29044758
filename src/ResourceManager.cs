/*
 * Loads game assets and answers lookups for them. LoadAssets first queues Resources-folder loads
 * for atlases, then one download for each DataManager bundle whose name maps to a resource type. A
 * coroutine then runs the queue in order, one operation at a time. Each finished bundle is indexed
 * into DataManager.m_IndexingBundleDic by lowercase asset or sprite name, and the Load methods use
 * that index to find the bundle holding a requested asset. Initialize reads text data separately,
 * and several UI and prefab loaders read straight from Resources.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class ResourceManager : SingletonObject<ResourceManager>
{
	private int m_LoadingIdx;
	public float LoadingPercent()
	{
		// Reports 0 before anything has finished. Once the index reaches the list length,
		// including after the list is cleared at the end, it reports 1.
		if (m_LoadingIdx == 0 && !m_isLoadingSuccess)
			return 0f;

		if (m_LoadingIdx >= m_LoadingList.Count)
		{
			return 1f;
		}
		// Each operation counts as an equal share, plus the running one's own progress. With 4
		// operations, index 1 and the current one at 0.5, the result is 0.25 * 1.5 = 0.375.
		var c_percent = 1f / m_LoadingList.Count;
		return c_percent * (m_LoadingIdx + m_LoadingList[m_LoadingIdx].m_Percent);
	}

	private bool m_isLoadingSuccess = false;
	public bool isLoadingSuccess
	{
		get
		{
			return m_isLoadingSuccess;
		}
	}

	private List<LoadOperation> m_LoadingList = new List<LoadOperation>();

	public void Initialize()
	{
		// 텍스트는 따로 경로에서 가지고 온다 .01월 11일
		AssetBundleResources tmp = AssetBundleResourceDefines.Info[RESOURCETYPE.TEXT];

		// Path is split on ':' so that several Resources folders can feed the text table, and only
		// TextAssets are kept.
		string[] pathArr = tmp.Path.Split(':');
		Object[] objs = null;
		for (int j = 0; j < pathArr.Length; j++)
		{
			objs = Resources.LoadAll(pathArr[j]);

			for (int i = 0; i < objs.Length; i++)
			{
				TextAsset data = objs[i] as TextAsset;
				if (data != null)
				{
					// A later asset with the same name replaces the earlier one.
					if (false == DataManager.m_TextDic.ContainsKey(data.name))
					{
						DataManager.m_TextDic.Add(data.name, data);
					}
					else
					{
						DataManager.m_TextDic[data.name] = data;
					}
				}
			}
		}
		// 마지막으로 언어셋팅
		Singleton<DataManager>.Instance.OnBaseLanguageLoaded();
	}
	/// <summary>
	/// 에셋을 로딩한다.
	/// </summary>
	/// <param name="action"></param>
	public void LoadAssets(System.Action action = null)
	{
		LoadAssetBundleFromWWW(action);
	}
	/// <summary>
	/// 베이스 처리 (첫 시작 시 무조건 실행)
	/// 아틀라스만 이곳
	/// </summary>
	/// <param name="resource_type"></param>
	/// <param name="complete_action"></param>
	private void AppendBaseOperation(RESOURCETYPE resource_type, System.Action complete_action = null)
	{
		// One LoadResourceOperation is queued for each ':'-separated folder, all sharing the same
		// completion action. They run in queue order, ahead of any bundle queued later.
		AssetBundleResources loadInfo = AssetBundleResourceDefines.Info[resource_type];
		//읽어올 경로가 따로 있으므로, Path 사용.
		string[] pathArr = loadInfo.Path.Split(':');
		for(int i = 0; i < pathArr.Length; i++)
		{
			LoadOperation op = new LoadResourceOperation(pathArr[i], resource_type, complete_action);
			m_LoadingList.Add(op);
		}
	}

	public void IndexingAssetBundle(RESOURCETYPE res_type, AssetBundle bundle)
	{
		var m_BundleDic = DataManager.m_IndexingBundleDic;
		Dictionary<string, AssetBundle> dic = null;
		// The per-type table is created even for a null bundle, so the type is present in the
		// index afterwards.
		if (!m_BundleDic.TryGetValue(res_type, out dic))
		{
			dic = new Dictionary<string, AssetBundle>();
			m_BundleDic.Add(res_type, dic);
		}
		if (bundle == null)
		{
			return;
		}
		string[] prefab_names = bundle.GetAllAssetNames();
		for (int i = 0; i < prefab_names.Length; i++)
		{
			// Full asset paths are cut to bare names, so 'assets/fx/hit.prefab' becomes 'hit'.
			// That key is matched against the lower-cased name in LoadFromBundle.
			string prefab_name = Path.GetFileName(prefab_names[i]);
			prefab_name = prefab_name.Substring(0, prefab_name.LastIndexOf('.'));
			// When two bundles hold the same name, the first bundle indexed keeps it.
			if (!dic.ContainsKey(prefab_name)){
				dic.Add(prefab_name, bundle);
			}
		}
	}

	public void IndexingSprite(AssetBundle bundle)
	{
		Dictionary<string, AssetBundle> dic = null;
		if (!DataManager.m_IndexingBundleDic.TryGetValue(RESOURCETYPE.ATLAS, out dic))
		{
			dic = new Dictionary<string, AssetBundle>();
			DataManager.m_IndexingBundleDic.Add(RESOURCETYPE.ATLAS, dic);
		}
		if (bundle == null)
		{
			return;
		}
		// 번들에 있는 모든 에셋들.
		string[] prefab_names = bundle.GetAllAssetNames();
		for (int i = 0; i < prefab_names.Length; i++)
		{
			// Each asset is loaded to read its UIAtlas. Every sprite name in it then maps to this
			// bundle, and the first bundle wins on duplicates.
			GameObject go = bundle.LoadAsset(prefab_names[i]) as GameObject;
			UIAtlas atlas = go.GetComponent<UIAtlas>();
			if (atlas == null)
			{
				Debug.LogFormat("{0} is not UIAtlas", go.name);
				continue;
			}
			var list = atlas.spriteList;
			for (int j = 0; j < list.Count; j++)
			{
				if (!dic.ContainsKey(list[j].name))
				{
					dic.Add(list[j].name, bundle);
				}
			}
		}
	}

	/// <summary>
	/// Unlike the bundle overload, this records sprite name to atlas prefab name in m_AtlasDic, for
	/// atlases loaded from Resources.
	/// </summary>
	public void IndexingSprite(Object objects)
	{
		GameObject atlasPrefab = objects as GameObject;
		if (atlasPrefab == null)
		{
			return;
		}
		UIAtlas atlas = atlasPrefab.GetComponent<UIAtlas>();

		if (atlas == null)
		{
			Debug.LogFormat("{0} is not UIAtlas", atlasPrefab.name);
			return;
		}

		var list = atlas.spriteList;
		for (int j = 0; j < list.Count; j++)
		{
			if (!DataManager.m_AtlasDic.ContainsKey(list[j].name))
			{
				DataManager.m_AtlasDic.Add(list[j].name, atlasPrefab.name);
			}
		}
	}

	private IEnumerator LoadEnumerator(System.Action action)
	{
		float elapse = Time.time;

		for (int i = 0; i < m_LoadingList.Count; i++)
		{
			LoadOperation op = m_LoadingList[i];

			// Operations run strictly one after another: Load, then wait on isDone frame by frame,
			// then step DoAction one frame per step.
			op.Load();

			while (!op.isDone())
			{
				yield return null;
			}

			IEnumerator en = op.DoAction();
			while (en.MoveNext())
			{
				yield return null;
			}

			m_LoadingIdx++;

			yield return null;
		}

		// The list is emptied and the action invoked before m_isLoadingSuccess becomes true.
		m_LoadingList.Clear();

		if (action != null)
		{
			action.Invoke();
		}
		m_isLoadingSuccess = true;
	}

	//베이스 리소스
	private void InitializeBaseResource()
	{
		// "Atlas"
		AppendBaseOperation(RESOURCETYPE.ATLAS, null);
	}

	/// <summary>
	/// 리소스 폴더 데이터 읽어오기
	/// </summary>
	private void LoadResources(System.Action action)
	{
		Debug.LogFormat("<color=yellow>리소스에서 파일 로딩</color>");
		InitializeBaseResource();
		StartCoroutine(LoadEnumerator(action));
	}

	/// <summary>
	/// For each defined type, each ':'-separated bundle prefix is tested against the bundle name
	/// with Utility.NCompare. On a match, the path piece at the same index and the type are written
	/// into info, and the download operation later reads them.
	/// </summary>
	private bool MappingBundleName(BundleInfo info)
    {
		var c_BundleInfo = AssetBundleResourceDefines.Info;
		var e = c_BundleInfo.GetEnumerator();

		while (e.MoveNext())
		{
			var path = e.Current.Value.Bundle;
			string[] str = path.Split(':');
			for (int i = 0; i < str.Length; i++)
			{
				if (!Utility.NCompare(str[i], info.name))
				{
					continue;
				}
				else{
					string[] pathArr = e.Current.Value.Path.Split(':');
					info.path = pathArr[i];
					info.resource_type = e.Current.Key;
					return true;
				}
			}
		}
		return false;
    }

	/// <summary>
	/// 웹에서 파일 읽어오기
	/// </summary>
	public void LoadAssetBundleFromWWW(System.Action action)
	{
		Debug.LogFormat("<color=yellow>웹에서 번들 파일 로딩</color>");
		InitializeBaseResource();
		StartCoroutine(LoadAssetBundleFromWWWEnumerator(action));
	}

	private IEnumerator LoadAssetBundleFromWWWEnumerator(System.Action action)
	{
		// AssetBundleUrl is a format string whose {0} receives the platform name. Each bundle URL
		// is that base plus '/' and the bundle name.
		string BundleURL = string.Format(Singleton<NetworkManager>.Instance.AssetBundleUrl, EnvironmentOfAssetBundle.GetPlatformName());

		//<--- 리스트별로 번들 파일 가지고 오기 --->
		var bundledic = Singleton<DataManager>.Instance.Bundlenfo;
		var e = bundledic.GetEnumerator();

		while (e.MoveNext())
		{
			var info = e.Current.Value;
			// A bundle whose name matches no defined prefix is skipped and never downloaded.
			if (false == MappingBundleName(info))
			{
				continue;
			}

			string URL = string.Format("{0}/{1}", BundleURL, info.name);

			LoadOperation op = new LoadBundleFromWWWOperation(URL, info);
			m_LoadingList.Add(op);
			// Takes one frame per queued bundle. The runner starts only after the whole list is
			// built, and behind the atlas operations queued earlier.
			yield return null;
		}
		StartCoroutine(LoadEnumerator(action));
	}

	private void ApplyShader(GameObject obj)
	{
		if (obj == null)
		{
			return;
		}

		Renderer[] rens = obj.GetComponentsInChildren<Renderer>();
		if (rens == null)
		{
			return;
		}

		for (int i = 0; i < rens.Length; i++)
		{
			Material[] materials = rens[i].sharedMaterials;
			if (materials == null)
			{
				return;
			}

			for (int j = 0; j < materials.Length; j++)
			{
				if (materials[j] == null)
				{
					continue;
				}

				string shaderName = materials[j].shader.name;

				// Each material's shader is replaced by what Shader.Find returns for the same
				// name. These are shared materials, so the change reaches every object that uses
				// them.
				materials[j].shader = Shader.Find(shaderName);
			}
		}
	}

	private Object LoadFromBundle(string object_name, RESOURCETYPE res_type)
	{
		if (string.IsNullOrEmpty(object_name))
		{
			return null;
		}

		Dictionary<string, AssetBundle> dic = null;
		if (!DataManager.m_IndexingBundleDic.TryGetValue(res_type, out dic))
		{
			return null;
		}
		AssetBundle bundle = null;
		// The index is searched by lower-cased name, but LoadAsset uses the name as given, and the
		// loaded asset is renamed to it.
		if (!dic.TryGetValue(object_name.ToLower(), out bundle))
		{
			return null;
		}

		Object obj = bundle.LoadAsset(object_name);
		if (obj == null)
		{
			return null;
		}

		obj.name = object_name;
	   
		return obj;
	}

	private Object LoadAtlasFromBundle(string object_name, RESOURCETYPE res_type, AtlasType type)
	{
		if (string.IsNullOrEmpty(object_name))
		{
			return null;
		}

		Dictionary<string, AssetBundle> dic = null;
		if (!DataManager.m_IndexingBundleDic.TryGetValue(res_type, out dic))
		{
			return null;
		}
		AssetBundle bundle = null;
		if (!dic.TryGetValue(object_name.ToLower(), out bundle))
		{
			return null;
		}

		// The sprite name only selects the bundle. The asset actually loaded is the one named by
		// the AtlasType value.
		Object obj = bundle.LoadAsset(type.ToString());
		if (obj == null)
		{
			return null;
		}

		obj.name = object_name;

		return obj;
	}

	public Object LoadPrefab(string object_name)
	{
		return Resources.Load(string.Format("{0}/{1}", "Prefabs", object_name));
	}

	public AudioClip LoadBGM(string object_name)
	{
		return LoadFromBundle(object_name, RESOURCETYPE.SOUND_BGM) as AudioClip;
	}

	public AudioClip LoadSoundEffect(string sound_name)
	{
		return LoadFromBundle(sound_name, RESOURCETYPE.SOUND_EFFECT) as AudioClip;
	}

	public Object LoadFxEffect(string effect_name)
	{
		Object fx_obj = null;

		fx_obj = LoadFromBundle(effect_name, RESOURCETYPE.FX);

		if (fx_obj != null)
		{
		   ApplyShader(fx_obj as GameObject);
			return fx_obj;
		}
		return null;
	}

	/// <summary>
	/// 폰트
	/// </summary>
	public Object LoadFont(FontType fontType)
	{
		string fontName = Singleton<DataManager>.Instance.GetFontName(fontType);
		if (string.IsNullOrEmpty(fontName))
		{
			return null;
		}

		Object font = null;
		// Returns the UIFont component when the loaded object has one, and otherwise the raw
		// object.
		font = LoadFromBundle(fontName.ToLower(), RESOURCETYPE.FONT);

		if (font == null)
		{
			return null;
		}

		GameObject uiFontObj = font as GameObject;
		UIFont uiFont = uiFontObj.GetComponent<UIFont>();
		if (uiFont != null)
		{
			return uiFont;
		}

		return font;
	}

	public UIAtlas LoadAtlas(string sprite_name, UISprite sprite, AtlasType type)
	{
		Object atlas = null;
		atlas = LoadAtlasFromBundle(sprite_name, RESOURCETYPE.ATLAS, type);

		if (atlas != null)
		{
			GameObject ob = atlas as GameObject;
			UIAtlas ori = ob.GetComponent<UIAtlas>();
			if (ori != null)
			{
				// Assigns the atlas to the given sprite as a side effect of loading.
				sprite.atlas = ori;
			}
			return ori;
		}

		return null;
	}

	public SkeletonDataAsset LoadSkeletonDataAsset(string skeleton_name)
	{
		GameObject ske_obj = null;
		ske_obj = LoadFromBundle(skeleton_name, RESOURCETYPE.SPINE) as GameObject;

		if (ske_obj != null)
		{
			// Shaders are reapplied on the loaded prefab itself, and then the SkeletonAnimation's
			// data asset is returned.
			ApplyShader(ske_obj);

			SkeletonAnimation skeletonAnim = ske_obj.GetComponent<SkeletonAnimation>();

			return skeletonAnim.skeletonDataAsset;
		}
		return null;
	}

	public Object LoadUIItem(string itemName)
	{
		return Resources.Load(string.Format("UI/Item/{0}", itemName));
	}

	public List<Object> LoadAllUIEventItem()
	{
		List<Object> objList = new List<Object>();
		Object[] objArr = Resources.LoadAll("UI/EventItem");
		if (objArr != null)
		{
			for (int i = 0; i < objArr.Length; ++i)
			{
				objList.Add(objArr[i]);
			}
		}
		return objList;
	}

	public TextAsset LoadTextDataFromBundle(string name)
    {
		TextAsset text = LoadFromBundle(name, RESOURCETYPE.TEXT) as TextAsset;
        return text;
    }

	public TextAsset LoadTextDataFromResources(string name)
    {
		TextAsset text = null;
		// Reads only what Initialize stored, so a name that was never loaded gives null.
		DataManager.m_TextDic.TryGetValue(name, out text);
		return text;
	}

    public GameObject PrefabInstantiate(string object_name)
	{
		// Reads from the Resources 'Prefabs' folder, not from the bundle index.
		Object obj = LoadPrefab(object_name);
		GameObject clone = Instantiate(obj) as GameObject;
		clone.name = object_name;

		ApplyShader(clone);

		return clone;
	}

	public UICamera UICameraInstantiate()
	{
		GameObject ob = Instantiate(Resources.Load("UI/UI Root")) as GameObject;
		Utility.RemoveCloneByName(ob);
		return ob.GetComponentInChildren<UICamera>();
	}
	public GameObject UIPanelInstantiate(string panelName)
	{
		GameObject ob = null;
		ob = Instantiate(Resources.Load(string.Format("UI/Panel/{0}", panelName))) as GameObject;
		ob.name = panelName;
		return ob;
	}

	public GameObject UIItemInstantiate(string itemName)
	{
		GameObject ob = null;
		ob = Instantiate(Resources.Load(string.Format("UI/Item/{0}", itemName))) as GameObject;
		ob.name = itemName;
		return ob;
	}
	public T InstantiateObject<T>(Object ob) where T : Object
	{
		// Returns null when the copy is not of type T. GameObject copies also get their shaders
		// reapplied.
		T clone = Instantiate(ob) as T;

		if (null == clone)
		{
			return null;
		}
		Utility.RemoveCloneByName(clone);

		ApplyShader(clone as GameObject);

		return clone;
	}
}
