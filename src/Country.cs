/*
 * A selectable country flag: SetInfo stores the code and shows its flag with the check hidden, and
 * Complete applies that code to SystemManager, saves it under DataKey.CountryCode and then calls
 * NetworkManager.setSetting.
 */
using UnityEngine;
public class Country : BaseMonoBehaviour
{
    [SerializeField]
    private UISprite m_Country;
    [SerializeField]
    private GameObject m_CheckMark;

    public string   m_CountryCode { get; private set; }

    public void SetInfo(string countryName)
    {
        m_CountryCode = countryName;
        m_Country.spriteName = SpriteName.Country(countryName);
        m_CheckMark.SetActive(false);
    }

    public void SetCheckMark(bool flag)
    {
        m_CheckMark.SetActive(flag);
    }

    public void Complete()
    {
        m_CheckMark.SetActive(false);
        SingletonObject<SystemManager>.Instance.CountryCode = m_CountryCode;
        Singleton<DataManager>.Instance.Save(DataKey.CountryCode, m_CountryCode);
        Singleton<NetworkManager>.Instance.setSetting();
    }
}
