/*
 * Runs an in-game quick chat with a menu of emoticon and phrase buttons, a local bubble (P1) and
 * an incoming bubble (P2). Each bubble is shown for 1.5 seconds by a coroutine started by name. A
 * tap sends the button's position in m_ChatList through ClientMGR and shows it in P1. ReciveChat
 * shows an incoming id in P2. The static isIngameChat flag follows whether the menu is open.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PopupChat : PopupBase
{
    [SerializeField] GameObject m_ChatMenu;
    [SerializeField] GameObject m_CloseChat;
    [SerializeField] UISprite[] m_Emoticon;
    [SerializeField] UILabel[] m_Chat;
    [SerializeField] GameObject m_P1;
    [SerializeField] UISprite m_P1_anchor;
    [SerializeField] UILabel m_P1_Text;
    [SerializeField] UISprite m_P1_Pic;
    [SerializeField] UISpriteAnimation m_P1_PicAnim;
    [SerializeField] GameObject m_P2;
    [SerializeField] UISprite m_P2_anchor;
    [SerializeField] UILabel m_P2_Text;
    [SerializeField] UISprite m_P2_Pic;
    [SerializeField] UISpriteAnimation m_P2_PicAnim;
    /// <summary>
    /// Shared id space: a button's position in this list is the id sent and the id received, with
    /// ids 0–3 treated as emoticons.
    /// </summary>
    [SerializeField] List<GameObject> m_ChatList;
    public static bool isIngameChat = false;
    public int m_openType;
    public static class eOpenType { public const int UNDER = 0; }

    void OnDisable()
    {
        // Hides both bubbles and the menu, so a bubble cut short by disabling does not reappear.
        m_P1.SetActive(false);
        m_P2.SetActive(false);
        m_ChatMenu.SetActive(false);
        isIngameChat = false;
    }

    protected override void Start()
    {
        base.Start();
        UIEventListener.OnClickEvent(m_CloseChat, PressChatCloseBtn);

        for (int i = 0; i < m_Emoticon.Length; ++i)
        {
            UIEventListener.OnClickEvent(m_Emoticon[i].gameObject, PressEmoticonBtn);
        }
        
        for (int i = 0; i < m_Chat.Length; ++i)
        {
            UIEventListener.OnClickEvent(m_Chat[i].gameObject, PressChatBtn);
        }
    }

    public override void ShowPanel(System.Action action)
    {
        base.ShowPanel(action);
    }

    void PressChatBtn(GameObject go)
    {        
        // Only one P1 bubble can show at a time. Phrase taps are sent only in multiplayer mode,
        // while emoticon taps are always sent.
        if (m_P1.activeInHierarchy) return;

        if (GameManager.m_GameMode == eGameMode.MULTI)
        {
            Singleton<ClientMGR>.Instance.Emoticon(FindChatIndex(go));
        }

        // Stopping and starting by name restarts the 1.5 second timer.
        StopCoroutine("ShowP1Chat");
        m_P1_anchor.width = 160;
        m_P1_anchor.height = 84;
		 string chatKey = go.GetComponent<UILabelFont>().m_StringKey;
         m_P1_Text.text = Singleton<DataManager>.Instance.GetLanguage(chatKey);
        m_P1_Text.SetActive(true);
        m_P1_Pic.SetActive(false);
        

        StartCoroutine("ShowP1Chat");
        m_ChatMenu.SetActive(false);
        isIngameChat = false;
    }

    void PressEmoticonBtn(GameObject go)
    {
        if (m_P1.activeInHierarchy == false)
        {
            int index = FindChatIndex(go);
            Singleton<ClientMGR>.Instance.Emoticon(index);

            StopCoroutine("ShowP1Chat");
            m_P1_anchor.width = 160;
            m_P1_anchor.height = 130;
            string name = go.GetComponent<UISprite>().spriteName;
            m_P1_PicAnim.frameIndex = 1;
            m_P1_PicAnim.GetComponent<UISpriteAnimation>().namePrefix = SpriteName.EmoticonAnimation(name);
            m_P1_Pic.spriteName = name;
            m_P1_Pic.SetActive(true);
            m_P1_Text.SetActive(false);

            SingletonObject<SoundManager>.Instance.PlayFX(SoundName.EmoteSound(index));
            StartCoroutine("ShowP1Chat");
        }
        // Emoticon taps close the menu even when a bubble blocked the send. Phrase taps return
        // early and leave the menu open.
        m_ChatMenu.SetActive(false);
        isIngameChat = false;
    }

    /// <summary>
    /// Matches by object name. With no match it returns m_ChatList.Count.
    /// </summary>
    int FindChatIndex(GameObject chat)
    {
        int i = 0;
        for (; i < m_ChatList.Count; ++i)
        {
            if (m_ChatList[i].name.CompareTo(chat.name) == 0) break;
        }
        return i;
    }

    public void ReciveChat(int chat_id)
    {
        StopCoroutine("ShowP2Chat");
        // Ids below 4 show an animated emoticon sprite. Higher ids show the phrase from the
        // button's UILabelFont key.
        if (chat_id < 4)
        {
            string sound = SoundName.EmoteSound(chat_id);
            string name = m_ChatList[chat_id].GetComponent<UISprite>().spriteName;
			SingletonObject<SoundManager>.Instance.PlayFX(sound);
            m_P2_anchor.width = 160;
            m_P2_anchor.height = 130;
            m_P2_PicAnim.frameIndex = 1;
            m_P2_PicAnim.GetComponent<UISpriteAnimation>().namePrefix = SpriteName.EmoticonAnimation(name);
            m_P2_Pic.spriteName = name;
            m_P2_Pic.SetActive(true);
            m_P2_Text.SetActive(false);
        }
        else
        {
            m_P2_anchor.width = 160;
            m_P2_anchor.height = 84;
            string chatKey = m_ChatList[chat_id].GetComponent<UILabelFont>().m_StringKey;
            m_P2_Text.text = Singleton<DataManager>.Instance.GetLanguage(chatKey);
            m_P2_Text.SetActive(true);
            m_P2_Pic.SetActive(false);
            
        }
        StartCoroutine("ShowP2Chat");
    }

    public void openChatMenu(int openType)
    {
        m_openType = openType;
        // Toggles the menu, and the flag takes the menu's new state.
        isIngameChat = !m_ChatMenu.activeSelf;
        m_ChatMenu.SetActive(!m_ChatMenu.activeSelf);
    }

    void PressChatCloseBtn(GameObject go)
    {
        m_ChatMenu.SetActive(false);
        isIngameChat = false;
    }

    IEnumerator ShowP1Chat()
    {
        m_P1.SetActive(true);
        yield return new WaitForSeconds(1.5f);
        m_P1.SetActive(false);
    }

    IEnumerator ShowP2Chat()
    {
        m_P2.SetActive(true);
        yield return new WaitForSeconds(1.5f);
        m_P2.SetActive(false);
    }
}
