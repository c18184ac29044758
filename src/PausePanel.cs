/*
 * Shows a loading panel. AddLoadingGauge fills the bar and percent label on a 0–100 scale. The
 * status label shows a login message when the world connection is down at open, and a wait message
 * once the bar is full.
 */
using UnityEngine;

public class PausePanel : BasePanel 
{
    [SerializeField] UIProgressBar m_LoadingBar;
    [SerializeField] UILabel m_Percent;
    [SerializeField] UILabel m_Label;
    [SerializeField] UISprite m_Dim;

    public override void ShowPanel(System.Action action)
    {
        base.ShowPanel(action);
        m_Percent.text = "0%";
        m_LoadingBar.value = 0f;
        if (Singleton<ClientMGR>.Instance.IsWorldConnected == false)
        {
            m_Label.SetActive(true);
            m_Label.text = Singleton<DataManager>.Instance.GetLanguage("tcp_login");
        }
        else
        {
            m_Label.SetActive(false);
        }
    }

    public void AddLoadingGauge(float gauge)
    {
        // gauge is in percent, so adding 25 twice gives a value of 0.5 and "50%". FloorToInt
        // truncates, so 0.999 shows "99%".
        m_LoadingBar.value += gauge / 100f;
        m_Percent.text = string.Format("{0}%", Mathf.FloorToInt(m_LoadingBar.value * 100f));

        if (1f <= m_LoadingBar.value)
        {
            m_Label.SetActive(true);
            m_Label.text = Singleton<DataManager>.Instance.GetLanguage("wait_connect");
        }
        else
        {
            m_Label.SetActive(false);
        }
    }
}
