/*
 * Lets the player choose the app language from buttons whose GameObject names act as keys. Awake
 * maps each button name to its child "select" marker. ShowPanel turns every marker off and lights
 * the one matching SystemManager's current LanguageCode. A click converts the button name to a
 * language code, writes it to SystemManager and saves it through DataManager. It then calls
 * NetworkManager's setSetting, sets m_isReloadScene and refreshes the settings panel if one is
 * open. Switch tables translate between button names, language codes and country codes.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Spine;

public class PopupLanguage : PopupBase
{
    [SerializeField]
    private GameObject m_closeBtn;

    [SerializeField]
    private GameObject[] m_languageBtn;


    /// <summary>
    /// Reset in Start and set to true after each language choice. It is public, so other classes
    /// can check it.
    /// </summary>
    public bool m_isReloadScene = false;

    private int m_CurLanguage;

    private string m_SelectBtnName;

    private Dictionary<string, GameObject> m_SelectStateDic;


    void Awake()
    {
        m_SelectStateDic = new Dictionary<string, GameObject>();

        for (int i = 0; i < m_languageBtn.Length; i++)
        {
            UIEventListener.OnClickEvent(m_languageBtn[i], LanguageButton);
            // Each button needs a child named "select"; without one, FindChild returns null and
            // the .gameObject access throws. Two buttons with the same name make Add throw.
            m_SelectStateDic.Add(m_languageBtn[i].name, m_languageBtn[i].transform.FindChild("select").gameObject);
        }
    }

    protected override void Start()
    {
        m_isReloadScene = false;

        base.Start();
    }

    public override void ShowPanel(Action action = null)
    {
        base.ShowPanel(action);
        setCurrentBtn();
    }

    private void PresscloseBtn(GameObject go)
    {
        EndPanel();
    }

    private void setCurrentBtn()
    {
        // Every marker is cleared first, so only the current language's marker stays lit.
        for (int i = 0;i < m_languageBtn.Length; i++)
        {
            m_SelectStateDic[m_languageBtn[i].name].SetActive(false);
        }

        // The indexer throws KeyNotFoundException if no button has the returned name. Every name
        // the mapping can return must therefore match a button in m_languageBtn.
        string btnName = getBtnNameFromLanguageCode(SingletonObject<SystemManager>.Instance.LanguageCode);
        m_SelectStateDic[btnName].SetActive(true);
    }

    void setLanguageAndCountry(string language, string country)
    {
        SingletonObject<SystemManager>.Instance.CountryCode = country;
        SingletonObject<SystemManager>.Instance.LanguageCode = language;   
    }

    private void LanguageButton(GameObject go)
    {
        // The clicked object's name is the key that all the mappings below work from.
        m_SelectBtnName = go.name;

        OkButton();
    }

    private void OkButton()
    {
        // Example: clicking btn_lang_brazil stores "PT", the same code as btn_lang_pt. The next
        // ShowPanel therefore lights btn_lang_pt, not btn_lang_brazil.
        setLanguage(m_SelectBtnName);


        /*푸쉬 알림 언어가 바뀌었음을 기록*/
        Singleton<NetworkManager>.Instance.setSetting(); 
        
        m_isReloadScene = true;

        // The settings panel is refreshed only when UIManager returns a live one.
        Setting settingPanel = SingletonObject<UIManager>.Instance.GetPanel<Setting>(UIKey.popup_setting);
        if (settingPanel)
        {
            settingPanel.UpdatePlatformBtn();
        }
    }

    /* 앱 언어 설정저장부 (앱 실제 구동언어 변환 부분) */
    private void setLanguage(string name)
    {

        // An unknown button name logs an error and yields an empty string. That empty string is
        // still assigned and saved.
        SingletonObject<SystemManager>.Instance.LanguageCode = getLanguageCodeFromBtnName(name);

        Singleton<DataManager>.Instance.Save(DataKey.LanguageCode, SingletonObject<SystemManager>.Instance.LanguageCode);
        
    }

    /* 앱의 로컬값을 카운트 코드로 적용 (실제 기준은 위에 국가 선택 버튼임) */
    private string getBtnNameFromCountryCode(string country_code)
    {
        string ret = string.Empty;
        switch (country_code)
        {
            case "US":
                ret = "btn_lang_us";
                break;
            case "CN": //중국은 번체, 간체로 구분해야 한다. * 현재 선택된 언어에 따라 다르게 리턴
                {
                    // Picks the simplified or traditional button from the current language code.
                    // With any other code, ret stays empty.
                    if (SingletonObject<SystemManager>.Instance.LanguageCode.CompareTo("CNS") == 0)
                    {
                        ret = "btn_lang_cns";
                    }
                    else if (SingletonObject<SystemManager>.Instance.LanguageCode.CompareTo("CNT") == 0)
                    {
                        ret = "btn_lang_cnt";
                    }
                }
                break;
            case "KR":
                ret = "btn_lang_ko";
                break;
            case "RU":
                ret = "btn_lang_ru";
                break;
            case "PT":
                ret = "btn_lang_pt";
                break;
            case "JP":
                ret = "btn_lang_jp";
                break;
            case "BR":
                ret = "btn_lang_brazil";

                break;
            default:
                Debug.LogError(string.Format("{0}는 없는 언어 입니다.", country_code));
                break;

        }

        return ret;
    }

    /* 앱의 로컬값이 비는것이나 리뉴얼 적용한 경우 우선적으로 실제 언어를 선택하도록 하며
       실제 언어가 바뀜에 따른 국가 코드 및 로컬값의 변화위험을 방지함*/
    private string getBtnNameFromLanguageCode(string language_code)
    {
        string ret = string.Empty;
        switch (language_code)
        {
            case "US":
                ret = "btn_lang_us";
                break;
            case "CNT":
                ret = "btn_lang_cnt";
                break;
            case "CNS":
                ret = "btn_lang_cns";
                break;
            case "KR":
                ret = "btn_lang_ko";
                break;
            // btn_lang_ru is stored as "RS" by getLanguageCodeFromBtnName. This case must keep
            // matching that code; "RU" appears only in the country tables.
            case "RS":
                ret = "btn_lang_ru";
                break;
            case "PT":
                ret = "btn_lang_pt";
                break;
            case "JP":
                ret = "btn_lang_jp";
                break;
            case "BR":
                ret = "btn_lang_brazil";// 브라질 포르투갈어
                break;
            // Any unlisted code, including the empty string saved after an unknown button, falls
            // back to the US button.
            default:
                ret = "btn_lang_us";
                Debug.LogError(string.Format("{0}는 없는 언어 입니다.", language_code));
                break;

        }

        return ret;
    }

    /*국가 코드 420 중 접근가능한 코드가 아니라 지금은 이용할수 없음*/
    private string getCountryCodeFromBtnName(string btnName)
    {
        // Covers many more buttons than the language table. Both Chinese buttons give "CN", and
        // getBtnNameFromCountryCode then consults LanguageCode to choose between them.
        string ret = string.Empty;
        switch (btnName)
        {
            case "btn_lang_us":
                ret = "US";
                break;
            case "btn_lang_cns":
                ret = "CN";
                break;
            case "btn_lang_cnt":
                ret = "CN";
                break;
            case "btn_lang_ko":
                ret = "KR";
                break;
            case "btn_lang_ru":
                ret = "RU";
                break;
            case "btn_lang_pt":
                ret = "PT";
                break;
            case "btn_lang_jp":
                ret = "JP";
                break;
            case "btn_lang_ar":
                ret = "AR";
                break;
            case "btn_lang_au":
                ret = "AU";
                break;
            case "btn_lang_ca":
                ret = "CA";
                break;
            case "btn_lang_col":
                ret = "CO";
                break;
            case "btn_lang_czec":
                ret = "CZ";
                break;
            case "btn_lang_den":
                ret = "DK";
                break;
            case "btn_lang_fran":
                ret = "FR";
                break;
            case "btn_lang_germ":
                ret = "DE";
                break;
            case "btn_lang_indi":
                ret = "IN";
                break;
            case "btn_lang_indon":
                ret = "ID";
                break;
            case "btn_lang_iran":
                ret = "IR";
                break;
            case "btn_lang_iraq":
                ret = "IQ";
                break;
            case "btn_lang_italy":
                ret = "IT";
                break;
            case "btn_lang_saudi":
                ret = "SA";
                break;
            case "btn_lang_south_afri":
                ret = "ZA";
                break;
            case "btn_lang_spa":
                ret = "ES";
                break;
            case "btn_lang_tur":
                ret = "TR";
                break;
            case "btn_lang_britain":
                ret = "GB";
                break;
            case "btn_lang_mex":
                ret = "MX";
                break;
            case "btn_lang_nether":
                ret = "NL";
                break;
            case "btn_lang_nigeria":
                ret = "NG";
                break;
            case "btn_lang_brazil":
                ret = "BR"; // 브라질 포르투갈어
                break;
            default:
                Debug.LogError(string.Format("{0}는 없는 언어 입니다.", btnName));
                break;
        }

        return ret;
    }

    /* 서버에 언어 코드 기준이 없으므로 서버에서는 어쩰수 없이
      이렇게 에러 처리함....*/
    private string getLanguageCodeFromBtnName(string btnName)
    {
        string ret = string.Empty;
        switch (btnName)
        {
            case "btn_lang_cns":
                ret = "CNS";
                break;
            case "btn_lang_cnt":
                ret = "CNT";
                break;
            case "btn_lang_ko":
                ret = "KR";
                break;
            case "btn_lang_ru":
                ret = "RS";
                break;
            case "btn_lang_pt":
            // Both Portuguese buttons share "PT"; btn_lang_brazil has no language code of its own.
            case "btn_lang_brazil":
                ret = "PT";
             
                break;
            case "btn_lang_jp":
                ret = "JP";
                break;
            case "btn_lang_us":
                ret = "US";
                break;
            default:
                // Unlisted names log an error and return an empty string.
                Debug.LogError(string.Format("{0}는 없는 언어 입니다.", btnName));
                break;
        }

        return ret;
    }
}
