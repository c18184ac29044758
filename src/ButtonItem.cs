/*
 * Button wrapper whose label shows a localized string for a language key.
 */
using UnityEngine;

public class ButtonItem : BaseMonoBehaviour {

	public UISprite bg
	{
		get{
			return m_BG;
		}
	}

	public enum ButtonColor{
		btn_yellow,
		btn_green,
		btn_red,
	}

	[SerializeField]
	private UILabel m_Label;
	[SerializeField]
	private UISprite m_BG;

	public void SetInfo(string languageKey){
		// If the key has no translation, the raw key is shown instead.
		if(Singleton<DataManager>.Instance.GetLanguage(languageKey) != null){
			m_Label.text = Singleton<DataManager>.Instance.GetLanguage(languageKey);
		}else{
			m_Label.text = languageKey;
		}
	}

}
