/*
 * Receives the profile update response and takes no action on it.
 */
using UnityEngine;
using SimpleJSON;

public class SetProfileModule : BaseNetworkInterface
{
	public void Excute(JSONNode node)
	{
	}
}
