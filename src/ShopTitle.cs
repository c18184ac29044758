/*
 * Sets the title label, and shows the subtitle label only when subtitle text is given, hiding it
 * when that text is null.
 */
using UnityEngine;

public class ShopTitle : BaseMonoBehaviour {
	[SerializeField]private UILabel m_TitleLabel;
	[SerializeField]private UILabel m_SubTitleLabel;

	public void SetText(string title_text, string sub_title_text = null)
	{
		m_TitleLabel.text = title_text;
		m_SubTitleLabel.SetActive(sub_title_text != null);
		m_SubTitleLabel.text = sub_title_text;
	}
}
