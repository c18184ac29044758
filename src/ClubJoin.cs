/*
 * History row for a member joining or leaving, filling the localized message with the entry's
 * content.
 */
using UnityEngine;


public class ClubJoin : ClubHistory {

	[SerializeField]
	private UILabel m_Title;

	public override void UpdateItem(object item)
	{
		base.UpdateItem(item);
		var info = item as ClubHistoryInfo;
		if(info == null) {
			Debug.Log("ClubJoin 형식이 맞지 않습니다.");
			return;
		}
		// Type 1 uses the join text, and types 2 and 9 both use the quit text; any other type
		// leaves the previous title in place.
		if(info.contentType == 1){
			m_Title.text = string.Format(Singleton<DataManager>.Instance.GetLanguage("club_join"), info.content);
		}else if(info.contentType == 2){
			m_Title.text = string.Format(Singleton<DataManager>.Instance.GetLanguage("club_quit"), info.content);
		}else if(info.contentType == 9){
			m_Title.text = string.Format(Singleton<DataManager>.Instance.GetLanguage("club_quit"), info.content);
		}
	}
}
