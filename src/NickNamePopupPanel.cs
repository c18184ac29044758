/*
 * Collects a nickname, validates its length and characters, and sends it once through
 * NetworkManager. Validation weights each character: Hangul syllables, Hanja and kana count 2, and
 * other characters count 1. The weighted total and the trimmed length must each be at most 14, and
 * the trimmed length must be at least 2. The static m_SendFlag blocks repeat sends until
 * SetSendFlag is called. While the panel is enabled, a coroutine lifts it when the touch keyboard
 * is visible.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 닉네임 팝업 패널.
/// </summary>
public class NickNamePopupPanel : PopupBase
{
	[SerializeField]
	private UIInput m_NickNameInput;

	[SerializeField]
	private GameObject m_OkBtn;

	/// <summary>
	/// Static, so it is shared by all instances. Start and SetSendFlag set it to true, and
	/// pressOKBtn sets it to false after a send.
	/// </summary>
	public static bool m_SendFlag;

	/// <summary>
	/// Tracks the enabled state and ends the virtualKeyboard loop once the panel is disabled.
	/// </summary>
	private bool flag;

	private void OnEnable()
	{
		flag = true;
	}

	private void OnDisable()
	{
		flag = false;
	}

	protected override void Start ()
	{
		base.Start();


		UIEventListener.OnClickEvent(m_OkBtn, pressOKBtn);
		m_SendFlag = true;
	}

	public override void ShowPanel(System.Action action)
	{
		base.ShowPanel(action);
		
		m_NickNameInput.defaultText = string.Format(DataManager.Instance.GetLanguage("between_length_text"), 2, 7);


		m_NickNameInput.value = string.Empty;

		StartCoroutine(virtualKeyboard());
	}

	private void pressOKBtn(GameObject go)
	{
		if (string.IsNullOrEmpty(m_NickNameInput.value.Trim()))
		{
			SystemManager.Instance.CallErrorMessage(ErrorType.STATUS_STRING_VALUE_IS_NULL);
			return;
		}

		char ch;
		// The weighted length is summed over the untrimmed value, so spaces fall into the else
		// branch and count 1 each.
		int ch_length = 0;
		for (int i = 0; i < m_NickNameInput.value.Length; ++i)
		{
			ch = m_NickNameInput.value[i];

			//자음, 모음은 체크 불가
			if (ch >= 0x3131 && ch <= 0x318E)
			{
				SystemManager.Instance.CallErrorMessage(ErrorType.STATUS_STRING_VALUE_IS_NULL); //제대로 된 문자가 아닙니다
				return;
			}
			//한글 가-힣
			else if (ch >= 0xAC00 && ch <= 0xD7A3)
			{
				ch_length += 2;
			}
			//한자 확장-A
			else if (ch >= 0x3400 && ch <= 0x4DBF)
			{
				ch_length += 2;
			}
			//한자 통합
			else if (ch >= 0x4E00 && ch <= 0x9FBF)
			{
				ch_length += 2;
			}
			//호환용 한자
			else if (ch >= 0xF900 && ch <= 0xFAFF)
			{
				ch_length += 2;
			}
			else if (ch >= 0x2E80 && ch <= 0x2EFF)
			{
				ch_length += 2;
			}
			else if (ch >= 0x20000 && ch <= 0x2A6DF)
			{
				ch_length += 2;
			}
			else if (ch >= 0x2F800 && ch <= 0x2FA1F)
			{
				ch_length += 2;
			}
			//영어
			else if (ch >= 0x61 && ch <= 0x7A || ch >= 0x41 && ch <= 0x5A)
			{
				ch_length += 1;
			}
			//숫자
			else if (ch >= 0x30 && ch <= 0x39)
			{
				ch_length += 1;
			}
			//2자리 문자
			else if (ch >= 0x3040 && ch <= 0x309F)
			{
				ch_length += 2;
			}
			else if (ch >= 0x30A0 && ch <= 0x30FF)
			{
				ch_length += 2;
			}
			else if (ch >= 0x31F0 && ch <= 0x31FF)
			{
				ch_length += 2;
			}
			//모든 기타 문자는 1자리
			else
			{
				ch_length += 1;
			}
		}

		// Example: seven Hangul syllables give 14 and pass; eight give 16 and are rejected.
		// Fourteen Latin letters give 14 and pass.
		if (14 < m_NickNameInput.value.Trim().Length || 14 < ch_length)
		{
			SystemManager.Instance.CallErrorMessage(ErrorType.STATUS_STRING_VALUE_IS_TOO_LONG);
			return;
		}

		// A value such as "a" passes the weighted checks but fails here with the localized
		// too-short notice.
		if (m_NickNameInput.value.Trim().Length < 2)
		{
			UIManager.Instance.OpenNoticePopupPanel(string.Format(DataManager.Instance.GetLanguage("too_short_text"), DataManager.Instance.GetLanguage("nick_name")));
			return;
		}

		if (m_SendFlag)
		{
			SendNickName();
			m_SendFlag = false;
		}
	}
	
	public static void SetSendFlag()
	{
		m_SendFlag = true;
	}

	public void SendNickName()
	{
		NetworkManager.Instance.setNickName(
			AlvaraManager.Instance.m_AlvaraUserId,
			AlvaraManager.Instance.m_LoginType,
			m_NickNameInput.value);
	}


	IEnumerator virtualKeyboard()
	{
		// Waiting one frame before the first check lets the keyboard opened by the cleared input
		// update its visibility.
		yield return null;

		while (flag)
		{
			if (TouchScreenKeyboard.visible)
			{
				// While the keyboard shows, the panel is raised 300 units; otherwise it is put
				// back at its local origin each frame.
				transform.localPosition = Vector3.up * 300f;
			}
			else
			{
				transform.localPosition = Vector3.zero;

			}
			yield return null;
		}
	}
}
