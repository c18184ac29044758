// Stand-in for NGUI's Localization: the current language and text look-up in the game's language table.
public static class Localization
{
    static string mLanguage;

    public static string language
    {
        get { return mLanguage; }
        set { mLanguage = value; }
    }

    /// <summary>The text for key from the table the game's DataManager loaded (the key itself when missing).</summary>
    public static string Get(string key)
    {
        if (string.IsNullOrEmpty(key))
        {
            return key;
        }
        return Singleton<DataManager>.Instance.GetLanguage(key);
    }
}
