/*
 * Applies the server's report of a cookie given to a club member. All fields are read first and
 * the loading popup is closed. The local account is then checked against the sender and the
 * receiver. Whichever side matches has its stored count of that cookie changed and the cookie
 * inventory panel refreshed if it is showing. The club panel's history is updated on every reply,
 * even when the local user is neither side.
 */
using UnityEngine;
using System;

namespace CLUB_PACKET_DATA
{
    public class PKT_S_CLUB_SUPPORT_COOKIE_ACK : GAME_COMMONHEADPACKET.PACKET_BASE
    {
        public PKT_S_CLUB_SUPPORT_COOKIE_ACK() : base(GAME_PROTOCOL.TCP_PACKET.S_CLUB_SUPPORT_COOKIE_ACK)
        {

        }

        public override void MasterDecode(byte[] buff)
        {
            base.MasterDecode(buff);

            ulong club_idx = DecodeTulong(buff);
            ulong send_user_idx = DecodeTulong(buff);
            String sendUserNickName = DecodeTstring(buff);
            int cookieID = DecodeTint(buff);
            int cookieLevel = DecodeTint(buff);
            int haveCnt = DecodeTint(buff);
            ulong recv_user_idx = DecodeTulong(buff);
            string recvUserNickName = DecodeTstring(buff);
            int expereancePoint = DecodeTint(buff);
            // The popup closes for every reply. The sender check comes first, so when both indexes
            // match the local user, only the sender branch runs.
            SingletonObject<UIManager>.Instance.InactivatePanel(UIKey.popup_loading);

            //구입자
            if (send_user_idx == AccountManager.user_idx)
            {
                var mine = AccountManager.GetUserCookieInfo((ushort)cookieID);
                if (mine != null)
                {
                    // The level 1 data is read only for its name key. The popup text is formatted
                    // with the receiver's nickname, the translated cookie name and the count 1.
                    var cookieInfo = Singleton<DataManager>.Instance.GetCookieData((ushort) cookieID, 1);
                    string content = Singleton<DataManager>.Instance.GetLanguage("support_cookie");
                    string name = Singleton<DataManager>.Instance.GetLanguage(cookieInfo.name);
                    SingletonObject<UIManager>.Instance.OpenPopupDialogPanel(string.Format(content, recvUserNickName, name, 1), null, true);
                    // The sender's local count grows by one here, while the receiver's count drops
                    // by one in the branch below.
                    mine.AddCount(1);

                    // 쿠키인벤토리 갯수 표시 갱신
                    CookiePanel cookiePanel = SingletonObject<UIManager>.Instance.GetPanel<CookiePanel>(UIKey.CookiePanel);
                    if (cookiePanel && cookiePanel.gameObject.activeInHierarchy)
                    {
                        cookiePanel.SetCookieCount(mine);
                    }
                }
            }
            //수령자
            else if (recv_user_idx == AccountManager.user_idx)
            {
                var mine = AccountManager.GetUserCookieInfo((ushort)cookieID);
                if (mine != null)
                {
                    mine.AddCount(-1);

                    // Only the receiver's club panel is given club_idx and the experience value.
                    ClubPanel panel = SingletonObject<UIManager>.Instance.GetPanel<ClubPanel>(UIKey.Club_Panel);
                    if (panel)
                    {
                        panel.GetSupportCookieGold(club_idx, expereancePoint);
                    }

                    // 쿠키인벤토리 갯수 표시 갱신
                    CookiePanel cookiePanel = SingletonObject<UIManager>.Instance.GetPanel<CookiePanel>(UIKey.CookiePanel);
                    if (cookiePanel && cookiePanel.gameObject.activeInHierarchy)
                    {
                        cookiePanel.SetCookieCount(mine);
                    }
                }

            }

            // haveCnt is narrowed to ushort before it is passed on with the cookie level.
            ClubPanel clubPanel = SingletonObject<UIManager>.Instance.GetPanel<ClubPanel>(UIKey.Club_Panel);
            if (clubPanel)
            {
                clubPanel.UpdateHistory(club_idx, (ushort)haveCnt, cookieLevel);
            }

        }

    }
}
