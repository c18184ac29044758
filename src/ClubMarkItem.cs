/*
 * Selectable club mark icon that stores its mark id and passes its own GameObject to PopupClubMark
 * when tapped.
 */
using UnityEngine;

public class ClubMarkItem : BaseMonoBehaviour {

	[SerializeField]
	private UISprite m_Mark;
	public int m_MarId;

	void Start()
	{
		UIEventListener.OnClickEvent(gameObject, PressMarkBtn);
	}

	public void SetInfo(int id, UIScrollView scroll)
	{
		m_MarId = id;
		m_Mark.spriteName = SpriteName.ClubMark(id);
		// Hands drags on the icon to the given scroll view, so the list can be dragged from the
		// icon too.
		var scroller = GetComponent<UIDragScrollView>();
		if(scroller)
			scroller.scrollView = scroll;
	}

	void PressMarkBtn(GameObject go)
	{
		PopupClubMark.CheckMarkCommand(gameObject);
	}
}
