/*
 * Turns the server's AI match reply into an opponent profile and starts an AI game. MasterDecode
 * reads the opponent's profile fields, then exactly four slot/cookie/level triples; any other
 * count cancels matching. Slots 0 and 1 keep the server's cookies. Slots 2 and 3 may be swapped
 * for a random cookie from a random league's available list, avoiding duplicates. Each cookie's
 * level is then recomputed from local tables, a deck pattern is picked from the opponent level,
 * and the result is stored in BaseMode before the game manager switches to AI mode.
 */
using System;
using System.Collections.Generic;
using GAME_COMMONHEADPACKET;
using GAME_PROTOCOL;
using UnityEngine;
using UnityEngine.SceneManagement;


namespace GAME_PACKET_DATA
{
    public class PKT_S_AI_MATCH_ACK : PACKET_BASE
    {
        public PKT_S_AI_MATCH_ACK() : base(TCP_PACKET.S_AI_MATCH_ACK) { }

        public override void MasterDecode(byte[] buff)
        {
            base.MasterDecode(buff);
            #region get user inffo
            // Fields must be read in exactly this order. The rating is read as a uint and cast to
            // int, and later sets the upper bound for the random league pick.
            ulong OpponentUserIdx = DecodeTulong(buff);
            ushort OtherUserlevel = DecodeTushort(buff);
            int OtherUserrating = (int)DecodeTuint(buff);

            int OtherUsernLeagueId = DecodeTint(buff);
            string OtherUserszNickName = DecodeTstring(buff);
            int OtherUserleagueIdx = base.DecodeTint(buff);
            string OtherUserszProfileId = DecodeTstring(buff);
            uint OtherUserclubMark = DecodeTuint(buff);

            ulong OtherUserRecentLeaderboardId = DecodeTulong(buff);
            ushort OtherUserRecentLeaderboardOrder = DecodeTushort(buff);
            string OtherUserProfileBackGround = DecodeTstring(buff);
            int OtherUserMedalID = DecodeTint(buff);
            ulong OtherUserclub_idx = DecodeTulong(buff);
            #endregion 
            Debug.LogFormat("<b><color=yellow>상대 idx : {0}</color></b>", OpponentUserIdx);
            OtherGameUesrInfo OpponentInfo = new OtherGameUesrInfo(OpponentUserIdx
                                                        , OtherUserlevel
                                                        , OtherUserszNickName
                                                        , OtherUserMedalID
                                                        , OtherUserszProfileId
                                                        , OtherUserclubMark
                                                        , OtherUserleagueIdx
                                                        , OtherUserRecentLeaderboardId
                                                        , OtherUserRecentLeaderboardOrder
                                                        , OtherUserProfileBackGround);


            // Any count other than four aborts: matching is cancelled, and no opponent is stored
            // and no game is started.
            ushort CountHeorCookie = DecodeArrayCount(buff);
            if (CountHeorCookie != 4)
            {
                Debug.LogFormat("<b><color=yellow>AiObj Ai matching:: 쿠키 개수 오류 {0}, id {1}</color></b>", CountHeorCookie, OpponentUserIdx);
                Singleton< ClientMGR >.Instance.CancelMatching();
                return;
            }

            int repeatCount = 0;
            int slotNum = 0;
            ushort cookieId = 0, cookieLevel = 0;
            DataManager dataManager = Singleton<DataManager>.Instance;
            // Entries are placed by their slot number, not by read order. A slot outside 0 to 3
            // throws from the list indexer, and a repeated slot overwrites the earlier entry and
            // leaves another slot at 0.
            List<ushort> Heroes = new List<ushort> { 0, 0, 0, 0 };
            List<ushort> Levels = new List<ushort> { 0, 0, 0, 0 };
            for (int i = 0; i < CountHeorCookie; i++)
            {
                slotNum = DecodeTushort(buff);
                cookieId = DecodeTushort(buff);
                cookieLevel = DecodeTushort(buff);

                Heroes[slotNum] = cookieId;
                Levels[slotNum] = cookieLevel;
            }

            for (int i = 0; i < Heroes.Count; ++i)
            {
                cookieId = Heroes[i];
                cookieLevel = Levels[i];
                // This loop runs only for slots 2 and 3 and retries picks. Each pass takes a
                // league from 1 to the rating, since the int Random.Range excludes its maximum,
                // then a random available cookie from that league.
                while (2 <= i)
                {
                    int randomLeague = UnityEngine.Random.Range(1, OtherUserrating + 1);
                    league_grade_info league = Singleton<DataManager>.Instance.GetLeagueInfo(randomLeague);
                    int randomIdx = UnityEngine.Random.Range(0, league.available_cookie.Count);
                    ushort availableCookieId = (ushort)league.available_cookie[randomIdx]; //리그별 가용 쿠키
                    // Drawing cookie id 10 ends the search and keeps the server's cookie for this
                    // slot.
                    if (availableCookieId == 10)
                    {
                        break;
                    }


                    //중복된 쿠키일경우 쿠키를 다시뽑는다
                    //Heroes중에 availableCookieId가 있는지를 체크
                    if (Heroes.Contains(availableCookieId))
                    {
                        // repeatCount is shared by both slots and never reset. Once six duplicates
                        // have been drawn in total, any later duplicate at once keeps the server's
                        // cookie.
                        if (++repeatCount > 5)   //5번 동안 중복된 쿠키면 처음 들어온 쿠키로 셋팅
                            break;
                        continue;
                    }

                    cookieId = availableCookieId;
                    break;// 아니면 나간다
                }

                // The level is recalculated whenever cookie data exists, so the server's level
                // survives only when GetCookieData returns null.
                CookieInfo info = Singleton<DataManager>.Instance.GetCookieData(cookieId, 1);
                if (info != null)
                {
                    int aiMinLevel = dataManager.GetAILevelTable(AccountManager.point, info.rarity);
                    int aiMaxLevel = dataManager.GetCookieMaxLevel(info.rarity);

                    // The level is the AI minimum for the local player's points and rarity, plus 1
                    // half the time, capped at the rarity maximum; with minimum 4 and maximum 4, a
                    // roll of 5 becomes 4.
                    int newLevel = aiMinLevel + ((UnityEngine.Random.Range(0, 2) == 0) ? 1 : 0);
                    if (aiMaxLevel < newLevel)
                        newLevel = aiMaxLevel;

                    if (newLevel <= 0 || aiMaxLevel < newLevel)
                        newLevel = aiMinLevel;

                    cookieLevel = (ushort)newLevel;
                }

                OpponentInfo.SetUserCookieInfo(cookieId, cookieLevel, 0);
                // Writing the final id back lets the next slot's duplicate check see a substituted
                // cookie.
                Heroes[i] = cookieId;
            }

            int deck = 0;
            // Deck numbers use Random.Range's exclusive upper bound. Level 1 picks 1 or 2, level 2
            // picks 1 to 3, and any other level picks 1 to 3 or 5 to 6 with equal chance.
            switch (OtherUserlevel)
            {
                case 1:
                    deck = UnityEngine.Random.Range(1, 3);
                    break;
                case 2:
                    deck = UnityEngine.Random.Range(1, 4);
                    break;
                default:
                    bool isDefenceFirst = 0 != UnityEngine.Random.Range(0, 2);
                    if (isDefenceFirst)
                        deck = UnityEngine.Random.Range(1, 4);
                    else
                        deck = UnityEngine.Random.Range(5, 7);
                    break;
            }
            // The deck is built from the final cookie list, so it includes any substitutions made
            // above.
            OpponentInfo.CreateDeck(deck, Heroes);
            BaseMode.m_OtherUserInfo = OpponentInfo;

            // Marks the client as playing, then switches to AI mode with the opponent's rating.
            Singleton<ClientMGR>.Instance.m_isPlaying = true;
            SingletonObject<GameManager>.Instance.SetMode(eGameMode.AI, OtherUserrating);

            
        }

    }
}
