/*
 * Popup with confirm and cancel buttons; confirming hides the lobby, the background and this
 * popup, then starts a local game at the player's grade.
 */
using UnityEngine;

public class SinglePlayPopupPanel : PopupBase 
{
	[SerializeField] 
	GameObject m_OkBtn = null;
	[SerializeField] 
	GameObject m_CancelBtn = null;

	protected override void Start()
	{
		base.Start();

		UIEventListener.OnClickEvent(m_OkBtn, PressOKBtn);
		// Cancel reuses the close handler from PopupBase.
		UIEventListener.OnClickEvent(m_CancelBtn, PressCloseBtn);
	}

	void PressOKBtn(GameObject go)
	{
		SingletonObject<UIManager>.Instance.HidePanel(UIKey.LobbyPanel);
		SingletonObject<UIManager>.Instance.HidePanel(UIKey.BGPanel);
		SingletonObject<UIManager>.Instance.HidePanel(UIKey.popup_single);
		SingletonObject<GameManager>.Instance.SetMode(eGameMode.LOCAL, AccountManager.grade);
	}
}
