/*
 * Reads the oven inventory response into AccountManager: the empty slot count, plus the opening
 * oven's index and remaining time when remain_time is present.
 */
using UnityEngine;
using SimpleJSON;

public class GetInventoryOvenModule : BaseNetworkInterface
{
	public virtual void Excute(JSONNode node)
	{
		// A response with one field or fewer is only logged as an error.
		if ( node.Count > 1 )
		{
            AccountManager.emptySlotCount = node["emptyCount"].AsInt;

            if (node["remain_time"] != null)
            {
                AccountManager.m_OpeningOvenIndex = node["opening_index"].AsInt;
                AccountManager.m_OpeningOvenTime = node["remain_time"].Aslong;
            }
        }
		else
		{
			Debug.LogError("리그 오븐을 가져올 수 없다!!!");
		}			
	}
}
