/*
 * Shows a titled explanation panel in one of two modes. OpenCreate fills the title with the
 * club-creation level requirement and the text with the creation explanation, while OpenJoin uses
 * the join level and the viewing explanation; both then show the panel.
 */
using UnityEngine;

public class ClubIntro : BasePanel
{
	[SerializeField]
	UILabel m_title;

	[SerializeField]
	UILabel m_content;


	public void OpenCreate()
	{
		m_title.text = string.Format(Singleton<DataManager>.Instance.GetLanguage("creat_level_requirement"), StaticData.club_create_level);
		m_content.text = string.Format(Singleton<DataManager>.Instance.GetLanguage("club_create_explanation"));

		ShowPanel(null);
	}

	public void OpenJoin()
	{
		m_title.text = string.Format(Singleton<DataManager>.Instance.GetLanguage("join_level_requirement"), StaticData.club_join_level);
		m_content.text = string.Format(Singleton<DataManager>.Instance.GetLanguage("club_view_explanation"));
		ShowPanel(null);
	}

	public override void ShowPanel(System.Action action)
	{
		base.ShowPanel(action);
	}
}
