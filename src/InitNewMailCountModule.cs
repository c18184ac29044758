/*
 * Sets the stadium mission badge to the Missioncount value from the response.
 */
using UnityEngine;
using SimpleJSON;

public class InitNewMailCountModule : BaseNetworkInterface
{
	public void Excute(JSONNode node)
	{
        StadiumPanel.SetNewCountCommand((int)SocialNew.mission, node["Missioncount"].AsInt);
    }
}
