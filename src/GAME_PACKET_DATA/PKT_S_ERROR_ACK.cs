/*
 * Reads one int error code from the server, casts it to ErrorType and passes it to SystemManager
 * to show the matching error message.
 */
using UnityEngine;

namespace GAME_PACKET_DATA
{
    public class PKT_S_ERROR_ACK : GAME_COMMONHEADPACKET.PACKET_BASE
    {
        public PKT_S_ERROR_ACK() : base(GAME_PROTOCOL.TCP_PACKET.S_ERROR_ACK)
        {

        }

        public override void MasterDecode(byte[] buff)
        {
            base.MasterDecode(buff);

            int iRes = DecodeTint(buff);

            SingletonObject<SystemManager>.Instance.CallErrorMessage((ErrorType)iRes);


        }

    }
}
