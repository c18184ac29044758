/*
 * Lets the player choose a region from a grid of country items built from DataManager's country
 * list. SetInfo opens the panel and then marks the given region. ShowPanel creates one item per
 * country, places it in a four-column grid inside the scroll view and keys it by name. A click
 * moves the check mark to that item, records its name in m_SelectCountryName and closes the popup.
 * Two switch tables convert between button names and country codes.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class PopupRegion : PopupBase
{
    [SerializeField]
    private GameObject[] m_languageBtn;
    [SerializeField]
    private UIScrollView m_Scrollview;
    //로컬에 무엇을 저장해야 하는지 미정 이므로 public으로 정치
    public string m_SelectCountryName;

    private Country m_SelectCountry;
    private Dictionary<string, GameObject> m_SelectStateDic;

    private Dictionary<string, Country> m_countryList;
    void Awake()
    {
    }

    public void SetInfo(string region, Action func)
    {
        ShowPanel(func);
        // Set after ShowPanel, because that call rebuilds m_countryList, which CheckMark searches.
        m_SelectCountryName = region;
        setCurrentBtn(region);
    }

    public override void ShowPanel(Action action = null)
    {
        base.ShowPanel(action);

        string[] countryList = Singleton<DataManager>.Instance.m_CountryList;

        // Rebuilt on every ShowPanel. A country name listed twice makes Add throw.
        m_countryList = new Dictionary<string, Country>();
        for (int i = 0; i < countryList.Length; i++)
        {
            GameObject country = SingletonObject<UIManager>.Instance.InstantiateItem("country");
            Utility.RemoveCloneByName(country);

            Utility.MoveChildObject(m_Scrollview.transform, country.transform, true);
            country.SetActive(true);
            
            country.name =  countryList[i];
            // Four columns 150 apart, rows 150 apart. Index 5 lands in column 1, row 1, at x = -80
            // and y = -165.
            country.transform.localPosition = new Vector3(-230 + (i % 4) * 150, -15 -(i/4) * 150 , 0);

            country.GetComponent<UIDragScrollView>().scrollView = m_Scrollview;
            Country countryLn = country.GetComponent<Country>();

            if (countryLn)
                countryLn.SetInfo(countryList[i]);
            else
                Debug.LogError("국가에 country Script가 없음.");

            UIEventListener.OnClickEvent(country, OnPressCountry);
            m_countryList.Add(countryList[i], countryLn);
        }

        m_Scrollview.ResetPosition();
    }
    
    private void OnPressCountry(GameObject go)
    {
        CheckMark(go.name);
        EndPanel();
    }

    private void setCurrentBtn(string region)
    {
        CheckMark(region);
    }

    private void CheckMark(string countryName)
    {
        Country tempCountry = null;
        // An unknown name leaves the current mark and m_SelectCountryName unchanged.
        if (!m_countryList.TryGetValue(countryName, out tempCountry))
            return;

        // The previous item is unmarked before the new one is marked, so only one check mark
        // shows.
        if (m_SelectCountry)
            m_SelectCountry.SetCheckMark(false);


        m_SelectCountryName = countryName;
        tempCountry.SetCheckMark(true);
        m_SelectCountry = tempCountry;
        
    }

    /* 앱의 로컬값을 카운트 코드로 적용 (실제 기준은 위에 국가 선택 버튼임) */
    private string getBtnNameFromCountryCode(string country_code)
    {
        string ret = string.Empty;
        switch (country_code)
        {
            // Chooses the simplified or traditional button from the current language code. With
            // any other code, ret stays empty.
            case "CN": //중국은 번체, 간체로 구분해야 한다. * 현재 선택된 언어에 따라 다르게 리턴
                {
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
            case "ES":
                ret = "btn_lang_spa"; //쿠키 데이터에서 스페인어는 ES로만 클라에 잇다는 가정
                break;
            case "KR":
                ret = "btn_lang_ko";
                break;
            case "RU":
                ret = "btn_lang_ru";
                break;
            case "JP":
                ret = "btn_lang_jp";
                break;
            case "GB":
                ret = "btn_lang_britain";
                break;
            // "AA" maps to btn_lang_all, and getCountryCodeFromBtnName maps it back.
            case "AA":
                ret = "btn_lang_all";
                break;
            default:
                Debug.LogError(string.Format("{0}는 없는 언어 입니다.", country_code));
                break;

        }

        return ret;
    }

    /*국가 코드 420 중 접근가능한 코드가 아니라 지금은 이용할수 없음*/
    private string getCountryCodeFromBtnName(string btnName)
    {
        string ret = string.Empty;
        switch (btnName)
        {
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
            case "btn_lang_jp":
                ret = "JP";
                break;
            case "btn_lang_britain":
                ret = "GB";
                break;
            case "btn_lang_spa":
                ret = "ES";
                break;
            case "btn_lang_all":
                ret = "AA";
                break;
            default:
                Debug.LogError(string.Format("{0}는 없는 언어 입니다.", btnName));
                break;
        }

        return ret;
    }
}
