/*
 * Each time the object is enabled, applies the font of the configured type to the sibling UILabel
 * as a bitmap or TrueType font, then sets the label's text from the language table by key.
 */
using UnityEngine;

public class UILabelFont : MonoBehaviour {
	[SerializeField] private FontType m_FontType;
	[SerializeField] public string m_StringKey;

	void OnEnable()
	{
		ChangeLabel();
	}

	[ContextMenu("번역 업데이트")]
	public void ChangeLabel(){ ChangeLabel (null); }

	public void ChangeLabel(string key) {
		var label = GetComponent<UILabel>();
		if (label == null) { return; }
		var font = SingletonObject<ResourceManager>.Instance.LoadFont(m_FontType);
		if (font != null) {
			if (font is UIFont) {
				label.bitmapFont = (UIFont)font;
			}else {
				label.trueTypeFont = (Font)font;
			}
		}

		// A null or empty argument falls back to the serialized key, and if both are empty the
		// text is left unchanged.
		if(string.IsNullOrEmpty(key))
			key = m_StringKey;

		if(string.IsNullOrEmpty(key) == false)
			label.text = Singleton<DataManager>.Instance.GetLanguage(key);
	}
}
