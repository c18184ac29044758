/*
 * Applies a formation change: deck_num is 1-based, so 3 picks deck index 2; a missing deck is
 * skipped but the formation info still refreshes.
 */
using UnityEngine;
using SimpleJSON;

public class ChangeFormationModule : BaseNetworkInterface
{
    public void Excute(JSONNode node)
    {
        int Deck_num = node["deck_num"].AsInt;
        int Formation_num = node["formation_num"].AsInt;

        UserDeck deck_user = AccountManager.GetDeck(Deck_num - 1);
        if (null != deck_user)
        {
            deck_user.SetFormation(Formation_num);
        }
                
        CookiePanel.UpdateFormationInfoCommand();
    }
}
