/*
 * Fills four labels with one event's title, content, term and remaining time, all taken from an
 * EventTab.
 */
using UnityEngine;

public class EventPanel : BaseMonoBehaviour {
    [SerializeField] private UILabel m_Title;
    [SerializeField] private UILabel m_Content;
    [SerializeField] private UILabel m_Term;
    [SerializeField] private UILabel m_RemainTime;

    public void SetInfo(EventTab eventPanel)
    {
        m_Title.text = eventPanel.Title;
        m_Content.text = eventPanel.Content;
        m_Term.text = eventPanel.Term;
        // The remaining time is formatted from the tab's m_RemainSec as it stands at this call and
        // is not refreshed here.
        m_RemainTime.text = string.Format("[FFFF7B]{0}[-] [FFFF7B]{1}[-]", Singleton<DataManager>.Instance.GetLanguage("last_time"), Utility.castDayRestLanguage(eventPanel.m_RemainSec, false));
    }
}
