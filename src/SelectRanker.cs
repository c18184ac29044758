/*
 * RankItem moves this popup next to a clicked row and gives it that row's user index. Its profile
 * button requests the user's profile unless the index is ulong.MaxValue, then hides the popup.
 */
using UnityEngine;


public class SelectRanker : BaseMonoBehaviour {

    public string m_IdentifyCode;
    public ulong m_UserIdx;
    [SerializeField]
    private GameObject m_ProfileBtn;


	void Start() {
		UIEventListener.OnClickEvent(m_ProfileBtn, OnPressProfile);
	}

	public void endPanel() {
		SetActive(false);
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
