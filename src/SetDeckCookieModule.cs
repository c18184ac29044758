using UnityEngine;
using SimpleJSON;

public class SetDeckCookieModule : BaseNetworkInterface
{
    /// <param name="node">
    /// deck_num        = 현재 편집 centerDeck index
    /// formation_num   = 적용 포메이션
    /// c_ids           = 타입 배열
    /// next_deck_num   = 다음 센터덱으로 이동할 번호
    /// </param>
    public void Excute(JSONNode node)
    {
        int Deck_num = node["deck_num"].AsInt;
        int Formation_num = node["formation_num"].AsInt;
        string cIDs = node["c_ids"].Value;
        int next_deck_num = node["next_deck_num"].AsInt;

        // Deck numbers in the reply are 1-based; the local deck list is 0-based, so deck 1 is
        // index 0.
        UserDeck deck_user = AccountManager.GetDeck(Deck_num - 1);
        if (null != deck_user)
        {
            deck_user.SetFormation(Formation_num);
            deck_user.SetCookies(cIDs);
        }

        // Moves the current deck to next_deck_num, again shifted to 0-based.
        AccountManager.SetDeck(next_deck_num - 1);
        
		CookiePanel.UpdateFormationInfoCommand();
    }
}
