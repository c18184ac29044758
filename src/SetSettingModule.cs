/*
 * Runs only when the language popup asked for a scene reload. It reloads font, event and language
 * data, relabels the UILabelFont and UILocalize objects, updates the settings panel, then hides
 * the popup, resets the screen animation and clears garbage.
 */
using UnityEngine;
using SimpleJSON;

public class SetSettingModule : BaseNetworkInterface
{
	public void Excute(JSONNode node)
	{
        PopupLanguage popup = UIManager.Instance.GetPanel<PopupLanguage>(UIKey.popup_language);
        if (popup && popup.m_isReloadScene)
        {
            DataManager.Instance.SetFontFontNameData();
            PopupEvent.SetEventInfo(node["event"]);
            DataManager.Instance.SetLanguageData();
            // FindObjectsOfType returns active objects only, so inactive labels keep their old
            // text.
            UILabelFont[] array_label = Object.FindObjectsOfType<UILabelFont>();
            foreach (UILabelFont label in array_label)
            {
                if (label)
                {
                    label.ChangeLabel();
                }
            }
            Setting setting = UIManager.Instance.GetPanel<Setting>(UIKey.popup_setting);
            if (setting)
            {
                setting.SetGameCenter();
            }
            // The language is set before the UILocalize pass, so each OnLocalize uses the new
            // code.
            Localization.language = SystemManager.Instance.LanguageCode;
            UILocalize[] array = Object.FindObjectsOfType<UILocalize>();
            foreach (var item in array)
            {
                if (item)
                {
                    item.OnLocalize();
                }
            }

            UIManager.Instance.HidePanel(UIKey.popup_language);
            if (BaseMode.m_ScreenAniController != null)
            {
                BaseMode.m_ScreenAniController.ResetScreenAnimation();
            }
            SystemManager.GarbageClear();
        }
		
	}
}
