/*
 * Popup for a selected friend. It holds that user's index and offers a profile request and a match
 * button, whose state is set from outside through SetMatchState.
 */
using UnityEngine;


public class SelectFriendRanking : BaseMonoBehaviour {

    [HideInInspector]
    public string m_IdentifyCode;
    [HideInInspector]
    public ulong m_UserIdx;
    [HideInInspector]
    public string m_NickName;
    [SerializeField]
    private GameObject m_ProfileBtn;
    [SerializeField]
    private GameObject m_MatchingBtn;
    [SerializeField]
    private UISprite m_MatchSprite;
    [SerializeField]
    private BoxCollider m_MatchCollider;
    public GameObject m_Button;

    private bool m_IsMatch = false;

    void OnDisable()
    {
        // Because the index is cleared on hide, the match button reports failure until a new index
        // is set.
        m_UserIdx = 0;
    }
    void Start() {
        UIEventListener.OnClickEvent(m_ProfileBtn, OnPressProfile);
        UIEventListener.OnClickEvent(m_MatchingBtn, OnPressMatching);
    }

    public void endPanel() {
        SetActive(false);
    }

    public void SetMatchState(bool b) {
        // A true state dims the match sprite to 0.2 alpha, and the match button then does nothing
        // for another user.
        m_MatchSprite.alpha = b == false ? 1f : 0.2f;
        m_IsMatch = b;
    }

    private void OnPressMatching(GameObject go) {
        // A zero index or the player's own index shows the failure notice.
        if (m_UserIdx != 0 && m_UserIdx != AccountManager.user_idx) {
            if (m_IsMatch == false) {
                SingletonObject<UIManager>.Instance.OpenNoticePopupPanel("match_complete", null);
                endPanel();
            }

        } else {
            SingletonObject<UIManager>.Instance.OpenNoticePopupPanel("match_fail", null);
        }
    }

    void OnPressProfile(GameObject go) {
        if (m_UserIdx != ulong.MaxValue) {
            Singleton<NetworkManager>.Instance.getProfileInfo(m_UserIdx);
        }
        else {
            Debug.LogErrorFormat("<Error IdentifyCode가 없습니다.>");
        }
        SetActive(false);
    }
}
