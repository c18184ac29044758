/*
 * History row for a chat message, showing the text and the sender's name.
 */
using UnityEngine;

public class ClubChatting : ClubHistory {

	[SerializeField]
	private UILabel m_Title;
	[SerializeField]
	private UILabel m_SenderName;
	[SerializeField]
	private UILabel m_SenderAuthority;

	public override void UpdateItem(object item)
	{
		// The base call copies the history fields onto this row first.
		base.UpdateItem(item);
		var info = item as ClubHistoryInfo;
		if(info == null)
		{
			Debug.Log("cookieRequest 형식이 맞지 않습니다.");
		}
		m_Title.text = info.content;
		m_SenderName.text = info.senderNickname;
	}

}
