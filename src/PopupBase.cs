/*
 * Popup panel that plays one sound when shown and another when ended. It sets its message and
 * OK-button text either directly or from a language key, and wires an optional close button to
 * EndPanel.
 */
using UnityEngine;
using System;

public class PopupBase : BasePanel {
	public GameObject m_CloseBtn;
	public UILabel m_label;
	public UILabel m_OkLabel;

	protected virtual void Start()
	{
		if (m_CloseBtn != null)
		{
			// The close button ends the popup unless a subclass overrides PressCloseBtn.
			UIEventListener.OnClickEvent(m_CloseBtn, PressCloseBtn);
		}
	}

	public override void ShowPanel (System.Action action)
	{
		base.ShowPanel (action);
		SingletonObject<SoundManager>.Instance.PlayFX("fx_lobby_popup");
	}
	public void SetText(string _text)
	{
		m_label.text = _text;
	}

	public void SetText(string _text, string okBtn_text)
	{
		m_label.text = _text;
		m_OkLabel.text = okBtn_text;
	}

	public void SetTextKey(string _key)
	{
		m_label.text = Singleton<DataManager>.Instance.GetLanguage(_key);
	}

	protected virtual void PressCloseBtn(GameObject go)
	{
		EndPanel();
	}

	public override void EndPanel()
	{
		SingletonObject<SoundManager>.Instance.PlayFX("fx_lobby_popup_down");
		base.EndPanel();
	}
}
