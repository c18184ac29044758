/*
 * Builds the reply to a friend match invitation. It encodes the friend account, the error code and
 * the accept flag in that order, which differs from the parameter order.
 */
using GAME_COMMONHEADPACKET;
using GAME_PROTOCOL;
using UnityEngine;

namespace GAME_PACKET_DATA
{
    public class PKT_C_RESPONSE_FRIEND_MATCH : PACKET_BASE
    {
        public PKT_C_RESPONSE_FRIEND_MATCH() : base( TCP_PACKET.C_RESPONSE_FRIEND_MATCH ) { }

        public PKT_C_RESPONSE_FRIEND_MATCH Init( bool isResult, int err, ulong friendAccount )
        {
            EncodeTPacket();


            Encode( friendAccount );
            Encode( err );
            Encode( isResult );

            // Building the reply also passes the accept flag to the social panel, when the panel
            // exists.
            SocialPanel panel = SingletonObject<UIManager>.Instance.GetPanel<SocialPanel>(UIKey.SocialPanel);
            if (panel)
                panel.CancelAcceptMatching( isResult );

            return this;
        }
    }
}
