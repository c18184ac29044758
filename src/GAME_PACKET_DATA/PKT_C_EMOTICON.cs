/*
 * Sends and receives an emoticon as a single int type. Init encodes the type after the header.
 * MasterDecode reads it back and passes it to the chat popup's ReciveChat, and drops it when that
 * popup panel is not found.
 */
using GAME_COMMONHEADPACKET;
using GAME_PROTOCOL;
using UnityEngine;

namespace GAME_PACKET_DATA
{
    //   이모티콘
    public class PKT_C_EMOTICON : PACKET_BASE
    {
        public PKT_C_EMOTICON() : base(TCP_PACKET.C_EMOTICON) { }


        public PKT_C_EMOTICON Init(int emoticon_type)
        {
            EncodeTPacket();
            Encode(emoticon_type);
            return this;
        }

        public override void MasterDecode(byte[] buff)
        {
            base.MasterDecode( buff );

            int emoticon_type = (int)DecodeTint(buff);

            PopupChat chat = SingletonObject<UIManager>.Instance.GetPanel<PopupChat>(UIKey.popup_chatlist);
            if (chat)
            {
                chat.ReciveChat(emoticon_type);
            }
        }

    }
}
