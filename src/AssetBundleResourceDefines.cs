/*
 * Maps each resource type to a pair of strings: a Resources-relative folder path and an asset
 * bundle name prefix. ResourceManager splits both fields on ':' and pairs the pieces by index, so
 * a type can list several folders and prefixes only if both lists line up.
 */
using System.Collections.Generic;


[System.Serializable]
public struct AssetBundleResources
{
	public string Path;
	public string Bundle;
	public AssetBundleResources(string _path, string _bundle)
	{
		Path = _path;
		Bundle = _bundle;
	}
}

public static class AssetBundleResourceDefines
{
	/// <summary>
	/// Filled once by the static constructor. Indexed reads such as Info[RESOURCETYPE.TEXT] throw
	/// KeyNotFoundException for a type that is not added below, and Add would throw on a repeated
	/// type.
	/// </summary>
	public static Dictionary<RESOURCETYPE, AssetBundleResources> Info;

	static AssetBundleResourceDefines()
	{
		Info = new Dictionary<RESOURCETYPE, AssetBundleResources>();

		Info.Add(RESOURCETYPE.FX, new AssetBundleResources("FX", "asset_fx_"));
		Info.Add(RESOURCETYPE.PREFAB, new AssetBundleResources("Prefabs", "asset_pf_"));
		Info.Add(RESOURCETYPE.SOUND_BGM, new AssetBundleResources("Sound/BGM", "asset_sd_b_"));
		Info.Add(RESOURCETYPE.SOUND_EFFECT, new AssetBundleResources("Sound/Effect", "asset_sd_e_"));
		Info.Add(RESOURCETYPE.SPINE, new AssetBundleResources("Spine", "asset_sp_"));
		Info.Add(RESOURCETYPE.TEXTURE, new AssetBundleResources("Texture", "asset_tx_"));
		Info.Add(RESOURCETYPE.FONT, new AssetBundleResources("Font", "asset_ft_"));
		Info.Add(RESOURCETYPE.ATLAS, new AssetBundleResources("Atlas", "asset_at_"));
		Info.Add(RESOURCETYPE.UI_PANEL, new AssetBundleResources("UI/Panel", "asset_ui_p_"));
		Info.Add(RESOURCETYPE.UI_ITEM, new AssetBundleResources("UI/Item", "asset_ui_i_"));
		Info.Add(RESOURCETYPE.UI_EVENTITEM, new AssetBundleResources("UI/EventItem", "asset_ui_e_"));
		Info.Add(RESOURCETYPE.TEXT, new AssetBundleResources("TextData", "asset_td_"));
	}
}
