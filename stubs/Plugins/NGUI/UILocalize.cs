// Stand-in for NGUI's UILocalize: puts the localized text of its key on the label or sprite beside it.
public class UILocalize : BaseMonoBehaviour
{
    public string key;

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
