/*
 * Spreads the server's new-item counts over the badge counters of the gift box, stadium, social
 * and lobby panels.
 */
using UnityEngine;
using SimpleJSON;

public class GetNewMailCountModule : BaseNetworkInterface
{
	public void Excute(JSONNode node)
	{
        int maicount = node["Mailcount"].AsInt;
        int invenct = node["Inventorycount"].AsInt;

        PopupGiftbox.SetNewCountCommand((int)GiftBoxSpot.inventory, maicount);
        // Inventorycount goes to the mailbox spot and Mailcount to the inventory spot; the stadium
        // mail badge gets their sum.
        PopupGiftbox.SetNewCountCommand((int)GiftBoxSpot.mailbox, invenct);
        StadiumPanel.SetNewCountCommand((int)SocialNew.mail, maicount + invenct);
        StadiumPanel.SetNewCountCommand((int)SocialNew.event_present, node["Eventcount"].AsInt);

        int invitect = 0;
        SocialPanel social = UIManager.Instance.GetPanel<SocialPanel>(UIKey.SocialPanel);
        if (social)
        {
            // invitect is 1 only when the social panel exists and its match state is above zero;
            // it is added to the lobby badge.
            invitect = 0 < (int)social.GetMatchState() ? 1 : 0;
            social.SetInfoInviteClub(node["ClubInvite"]);
        }

        SocialPanel.SetNewCountCommand(0, invitect); 
        LobbyPanel.SetNewCountCommand(1, node["Friendcount"].AsInt + invitect + node["Clubcount"].AsInt);
    }
}
