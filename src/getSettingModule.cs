/*
 * Copies the country and language codes from the first response entry into SystemManager.
 */
using UnityEngine;
using SimpleJSON;

public class getSettingModule : BaseNetworkInterface
{
	public void Excute(JSONNode node)
	{
        SystemManager.Instance.CountryCode = node[0]["country_code"].Value;
        SystemManager.Instance.LanguageCode = node[0]["language_code"].Value;
    }
}
