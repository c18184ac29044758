/*
 * Displays one row of a ranking list. UpdateItem or SetRankInfo fills it from a RankInfo, and the
 * two SetmyRankInfo overloads fill the player's own row from a server JSON node or from another
 * row. setRankIcon shows the rank as a medal icon for 1–3, a number above 3, or "-" below 0.
 * setUpdown shows the movement arrow that getUpdown picks. m_preRank and m_preUpdown keep the last
 * rank and arrow between calls. Clicking the row moves the ranking panel's shared SelectRanker
 * popup beside it.
 */
using UnityEngine;
using System;


public class RankItem : BaseScrollItem {

    [HideInInspector]
    public int m_allUpdown;
    [HideInInspector]
    public int m_friendRank;
    [HideInInspector]
    public int m_friendUpdown;

    [SerializeField]
    private UILabel m_ItemName;
    public UILabel m_Label;
    [SerializeField]
    private UILabel m_Level;
    [SerializeField]
    private UILabel m_Point;
    [SerializeField]
    private UISprite m_Pic;
    [SerializeField]
    private UISprite m_Tropy;
    [SerializeField]
    public GameObject[] m_RankIcon;
    [SerializeField]
    public UILabel m_RankNum;
    [SerializeField]
    private UISprite m_Background;
    [SerializeField]
    private UISprite m_seasonMedal;
    [SerializeField]
    private GameObject[] m_UpDownIcon;

    public string m_IdentyfyCode { get; private set; }
    public ulong m_UserIdx { get; private set; }
    private int m_preRank;
    private int m_allRank;
    [HideInInspector]
    public int m_preUpdown;
    private int m_FriendPreLPoint = 0;

    [HideInInspector]
    public int m_profileId;
    [HideInInspector]
    public int m_GameCount;
    [HideInInspector]
    public int m_WinCount;
    [HideInInspector]
    public int m_LoseCount;
    [HideInInspector]
    public int m_PlayerLevel;
    [HideInInspector]
    public int m_PlayerPoint;

    private uint m_SeasonMedal;
    private string m_NickName;
    private ushort m_Profile_id;
    [HideInInspector]
    public int m_Rank;
    public GameObject m_ItemBtn;
    public bool m_isFriend = false;

    void Awake() {
        // Index 2 is the no-change arrow that getUpdown returns by default. A zero m_preRank keeps
        // getUpdown returning 2 until a real previous rank is stored.
        m_preUpdown = 2;
        m_preRank = 0;
    }

    void Start() {
        UIEventListener.OnClickEvent(m_ItemBtn, clickSelectBtn);
        UIEventListener.OnPressEvent(m_ItemBtn, pressSelectBtn);
    }

    public override void UpdateItem(object item) {
        var info = item as RankInfo;

        if (info == null) {
            Debug.LogError("타입이 맞지 않습니다.");
            return;
        }

        SetRankInfo(info);
        // Highlights the row only when its idx equals the signed-in user's idx.
        ChangeYellowBg(info.idx.CompareTo(AccountManager.user_idx) == 0);
    }

    private bool m_checkYellow = false;

    public void SetRankInfo(RankInfo info) {
        // A negative previous rank takes priority over the row being the player's own, so such a
        // row gets the first sprite even for the player.
        if(info.prevRank < 0) {
            m_Background.spriteName = "img_list1_bg";
        } else if(info.idx.CompareTo(AccountManager.user_idx) == 0) {
            m_Background.spriteName = "img_list3_bg";
        } else {
            m_Background.spriteName = "img_list2_bg";
        }

        m_ItemName.text = info.nickName;
        m_NickName = info.nickName;
        m_Level.text = info.level.ToString();
        m_Point.text = info.l_point.ToString();
        m_IdentyfyCode = info.identify_Code;
        m_UserIdx = info.idx;
        m_profileId = info.profileId;

        string seasonMedalName;
        m_seasonMedal.SetActive(Singleton<DataManager>.Instance.GetSeasonMedalName(info.season_medal, out seasonMedalName));
        m_seasonMedal.spriteName = seasonMedalName;


        ChangePicture((ushort)info.profileId);

        // 최초 한번만
        if (info.prevRank != 0) {
            // A nonzero prevRank only sets the arrow from info.Updown. A zero prevRank instead
            // stores the game counts, level, points and friend points, and leaves the arrow
            // unchanged.
            setUpdown(info.Updown);
        } else {
            m_preRank = info.prevRank;
            m_WinCount = info.winCount;
            m_LoseCount = info.loseCount;
            m_GameCount = info.gameCount;
            m_PlayerLevel = info.level;
            m_PlayerPoint = info.l_point;
            m_FriendPreLPoint = info.FriendPrev_l_point;
        }
        setRankIcon(info.prevRank);

        gameObject.SetActive(true);
    }

    public void SetmyRankInfo(SimpleJSON.JSONNode node) {
        // my_rank sets both the stored rank and the label. The setRankIcon call at the end then
        // hides the label for ranks 1–3, or shows "-" for a negative rank.
        m_Rank = node["my_rank"].AsInt;
        m_IdentyfyCode = AccountManager.identify_code;
        m_NickName = AccountManager.nick_name;
        m_UserIdx = AccountManager.user_idx;
        m_SeasonMedal = AccountManager.season_medal;

        m_ItemName.text = AccountManager.nick_name;
        m_Level.text = AccountManager.level.ToString();
        m_Point.text = AccountManager.point.ToString();
        m_RankNum.text = node["my_rank"].Value;

        string seasonMedalName;
        m_seasonMedal.SetActive(Singleton<DataManager>.Instance.GetSeasonMedalName(m_SeasonMedal, out seasonMedalName));
        m_seasonMedal.spriteName = seasonMedalName;

        m_Profile_id = AccountManager.cookie_id;
        ChangePicture(m_Profile_id);

        // 서버에서 주는값이 없을 수 있기 때문에
        if (node["my_updown"] != null) {
            setUpdown(node["my_updown"].AsInt);
        }
        setRankIcon(m_Rank);
    }

    public void SetmyRankInfo(RankItem item) {
        // Takes the rank, texts, medal, picture and arrow from the other row, but takes the code
        // and user index from AccountManager.
        m_Rank = item.m_Rank;
        m_IdentyfyCode = AccountManager.identify_code;
        m_ItemName.text = item.m_NickName;
        m_Level.text = item.m_Level.text;
        m_Point.text = item.m_Point.text;
        m_RankNum.text = m_Rank.ToString();
        m_UserIdx = AccountManager.user_idx;

        string seasonMedalName;
        m_seasonMedal.SetActive(Singleton<DataManager>.Instance.GetSeasonMedalName(item.m_SeasonMedal, out seasonMedalName));
        m_seasonMedal.spriteName = seasonMedalName;
        ChangePicture(item.m_Profile_id);

        setUpdown(item.m_preUpdown);
        setRankIcon(m_Rank);
    }

    public void setRankIcon(int rank) {
        // Expects at least three m_RankIcon entries. Rank 2 hides the number and shows
        // m_RankIcon[1], and rank 12 shows "12". Rank 0 hides the icons and leaves m_RankNum as it
        // was.
        for (int i = 0; i <  3; i++)
            m_RankIcon[i].SetActive(false);

        if (3 < rank) {
            m_RankNum.SetActive(true);
            m_RankNum.text = rank.ToString();
        } else if (0 < rank) {
            m_RankNum.SetActive(false);
            m_RankIcon[rank - 1].SetActive(true);
        } else if(rank < 0) {
            m_RankNum.SetActive(true);
            m_RankNum.text = "-";
        }
    }

    // 외부에서 사용할 함수
    public void ChangePicture(ushort cookie_id) {
        SpriteName.SetProfile(m_Pic, cookie_id);
    }

    public void ChangeUpdown(int curRank) {
        // getUpdown has to run before m_preRank is overwritten, because it measures the move
        // against the stored rank. The new rank then becomes the base for the next call.
        int updown = getUpdown(curRank);
        setUpdown(updown);
        m_preRank = curRank;
    }

    public void ChangeUpdown() {
        setUpdown(m_preUpdown);
    }

    public void setUpdown(int updown) {
        // A negative value only hides every arrow and keeps m_preUpdown. Any other value indexes
        // m_UpDownIcon, so it must be below that array's length.
        for (int i = 0; i < m_UpDownIcon.Length; i++) m_UpDownIcon[i].SetActive(false);

        if (updown < 0) return;

        m_UpDownIcon[updown].SetActive(true);
        m_preUpdown = updown;
    }

    public int getUpdown(int curRank) {
        int updown = 2;
        // Moving up means a smaller rank number. Previous 15 and current 3 give -12, so 3.
        // Previous 5 and current 8 give +3, so 1. An equal rank, or no stored rank, gives 2.
        if (m_preRank != 0) {
            int temp = curRank - m_preRank;
            if (temp < 0) {
                if (temp <= -10)
                    updown = 3;// 두단계이상 상승
                else
                    updown = 0; // 일단계 상승
            } else if (0 < temp) {
                if (10 <= temp)
                    updown = 4; // 두단계이상 하락
                else
                    updown = 1;
            }
        }
        return updown;
    }


    public void SelectAllRanking(int rank, int Updown) {
        setRankIcon(rank);
        setUpdown(Updown);
    }
    public void SelectFriendsRanking() {
        // m_friendRank and m_friendUpdown are public fields that are set from outside.
        setRankIcon(m_friendRank);
        setUpdown(m_friendUpdown);
    }

    public void ChangeYellowBg(bool flag) {

        // Changes the sprite only when the flag differs from the last call's. When the flag
        // repeats, a sprite set by SetRankInfo stays.
        if (m_checkYellow.CompareTo(flag) != 0) {
            if (flag) {
                m_Background.spriteName = "img_list3_bg";
            } else {
                m_Background.spriteName = "img_list2_bg";
            }
        }

        m_checkYellow = flag;
    }

    void pressSelectBtn(GameObject go, bool flag) {
        // Hides the shared popup on any press event, whatever the flag. clickSelectBtn then shows
        // it again.
        RankingPanel panel = SingletonObject<UIManager>.Instance.GetPanel<RankingPanel>(UIKey.popup_ranking);

        if (panel) {
            panel.m_SelectRanker.SetActive(false);
        }
    }

    void clickSelectBtn(GameObject go) {
        RankingPanel panel = SingletonObject<UIManager>.Instance.GetPanel<RankingPanel>(UIKey.popup_ranking);

        if (panel == null)
            return;

        panel.m_SelectRanker.SetActive(true);

        SelectRanker selectRanker = panel.m_SelectRanker;
        selectRanker.m_UserIdx = m_UserIdx;
        // The popup is a single object owned by the panel. It is placed 0.34 world units to the
        // right of this row.
        selectRanker.transform.position = transform.position + new Vector3(0.34f, 0f, 0f);
    }


}
