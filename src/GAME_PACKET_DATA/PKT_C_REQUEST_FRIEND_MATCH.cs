/*
 * Builds a friend match request. After the header it encodes the opponent account, then one string
 * that packs the type, club mark, profile, nickname, club name and medal id as key:value pairs
 * wrapped in braces.
 */
using GAME_COMMONHEADPACKET;
using GAME_PROTOCOL;
using SimpleJSON;
using UnityEngine;

namespace GAME_PACKET_DATA
{
    public class PKT_C_REQUEST_FRIEND_MATCH : PACKET_BASE
    {
        public PKT_C_REQUEST_FRIEND_MATCH() : base(TCP_PACKET.C_REQUEST_FRIEND_MATCH) { }

        //슈퍼매칭
        public PKT_C_REQUEST_FRIEND_MATCH Init( ulong account, int FriendType, int ClubMark, string profile_id, string nickName, string ClubName, uint medal_id)
        {
            EncodeTPacket();


            // 상대방 idx
            Encode(account);


            //슈퍼매칭
            EncodeTstring(string.Format("{0}type:{1},mark:{2},profile:{3},nickName:{4},clubName:{5},medal_id:{6}{7}", "{", FriendType, ClubMark, profile_id, nickName, ClubName, medal_id, "}"));
            
            // Building the request also starts the request animation on the social panel and sets
            // its state to Request, when that panel is found; for type 1 and mark 2 the sent text
            // begins {type:1,mark:2,.
            SocialPanel panel = SingletonObject<UIManager>.Instance.GetPanel<SocialPanel>( UIKey.SocialPanel );
            if (panel)
            {
                panel.StartRequestMatchingAni();
                panel.SetMatchState(SocialPanel.State.Request);
            }

            return this;
        }
    }
}
