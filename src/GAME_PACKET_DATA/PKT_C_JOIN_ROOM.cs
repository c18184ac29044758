/*
 * Carries a multiplayer match from room entry to result. The client sends its access token and
 * room key to join. The server's join reply either confirms the join or resets room state. The
 * load reply describes the other player, builds that player's deck and switches GameManager into
 * MULTI mode. After the client reports loading done, the ready and start replies set points, time
 * and UI, and during play the indicator, shoot, replay and next-turn packets keep both sides in
 * step. The result packet clears room flags on ClientMGR and GameManager, builds the reward list
 * and queues the end-of-game flow state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


namespace GAME_PACKET_DATA
{
    public class PKT_C_JOIN_ROOM : GAME_COMMONHEADPACKET.PACKET_BASE
    {
        public PKT_C_JOIN_ROOM() : base(GAME_PROTOCOL.TCP_PACKET.C_JOIN_ROOM)

        {
        }

        /// <summary>
        /// Besides encoding, Init sets GameManager.m_isRejoinUI, so building the packet changes UI
        /// state before it is sent. Layout: packet id, access token string, room key string, then
        /// the rejoin bool.
        /// </summary>
        public PKT_C_JOIN_ROOM Init(bool is_rejoin)
        {
            EncodeTPacket();				// Packet ID 설정

            EncodeTstring(Singleton<NetworkManager>.Instance.AccessToken);
            EncodeTstring(Singleton<ClientMGR>.Instance.m_RoomKey);
            Encode(is_rejoin);
            GameManager.m_isRejoinUI = is_rejoin;
            Debug.LogFormat("<color=yellow>재입장 여부 is_rejoin : {0}, 룸키 {1}, ClientMgr.isRejoin {2} </color>", is_rejoin, Singleton<ClientMGR>.Instance.m_RoomKey, Singleton<ClientMGR>.Instance.isRejoin);

            return this;
        }

    }

    public class PKT_S_JOIN_ROOM_ACK : GAME_COMMONHEADPACKET.PACKET_BASE
    {
        public PKT_S_JOIN_ROOM_ACK() : base(GAME_PROTOCOL.TCP_PACKET.S_JOIN_ROOM_ACK)
        {

        }

        public override void MasterDecode(byte[] buff)
        {
            base.MasterDecode(buff);
            // The token comes first in the payload, so it is read before the result int.
            string  access_token = DecodeTstring(buff);
            int result = DecodeTint(buff);

            // Any result other than success or the tournament case below changes nothing here.
            if (result == (int)ServerRespons.RECV_SUCCESS)
            {
                GameManager.m_CheckGameResultPacket = false; //게임이 끝났는지 확인 했음.
            }
            else if(result == (int)ServerRespons.TORENAMENT_NOT_OPEN) //기간이 지나 토너먼트 거절 당함.
            {
                // On a closed tournament the client returns to the tournament main UI and clears
                // its rejoin, room key, opponent, sync and mode fields. The empty room key keeps
                // PKT_S_LOGIN_ACK from joining this room again. Relogin data and remaining time
                // are then fetched.
                SingletonObject<GameManager>.Instance.ReopenUI((int)UIType.TOUR_MAIN_UI);
                GameManager.m_isRejoinUI = false; // 게임인원,시간 ui는 미리 꺼질 수도 있음.
                BaseMode.m_DisconnectNetwork = false;
                Singleton<ClientMGR>.Instance.isRejoin = false;
                Singleton<ClientMGR>.Instance.m_RoomKey = string.Empty;
                BaseMode.m_OtherUserInfo = null;
                GameManager.SyncState = eSyncState.NONE;
                GameManager.m_GameMode = eGameMode.NONE;
                Singleton<NetworkManager>.Instance.GetReloginData();
                Singleton<NetworkManager>.Instance.getRemainTime();
            }
        }

    }

    public class PKT_S_ROOM_OUT_PLAYER_ACK : GAME_COMMONHEADPACKET.PACKET_BASE
    {
        public PKT_S_ROOM_OUT_PLAYER_ACK() : base(GAME_PROTOCOL.TCP_PACKET.S_ROOM_OUT_PLAYER_ACK)

        {
        }

        public override void MasterDecode(byte[] buff)
        {
            // The playing and rejoin flags are cleared before anything else, even before base
            // decoding.
            Singleton<ClientMGR>.Instance.m_isPlaying = false;
            Singleton<ClientMGR>.Instance.isRejoin = false;
            GameManager.m_isRejoinUI = false;
            
            //엑세스 토큰이 없음
            base.MasterDecode(buff);
            // If the stadium panel exists but is hidden, the lobby panel is opened before the
            // GotoStadium animation is played on it.
            StadiumPanel stadiumPanel = SingletonObject<UIManager>.Instance.GetPanel<StadiumPanel>(UIKey.StadiumPanel);
            if (stadiumPanel)
            {
                if (!stadiumPanel.gameObject.activeInHierarchy)
                {
                    SingletonObject<UIManager>.Instance.OpenPanel(UIKey.LobbyPanel, null);
                }
                stadiumPanel.ChangeAnimation("GotoStadium");
            }
            // Only a MULTI game leaves the game scene. The notice popup appears in every mode, and
            // the room key is cleared last.
            if(GameManager.m_GameMode == eGameMode.MULTI)
            {
                SingletonObject<GameManager>.Instance.OnExitGameSceneEvent();
            }
            SingletonObject<UIManager>.Instance.OpenNoticePopupPanel("miss_player");
            Singleton<ClientMGR>.Instance.m_RoomKey = string.Empty;
        }

    }


    //방에 있는 다른 유저가 나에게 보내주는 정보
    public class PKT_S_GAME_LOAD_ACK : GAME_COMMONHEADPACKET.PACKET_BASE
    {
        //< 서버에게 요청 >
        public PKT_S_GAME_LOAD_ACK() : base(GAME_PROTOCOL.TCP_PACKET.S_GAME_LOAD_ACK)

        {
        }

        //< 서버에게 받음 >
        public override void MasterDecode(byte[] buff)
        {
            // Field order: user index, level, mode index (read as uint and narrowed to int), team
            // id, nickname, club level, club name, club mark, three team fields, win streak, host
            // check index, then the deck array.
            base.MasterDecode(buff);

			ulong	user_idx = DecodeTulong(buff);
			ushort	level = DecodeTushort(buff);
            int     mode_index = (int)DecodeTuint(buff);
            int     team_id = DecodeTint(buff);
			string	nick_name = DecodeTstring(buff);

            int clubLevel = DecodeTint(buff);
            string clubName = DecodeTstring(buff);
            uint clubMark = DecodeTuint(buff);

            //무한 팀전
            ulong team_ulong = DecodeTulong(buff);
            ushort team_ushort = DecodeTushort(buff);
            string team_string = DecodeTstring(buff);
            int winStreak = DecodeTint(buff);       //연승수
            ulong host_check_idx = DecodeTulong(buff);

            OtherGameUesrInfo otherUserInfo = new OtherGameUesrInfo(user_idx, level, nick_name, winStreak, clubName,
                 clubMark, clubLevel, team_ulong, team_ushort, team_string);


            // The list is filled with zeros first so each entry can be stored in its deck_index
            // slot in any order. For example, DeckMax 3 with slots 2, 0, 1 still yields ids in
            // slot order. A deck_index of DeckMax or more throws ArgumentOutOfRangeException.
            ushort DeckMax = DecodeArrayCount(buff);
            List<ushort> cookieIDs = new List<ushort>();
            for (byte i = 0; i < DeckMax ; ++i)
            {
                cookieIDs.Add(0);
            }
            
            for (byte i = 0; i < DeckMax; ++i)
            {
                ushort deck_index = DecodeTushort(buff);
                ushort cookieID = DecodeTushort(buff);
                ushort level2 = DecodeTushort(buff);
                // Each cookie's level is stored on the user info, and its id is placed in the slot
                // list.
                otherUserInfo.SetUserCookieInfo(cookieID, level2);
                cookieIDs[deck_index] = cookieID;
                Util.Trace("Cookie Type : {0}, ID : {1}", i, cookieID);
            }
            otherUserInfo.CreateDeck(team_id, cookieIDs); //cookie정보 생성
            BaseMode.m_OtherUserInfo = otherUserInfo; //유저정보 할당
            // The local client is host when the sending user is not the host-check index. For
            // example, if host_check_idx equals this other user's index, m_isHost is false.
            BaseMode.m_isHost = user_idx != host_check_idx;
            // The mode is set to MULTI with the decoded mode index, and only then is the client
            // marked as playing.
            SingletonObject<GameManager>.Instance.SetMode(eGameMode.MULTI, mode_index);
            Singleton<ClientMGR>.Instance.m_isPlaying = true;
        }
    }


    //190225 엔진에게 게임 로딩 끝났다 보내는 것.
    public class PKT_C_LOADING_END : GAME_COMMONHEADPACKET.PACKET_BASE
    {
      
        public PKT_C_LOADING_END() : base(GAME_PROTOCOL.TCP_PACKET.C_LOADING_END)
        {
        }

        /// <summary>
        /// Layout: packet id, the local user index, then the access token.
        /// </summary>
        public PKT_C_LOADING_END init()
        {
            EncodeTPacket();				// Packet ID 설정
            Encode(AccountManager.user_idx);
            EncodeTstring(Singleton<NetworkManager>.Instance.AccessToken);

            return this;
        }
    }

    public class PKT_S_NOTIFY_READY_GAME : GAME_COMMONHEADPACKET.PACKET_BASE
    {
        public PKT_S_NOTIFY_READY_GAME() : base(GAME_PROTOCOL.TCP_PACKET.S_NOTIFY_READY_GAME)
        {
        }

        public override void MasterDecode(byte[] buff)
        {
            base.MasterDecode(buff);

            int winPoint = DecodeTint(buff);
            int losePoint = DecodeTint(buff);
            ulong winUserIdx = DecodeTulong(buff);


            // The two points are assigned by size, not by field name. If the local user is
            // winUserIdx, winPoint gets the smaller value and losePoint the larger; otherwise the
            // reverse. For example, 20 and 10 give the winner winPoint 10 and losePoint 20, and
            // the other player winPoint 20 and losePoint 10.
            if (winUserIdx == AccountManager.user_idx)
            {
                AccountManager.winPoint = winPoint <= losePoint ? winPoint : losePoint;
                AccountManager.losePoint = winPoint <= losePoint ? losePoint : winPoint;
            }
            else
            {
                AccountManager.losePoint = winPoint <= losePoint ? winPoint : losePoint;
                AccountManager.winPoint = winPoint <= losePoint ? losePoint : winPoint;
            }
            // After the points are stored, the loading panel is reset, ClientMGR readies the game
            // and the start date is recorded, in that order.
            GameManager.ResetLoadingPanel();
            Singleton<ClientMGR>.Instance.ReadyGame();
            Singleton<NetworkManager>.Instance.SetStartGameDate();
        }
    }
    public class PKT_C_READY_GAME : GAME_COMMONHEADPACKET.PACKET_BASE
    {
        public PKT_C_READY_GAME() : base(GAME_PROTOCOL.TCP_PACKET.C_READY_GAME)
        {
        }
    }
    public class PKT_S_READY_GAME_ACK : GAME_COMMONHEADPACKET.PACKET_BASE
    {
        public PKT_S_READY_GAME_ACK() : base(GAME_PROTOCOL.TCP_PACKET.S_READY_GAME_ACK)
        {
        }

        public override void MasterDecode(byte[] buff)
        {
            base.MasterDecode(buff);
            Debug.Log("게임 준비 수신");
            // Relies on GameManager.m_ModeObject being assigned. Nothing beyond the header is
            // read.
            GameManager.m_ModeObject.OnStartGameUI();
        }
    }

    public class PKT_C_START_GAME : GAME_COMMONHEADPACKET.PACKET_BASE
    {
        public PKT_C_START_GAME() : base(GAME_PROTOCOL.TCP_PACKET.C_START_GAME)
        {
        }
    }
    public class PKT_S_START_GAME_ACK : GAME_COMMONHEADPACKET.PACKET_BASE
    {
        public PKT_S_START_GAME_ACK() : base(GAME_PROTOCOL.TCP_PACKET.S_START_GAME_ACK)
        {
        }

        public override void MasterDecode(byte[] buff)
        {
            base.MasterDecode(buff);

            // For example, 180000 becomes 180.0 seconds in m_GameTime.
            BaseMode.m_GameTime = (float)DecodeTint(buff) / 1000.0f; //남는 시간(밀리 초)

            // The start event fires after the time is stored.
            SingletonObject<GameManager>.Instance.OnStartGameEvent(true);
        }
    }

    //인디케이터 위치 싱크
    public class PKT_C_SYNC_INDICATOR : GAME_COMMONHEADPACKET.PACKET_BASE
    {
        public PKT_C_SYNC_INDICATOR() : base(GAME_PROTOCOL.TCP_PACKET.C_SYNC_INDICATOR)
        {
        }

        /// <summary>
        /// The same class both writes and reads the indicator sync. The layout is byte type, ushort
        /// cookie id, float rotation, float length, in the same order in both directions.
        /// </summary>
        public PKT_C_SYNC_INDICATOR Init(byte type, ushort c_id, float rot, float len)
        {
            EncodeTPacket();				// Packet ID 설정
            Encode(type);
            Encode(c_id);
            Encode(rot);
            Encode(len);
            return this;
        }

        public override void MasterDecode(byte[] buff)
        {
            base.MasterDecode(buff);
            byte indictor_type = DecodeTbyte(buff);
            ushort c_id = DecodeTushort(buff);
            float indicator_rotate = DecodeTfloat(buff);
            float indicator_length = DecodeTfloat(buff);

            GameManager.OnShowIndicatorEvent(indictor_type, c_id, indicator_rotate, indicator_length);
        }
    }

    //쿠키발사 패킷 송수신
    public class PKT_C_SYNC_SHOOT : GAME_COMMONHEADPACKET.PACKET_BASE
    {
        public PKT_C_SYNC_SHOOT() : base(GAME_PROTOCOL.TCP_PACKET.C_SYNC_SHOOT)
        {
        }

        /// <summary>
        /// Outgoing, only the cookie id follows the packet id.
        /// </summary>
        public PKT_C_SYNC_SHOOT Init(ushort c_id)
        {
            EncodeTPacket();				// Packet ID 설정
            Encode(c_id);
            return this;
        }

        public override void MasterDecode(byte[] buff)
        {
            base.MasterDecode(buff);
            // A received shot sets the shooter id, stops the turn countdown, always sets the
            // shooter color to red, and then resets the loading panel.
            BaseMode.m_ShooterID = DecodeTushort(buff);
            InGameUI.StopTurnCountDownCommand();
            BaseMode.m_ShooterColor = Team_Color.red;
            GameManager.ResetLoadingPanel();
        }
    }

    //리플레이 송수신 패킷
    public class PKT_C_REPLAY_END : GAME_COMMONHEADPACKET.PACKET_BASE
    {
        public PKT_C_REPLAY_END() : base(GAME_PROTOCOL.TCP_PACKET.C_REPLAY_END)
        {
        }

        public PKT_C_REPLAY_END Init(ReplayEndInfo info)
        {
            // Layout: packet id, user index, token, goal flag, goal user, ball x and y, then a
            // ushort count followed by six fields per cookie: user, id, stamina, skill gauge, x,
            // y.
            EncodeTPacket();				// Packet ID 설정
            Encode(AccountManager.user_idx);
            EncodeTstring(Singleton<NetworkManager>.Instance.AccessToken);
            Debug.LogFormat("Send is_goal : {0} goal_user : {1}", info.is_goal, info.goal_user_idx);
            Encode(info.is_goal);
            Encode(info.goal_user_idx);
            Encode(info.ball_x);
            Encode(info.ball_y);

            Encode((ushort)info.cookie_info.Count);
            for (int i = 0; i < info.cookie_info.Count; i++)
            {
                Encode(info.cookie_info[i].user_idx);
                Encode(info.cookie_info[i].c_id);
                Encode(info.cookie_info[i].c_stamina);
                Encode(info.cookie_info[i].c_skill_guage);
                Encode(info.cookie_info[i].c_x);
                Encode(info.cookie_info[i].c_y);
            }
            return this;
        }
    }

    public class PKT_S_NOTIFY_NEXT_TURN : GAME_COMMONHEADPACKET.PACKET_BASE
    {
        public PKT_S_NOTIFY_NEXT_TURN() : base(GAME_PROTOCOL.TCP_PACKET.S_NOTIFY_NEXT_TURN)
        {
        }
        public override void MasterDecode(byte[] buff)
        {
            base.MasterDecode(buff);
            // Score and time are applied before the state checks, so they update even when the
            // turn itself is ignored below.
            byte home_point = DecodeTbyte(buff);
            byte away_point = DecodeTbyte(buff);
            int game_time = DecodeTint(buff);

            ulong turnUserIndex = DecodeTulong(buff);


            BaseMode.SetGoalCount((byte)home_point, (byte)away_point);
            InGameUI.UpdateScoreCommand();
            BaseMode.m_GameTime = (float)game_time / 1000.0f;
            bool myturn = turnUserIndex == AccountManager.user_idx;

            // The skill animation is turned off only when the game states are not all equal and
            // the client has control.
            if (!SingletonObject<GameManager>.Instance.isEqualGameStateAll() && SingletonObject<GameManager>.Instance.isControl())
            {
                GameManager.m_ModeObject.InactivateSkillAnimation();
            }

            

            // The room state moves to NEXTTURN except when the sync state is RECEIVER.
            if ( !GameManager.isSyncState(eSyncState.RECEIVER) ) //eSyncState.RECEIVER일 때도 그대로 
            {
                SingletonObject<GameManager>.Instance.ChangeCreateRoomState(eCreateRoomState.NEXTTURN);
            }

            Debug.LogFormat("<color=yellow>현재 턴 유저 {0}, 내 턴여부 {1}, isEqualGameStateAll {2}, isControl() {3} </color>",turnUserIndex, myturn, SingletonObject<GameManager>.Instance.isEqualGameStateAll(), 
                 SingletonObject<GameManager>.Instance.isControl());

            // The next-turn job is queued only after the CREATE state has completed. Before that
            // the turn is dropped and only logged.
            if (SingletonObject<GameManager>.Instance.ContainCompleteState(eCreateRoomState.CREATE))
            {
                SingletonObject<GameManager>.Instance.PushChangeFlowNextTurnStateJob(this, myturn);
            }
            else
            {
                Debug.Log("<color=yellow> 아직 리소스가 생성되지 않아 NextTurn을 무시한다. </color>");
            }
        }
    }
    public class PKT_S_NOTIFY_GAME_RESULT : GAME_COMMONHEADPACKET.PACKET_BASE
    {
        public PKT_S_NOTIFY_GAME_RESULT() : base(GAME_PROTOCOL.TCP_PACKET.S_NOTIFY_GAME_RESULT)
        {
        }
        public override void MasterDecode(byte[] buff)
        {
            // Room and rejoin flags are cleared and the ready panel is hidden before base decoding
            // and before any field is read.
            GameManager.m_CheckGameResultPacket = true; //게임이 끝났는지 확인 했음.
            GameManager.SyncState = eSyncState.NONE;
            Singleton<ClientMGR>.Instance.m_isPlaying = false;
            Singleton<ClientMGR>.Instance.m_RoomKey = string.Empty;
            Singleton<ClientMGR>.Instance.isRejoin = false;
            GameManager.m_isRejoinUI = false;
            BaseMode.m_IsRevResultPacket = true;
            UIManager ui = SingletonObject<UIManager>.Instance;
            ui.HidePanel(UIKey.ReadyPanel);
            base.MasterDecode(buff);
            // Field order: play id, end type, two scores, win and lose points, user count, team,
            // match type, match score. The reward array follows only for games that are not single
            // mode.
            byte play_id        = DecodeTbyte(buff);
            BaseMode.m_GameEndType   = (GAME_END_TYPE)DecodeTushort(buff);
            byte result_score1 = DecodeTbyte(buff);
            byte result_score2 = DecodeTbyte(buff);
            int winPoint        = DecodeTint(buff); //전판 승
            int losePoint       = DecodeTint(buff); //전판 패
            byte userCount      = DecodeTbyte(buff); //유저수 팀전때문에 필요없어도 넘어옴.
            byte main_user_team = DecodeTbyte(buff); //내가 어느팀인지.
            byte matchType      = DecodeTbyte(buff); //0이면 캐쥬얼 1이면 팀무한전.
            int match_score     = DecodeTint(buff); //래더,캐쥬얼시 점수합, 팀무한시 이긴횟수


            ui.HidePopupDialogPanel();
            // The end info and final score are applied before the mode check, so single games get
            // them too.
            int ret = AccountManager.SetGameEndInfo(winPoint, losePoint, userCount, main_user_team);
            BaseMode.SetGoalCount(result_score1, result_score2);
            InGameUI.UpdateScoreCommand();


            //190416 플레이ID를 보낸다.
            Singleton<NetworkManager>.Instance.requestPlayLog((int)play_id);

            // Single games return here without reading the reward array; only the stadium panel's
            // user info is refreshed.
            if (GameManager.m_GameMode == eGameMode.SINGLE)
            {
                var panel =  SingletonObject<UIManager>.Instance.GetPanel<StadiumPanel>(UIKey.StadiumPanel);
                if (panel)
                {
                    panel.SetUserInfo();
                }
                return;
            }

            // Each reward is three ushorts. The amount goes through Convert.ToInt16, which throws
            // OverflowException for values above 32767.
            ushort rewardCount = DecodeArrayCount(buff);
            Debug.LogFormat("result : {1} reward count : {0}", rewardCount, play_id);
            GameResultInfo gameResultInfo = new GameResultInfo(play_id, matchType);
            if(rewardCount > 0 && play_id == 2)
            {
                Debug.LogFormat("<b><color=yellow> 게임 졌는대 보상을 받았다 = losePoint {0}</color></b>", AccountManager.losePoint);
            }
            for (ushort i = 0; i < rewardCount; ++i)
            {
                RewardInfo rewardInfo = new RewardInfo();
                rewardInfo.reward_item_type = DecodeTushort(buff);  //보상 재화 타입
                rewardInfo.reward_item_id = DecodeTushort(buff);    //재화 타입이 쿠키일시 쿠키 ID
                rewardInfo.reward_item_num = Convert.ToInt16(DecodeTushort(buff)); //보상 재화량
                gameResultInfo.Add(rewardInfo); //리스트에 넣음.
            }
            // A stadium point entry holding match_score is always appended after the server
            // rewards, so the list has at least one entry. Convert.ToInt16 throws if match_score
            // falls outside the Int16 range.
            gameResultInfo.Add(new RewardInfo() { reward_item_type = (ushort)GOODS.NTYPES.STADIUM_POINT,reward_item_id = 0, reward_item_num = Convert.ToInt16(match_score)});

            BaseMode.m_EndData = gameResultInfo;
            // TIME_OVER leads to the GAME_TIME_OUT flow state; any other end type leads to
            // GAME_END.
            if (BaseMode.m_GameEndType == GAME_END_TYPE.TIME_OVER)
            {
                SingletonObject<GameManager>.Instance.PushChangeFlowStateJob(this, FlowState.GAME_TIME_OUT);
            }
            else
            {
                SingletonObject<GameManager>.Instance.PushChangeFlowStateJob(this, FlowState.GAME_END);
            }

            // The pause panel is hidden only once the CREATE state is complete.
            if( SingletonObject<GameManager>.Instance.ContainCompleteState(eCreateRoomState.CREATE) )
                SingletonObject<UIManager>.Instance.HidePanel(UIKey.PausePanel);

            GameManager.ResetLoadingPanel(false);
        }
    }
}
