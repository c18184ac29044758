// Stand-in for NGUI's UILocalize: puts the localized text of its key on the label or sprite beside it.
public class UILocalize : BaseMonoBehaviour
{
    public string key;

    bool mStarted;

    // As NGUI: the text is put on at Start and again each time the object is enabled.
    void OnEnable()
    {
        if (mStarted)
        {
            OnLocalize();
        }
    }

    void Start()
    {
        mStarted = true;
        OnLocalize();
    }

    public void OnLocalize()
    {
        if (string.IsNullOrEmpty(key))
        {
            return;
        }
        string val = Localization.Get(key);
        UILabel label = GetComponent<UILabel>();
        if (label != null)
        {
            label.text = val;
            return;
        }
        UISprite sprite = GetComponent<UISprite>();
        if (sprite != null)
        {
            sprite.spriteName = val;
        }
    }
}
