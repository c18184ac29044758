/*
 * Confirms quitting: OK calls Application.Quit and Cancel reuses the base PressCloseBtn handler,
 * both wired in Start.
 */
using UnityEngine;

public class QuitPopupPanel : PopupBase
{
	[SerializeField]
	private GameObject m_OkBtn = null;

	[SerializeField]
	private GameObject m_CancelBtn = null;

    protected override void Start()
    {
        base.Start();

        UIEventListener.OnClickEvent(m_OkBtn, PressOKBtn);
        UIEventListener.OnClickEvent(m_CancelBtn, PressCloseBtn);
    }
	private void PressOKBtn(GameObject go)
    {
        // Unity ignores Application.Quit inside the editor.
        Application.Quit();
    }
}
