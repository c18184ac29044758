/*
 * Tells the player an event present arrived, with the cancel button opening the mailbox, and
 * adjusts the new-item badges.
 */
using UnityEngine;
using SimpleJSON;

public class GetEventRewardModule : BaseNetworkInterface
{
	public void Excute(JSONNode node)
	{
        NoticeYesNoPopupPanel panel = UIManager.Instance.CreatePanel<NoticeYesNoPopupPanel>(UIKey.popup_notice_event);
		if(panel != null)
		{
			panel.SetText(DataManager.Instance.GetLanguage("get_present"));
			UIManager.Instance.OpenPanel(UIKey.popup_notice_event);
			panel.SetCancelEvent(OpenMailBox);

            //우편함에 포커스를 주기전에 아이템 개수를 직접 변경해줍니다. panel refresh때 실행됩니다.
            StadiumPanel.IncrementNewCountCommand((int)SocialNew.mail, 1);
            PopupGiftbox.IncrementNewCountCommand((int)GiftBoxSpot.inventory, 1);
            // One present moves from the event badge to the mail and inventory badges: each of
            // those goes up by one, the event badge down by one.
            StadiumPanel.IncrementNewCountCommand((int)SocialNew.event_present, -1);
            EventItem.ChangeButtonStateCommand();
        }
	}

	/// <summary>
	/// Opens the gift box on its mailbox view and hides the event popup.
	/// </summary>
	void OpenMailBox()
	{
		PopupGiftbox panel = UIManager.Instance.CreatePanel< PopupGiftbox >( UIKey.popup_giftbox );
		if ( panel )
		{
			panel.OpenMailBox();
			UIManager.Instance.HidePanel( UIKey.popup_Event );
		}
	}
}
