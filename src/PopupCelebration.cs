/*
 * Shows the season medal popup for the previous medal and rank. On an OK or mailbox tap it plays
 * "reward_medal" and flies the medal toward the stadium profile object. MoveMedal lerps toward
 * m_EndPos, which OnGUI keeps current if the profile moves vertically. Afterwards it opens the
 * gift box and requests mail if the mailbox button was used, clears the medal-notify flag and
 * closes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class PopupCelebration : PopupBase
{
	[SerializeField] GameObject m_Medal;
	[SerializeField] GameObject m_MedalEndEffect;
	[SerializeField] GameObject m_OKBtn;
	[SerializeField] GameObject m_MailBtn;
	[SerializeField] UISprite m_MedalSprite;
	[SerializeField] UILabel m_Content;
	[SerializeField] Animator m_Animation;

	Vector3 m_EndPos;
	GameObject m_Profile;
	float m_ProfilePos;

	void Start()
	{
		UIEventListener.OnClickEvent(m_OKBtn, PressOkBtn);
		UIEventListener.OnClickEvent(m_MailBtn, PressMailBoxBtn);
	}

	public override void ShowPanel(System.Action action)
    {
		base.ShowPanel(action);

		StadiumPanel stadiumPanel = SingletonObject<UIManager>.Instance.GetPanel<StadiumPanel>(UIKey.StadiumPanel);

		if (stadiumPanel)
		{
			// The flight target is taken only when StadiumPanel exists. Without it, m_Profile
			// stays null and MoveMedal keeps the medal at its start position.
			m_Profile = stadiumPanel.GetProfileObj();
			m_ProfilePos = m_Profile.transform.position.y;
		}

		string medalName;
        Singleton<DataManager>.Instance.GetSeasonMedalName(AccountManager.m_prevMedal, out medalName);
		m_MedalSprite.spriteName = medalName;
		m_Animation.StopPlayback();
		m_Content.text = string.Format(Singleton<DataManager>.Instance.GetLanguage("ranking_reach"), AccountManager.m_prevRank);
    }

	IEnumerator MoveMedal()
	{
		m_EndPos = Vector3.zero;
		Vector3 begin = Vector3.zero;
		float t = 0f;
		// t grows by 1/27 per frame, so it reaches 1 after 27 of the 60 frames. Vector3.Lerp
		// clamps t, so the medal holds at the target for the remaining frames.
		float deltaTime = 1f / 27f;
		int curFrame = 0;
		begin = m_Medal.transform.position;
		m_EndPos = m_Profile ? m_Profile.transform.position : begin;
		m_MedalEndEffect.transform.position = m_EndPos;

		while (curFrame < 60)
		{
			// m_EndPos is read on every frame, so target updates from OnGUI take effect
			// mid-flight.
			m_Medal.transform.position = Vector3.Lerp(begin, m_EndPos, t);
			m_MedalEndEffect.transform.position = Vector3.Lerp(begin, m_EndPos, t);

			t += deltaTime;
			++curFrame;
			yield return null;
		}

		yield return null;

		if (AccountManager.m_isPressGiftBoxBtn
			)
		{
			SingletonObject<UIManager>.Instance.CreatePanel<PopupGiftbox>(UIKey.popup_giftbox);
			Singleton<NetworkManager>.Instance.getMailList();
		}

		AccountManager.m_isNotifyMedal = false;
		EndPanel();
	}

	void OnGUI()
	{
		if (m_Profile)
		{
			if(m_ProfilePos != m_Profile.transform.position.y)
			{
				m_ProfilePos = m_Profile.transform.position.y;
				m_EndPos = m_Profile.transform.position;
			}
		}
	}

	public override void EndPanel()
	{
		// The start UI opens only when the close did not come from the mailbox button.
		if (AccountManager.m_isPressGiftBoxBtn == false)
		{
			SingletonObject<SystemManager>.Instance.OpenStartUI();
		}

		base.EndPanel();
    }

	void PressOkBtn(GameObject go)
	{
		m_Animation.Play("reward_medal");
		StartCoroutine(MoveMedal());
	}

	void PressMailBoxBtn(GameObject go)
	{
		m_Animation.Play("reward_medal");
		// Set before MoveMedal starts, so both MoveMedal and EndPanel see it.
		AccountManager.m_isPressGiftBoxBtn = true;
		StartCoroutine(MoveMedal());
	}
}
