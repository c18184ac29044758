using UnityEngine;

/// <summary>
/// 예 / 아니오 형 팝업 패널.
/// </summary>
public class NoticeYesNoPopupPanel : PopupBase
{
	[SerializeField]
	private GameObject m_CancelBtn;

	System.Action m_CancelAction;

	protected override void Start ()
	{
		base.Start();
		
		UIEventListener.OnClickEvent(m_CancelBtn, PressCancelBtn);
	}
	
	public override void ShowPanel(System.Action action)
	{
		base.ShowPanel(action);

		// Every show resets the cancel action to BackEvent alone, so handlers added through
		// SetCancelEvent must be added again after ShowPanel.
		m_CancelAction =BackEvent;
	}

	public void SetCancelEvent(System.Action action)
	{
		m_CancelAction += action;
	}

	private void PressCancelBtn(GameObject go)
	{
		//취소시 추가 요청이 있다면 함수연결 후 이곳에 코드추가
		if (m_CancelAction != null)
		{
			// Clears the field during the call so a cancel triggered from inside the handler does
			// nothing, then restores it for the next press.
			System.Action temp = m_CancelAction;
			m_CancelAction = null;
			temp();
			m_CancelAction = temp;
		}
	}
}
