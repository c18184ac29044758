/*
 * Opens the profile popup and fills it from result, or shows a user error notice when result holds
 * the text null.
 */
using UnityEngine;
using SimpleJSON;

public class GetProfileModule : BaseNetworkInterface
{
	public void Excute(JSONNode node)
	{
		ProfilePanel panel = UIManager.Instance.OpenPanel<ProfilePanel>( UIKey.popup_profile );
		if ( panel )
		{
            if (node["result"].Value != "null")
            {
                panel.SetProfileInfo(node["result"]);
            }
            else
            {
                UIManager.Instance.OpenNoticePopupPanel("STATUS_GET_USER_ERROR");
            }
		}
	}
}
