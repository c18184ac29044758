/*
 * Opens the store URL from the response with an http prefix, then quits the application.
 */
using UnityEngine;
using SimpleJSON;

public class GetStoreURLModule : BaseNetworkInterface
{
    public void Excute(JSONNode node)
    {
        string store_url = node["store_url"].Value;
		Application.OpenURL(string.Format("http://{0}", store_url));
		Application.Quit();
    }    
}
