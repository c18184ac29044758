/*
 * Shows which cookie rarities the player's league grade requests, and how many of each. It then
 * borrows CookiePanel's cookie item grid and lays out only owned cookies of a requested rarity.
 * ShowPanel calls SetCookie after the base panel is shown. SetCookie reparents CookiePanel's
 * m_CookieParent under this popup's scroll view and fills that panel's m_ItemList slots. EndPanel
 * hands the container back through ResetCookieParent before the base close runs, so both panels
 * share the same item objects.
 */
using UnityEngine;
using System;
using SimpleJSON;
using System.Collections.Generic;
using System.Linq;

public class PopupRequestCookie : PopupBase
{
    [SerializeField]
    public UIScrollView m_ScrollView = null;

    [SerializeField]
    private UILabel m_RequestCountLabel = null;

    private List<UserCookieItem> m_CookieList = null;
    private GameObject m_CookieParent = null;

    /// <summary>
    /// Grid step per cell: slot index i sits at StartPos + (AddPos.x * (i % 4), AddPos.y * (i /
    /// 4)), so index 5 gives column 1, row 1, at (-79, -82).
    /// </summary>
    private readonly Vector2 AddPos = new Vector2(158f, -177f);
    private readonly Vector2 StartPos = new Vector2(-237f, 95f);

    protected override void Start()
    {
        base.Start();
        m_CookieList = new List<UserCookieItem>();
    }

    public override void ShowPanel(Action action)
    {
        base.ShowPanel(action);
        SetCookie();
    }

    private void SetCookie()
    {
        // Without a CookiePanel nothing is updated, not even the request label.
        CookiePanel panel = SingletonObject<UIManager>.Instance.GetPanel<CookiePanel>(UIKey.CookiePanel);
        if (panel == null)
            return;

        var dataManager = Singleton<DataManager>.Instance;
        var requestDic = dataManager.GetLeagueCookieRequest(AccountManager.grade);

        // Maps each rarity to whether it is requested; a rarity missing from the request data
        // reads as false later through TryGetValue.
        Dictionary<CookieRarity, bool> isRequestCookieDic = new Dictionary<CookieRarity, bool>();

        if (requestDic != null)
        {
            string countText = string.Empty;
            string rarityText = string.Empty;
            CookieRarity key;
            foreach (var item in requestDic)
            {
                key = (CookieRarity)item.Key;
                // A count of zero or less marks the rarity as not requested and adds nothing to
                // the label.
                if (item.Value <= 0)
                {
                    isRequestCookieDic.Add(key, false);
                }
                else
                {
                    isRequestCookieDic.Add(key, true);
                    rarityText = GetRarityBBcode(item.Key);
                    // Appends an NGUI colour-tagged entry "[colour]name[-] : count" followed by
                    // three spaces, using the hex colour from GetRarityBBcode.
                    countText = string.Format("{0}[{1}]{2}[-] : {3}   ", countText, rarityText, dataManager.GetLanguage(key.ToString()), item.Value);
                }
            }

            m_RequestCountLabel.text = countText;
            m_RequestCountLabel.SetActive(true);
        }
        else
        {
            m_RequestCountLabel.SetActive(false);
        }

        // The item container is built on demand the first time it is needed.
        if (panel.m_CookieParent == null)
        {
            panel.Create();
        }

        m_CookieParent = panel.m_CookieParent;
        Utility.MoveChildObject(m_ScrollView.transform, m_CookieParent.transform, true, true);
        m_CookieParent.transform.localPosition = Vector3.up * 325f;

        // Two consecutive orderby clauses become two stable OrderBy calls, so the final order is
        // by league_grade, with rarity breaking ties.
        var list = from cookie in AccountManager.CookieDictionary
                   orderby dataManager.GetCookieData(cookie.Value.id, 1).rarity
                   orderby dataManager.GetCookieData(cookie.Value.id, 1).league_grade
                   select cookie.Value;

        int index = 0;
        int x = 0;
        int y = 0;
        bool IsNotSell;
        CookieInfo cookieInfo;
        foreach(var cookie in list)
        {
            cookieInfo = dataManager.GetCookieData(cookie.id, 1);
            if (cookieInfo == null)
                continue;

            // A failed lookup leaves the flag false, so cookies of unlisted rarities are skipped;
            // despite its name, the flag means "requested".
            isRequestCookieDic.TryGetValue((CookieRarity)cookieInfo.rarity, out IsNotSell);
            if (!IsNotSell)
                continue;

            x = index % 4;
            y = index / 4;

            // The number of shown cookies must not exceed the number of slots in m_ItemList.
            panel.m_ItemList[index].SetActive(true);
            panel.m_ItemList[index].localPosition = StartPos + new Vector2(AddPos.x * x, AddPos.y * y);
            panel.m_ItemList[index].SetDrag(m_ScrollView);
            panel.m_ItemList[index].SetInfo(cookie);
            index = index + 1;
        }

        // Hides leftover slots from earlier, larger lists.
        for (int i = index; i < panel.m_ItemList.Count; i++)
        {
            panel.m_ItemList[i].SetActive(false);
        }
    }

    public override void EndPanel()
    {
        CookiePanel panel = SingletonObject<UIManager>.Instance.GetPanel<CookiePanel>(UIKey.CookiePanel);
        if (panel != null)
        {
            panel.ResetCookieParent(m_CookieParent);
        }

        base.EndPanel();
    }

    /// <summary>
    /// Rarities 1 to 4 get their own hex colour; any other value falls back to white.
    /// </summary>
    private string GetRarityBBcode(int rarity)
    {
        var result = "FFFFFF";

        switch (rarity)
        {
            case 1:
                result = "11B0FF";
                break;
            case 2:
                result = "FFCA58";
                break;
            case 3:
                result = "E82727";
                break;
            case 4:
                result = "B711FF";
                break;
            default:
                break;
        }

        return result;
    }
}
