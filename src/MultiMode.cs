/*
 * Runs a networked match in which only the side whose turn it is simulates collisions, records the
 * replay and reports damage, goals and shots through ClientMGR. The other side ignores physics
 * callbacks and redraws the aim indicator from received START, ROUTINE and END messages after a
 * delay. While aiming, the m_Prev fields and m_DragTime throttle ROUTINE messages, and
 * OnEventArrow resets them. m_ReplayEndInfo is reset at Initialize and at each NextTurn, filled
 * during the turn with goal data and the ball position, and sent at turn end or forced end.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MultiMode : BaseMode
{
	const int m_SendIndicatorFrameCount = 3;

	int m_SendWaitCount;
	/// <summary>
	/// Unscaled seconds since aiming started or since the last ROUTINE send.
	/// </summary>
	float m_DragTime;
	/// <summary>
	/// The last cookie, arrow angle and length seen while aiming. A change in any of them makes the
	/// next frame eligible for a send.
	/// </summary>
	ushort m_PrevCookieID;
	float m_PrevEulerAnglesZ;
	float m_PrevScaleZ;

	public ReplayEndInfo m_ReplayEndInfo { get; set; }

	public MultiMode() : base() {
		m_ReplayEndInfo = new ReplayEndInfo();
	}

	public override void Initialize(int grade)
	{
		// Reset before the base initialization runs.
		m_ReplayEndInfo.Reset ();
		base.Initialize(grade);
	}

	public override bool isAttackTeam(CollisionObjectType object_type)
	{
		return (m_MyTurn && object_type.CheckEnum(CollisionObjectType.My_team_Cookie));
	}

	public override bool isDamagedPlayer(int team_layer)
	{
		// Unlike the local mode, damage also requires the replay controller to be recording.
		return m_Rule.rule_damage && team_layer != LayerNumber.DimensionPlayerLayer && m_MyTurn && CheckCollisionObjectType(team_layer, CollisionObjectType.My_team_Cookie) && m_ReplayController.isRecording();
	}

	public override void StartGame(bool isNextTurn = true)
	{
		// Every side except the receiver moves the room state to NEXTTURN before the base start.
		if (!GameManager.isSyncState(eSyncState.RECEIVER)) {
			SingletonObject<GameManager>.Instance.ChangeCreateRoomState(eCreateRoomState.NEXTTURN);
		}
		base.StartGame (isNextTurn);
	}

	public override void NextTurn(bool isMyTurn)
	{
		// Turn data from the previous turn is cleared and the pieces are placed back before the
		// base sets up the new turn.
		m_ReplayEndInfo.Reset();

		GameManager.ResetLoadingPanel(false);

		PlacedBackCookieAndBall();
		base.NextTurn(isMyTurn);
	}

	public override void SendDamageEvent(Player p, BaseObject bo, int damage)
	{
		// Only the recording side reports damage, so each hit is sent once.
		if (!m_ReplayController.isRecording())
			return;

		Singleton<ClientMGR>.Instance.SyncCookieDamage(p, bo, damage);
	}

	public override void OnShowHitScreenAnimation(Player p) {

		// Hit animations play only on the player's own turn, and the chosen one is also added to
		// the replay.
		if (!m_MyTurn)
			return;
		
		base.OnShowHitScreenAnimation(p);

		if (p.m_CollisionCount != 0) {
			ScreenAni aniName = ScreenAni.none;

			// Counts 1 to 6 map to hit1 to hit6, and larger counts stay at hit6. For example, 9
			// collisions give hit6.
			switch (p.m_CollisionCount) {
			case 1:
				aniName = ScreenAni.hit1;
				break;

			case 2:
				aniName = ScreenAni.hit2;
				break;

			case 3:
				aniName = ScreenAni.hit3;
				break;

			case 4:
				aniName = ScreenAni.hit4;
				break;

			case 5:
				aniName = ScreenAni.hit5;
				break;

			case 6:
				aniName = ScreenAni.hit6;
				break;

			default:
				aniName = ScreenAni.hit6;
				break;
			}
			m_ReplayController.AddScreenAnimation (aniName);
		}
	}

	public override void OnOpenIngameUI() {
		Debug.Log ("OnOpenIngameUI");
		SingletonObject<SoundManager>.Instance.StopBGM();
		SingletonObject<UIManager>.Instance.AllHidePanel(UIKey.PausePanel);
		m_IngameUI = SingletonObject<UIManager>.Instance.OpenPanel<InGameUI>(UIKey.ingame);
		// The loading popup is created with the ReadyPanel type.
		SingletonObject<UIManager>.Instance.CreatePanel<ReadyPanel>(UIKey.popup_loading);
		SingletonObject<UIManager>.Instance.CreatePanel<ResultPanel>(UIKey.RewardPanel);
		SingletonObject<UIManager>.Instance.CreatePanel<ReadyPanel>(UIKey.ReadyPanel);
		SingletonObject<UIManager>.Instance.CreatePanel<GoalPanel>(UIKey.GoalPanel);
		SingletonObject<UIManager>.Instance.CreatePanel<ExtraPanel>(UIKey.ExtraPanel);
	}

	public override void OnStartGameUI() {
		// The rejoin flag is consumed once, which skips the ready panel for that single start.
		if (GameManager.m_isRejoinUI) {
			GameManager.m_isRejoinUI = false;
		} else {
			BasePanel readyPanel = SingletonObject<UIManager>.Instance.GetPanel<ReadyPanel>(UIKey.ReadyPanel);
			// Opens the panel only when it exists and is not already active, so repeated calls do
			// not reopen it.
			if (readyPanel && !readyPanel.gameObject.activeInHierarchy) {
				SingletonObject<UIManager>.Instance.OpenPanel(UIKey.ReadyPanel);
				SingletonObject<UIManager>.Instance.HidePanel(UIKey.PausePanel);
			}
		}
	}

	public override void ReadyGame()
	{
		// The start is handed to ClientMGR instead of starting locally.
		Singleton<ClientMGR>.Instance.StartGame ();
	}

	public override bool CheckExtraGame()
	{
		return false;
	}

	public override void StartTurnProcessAnimation()
	{
		// The auto-skill list is taken from the replay controller before the base animation, so
		// StartTurnProcess can send it. StartTurnProcess always returns null.
		m_SendAutoSkill = m_ReplayController.NEW_StartTurnSkillInfoList ();
		base.StartTurnProcessAnimation();
	}

	public override SimpleQue<SendStartTurnSkillInfo> StartTurnProcess()
	{
		base.StartTurnProcess();

		if (m_SendAutoSkill != null)
		{
			Singleton<ClientMGR>.Instance.CheckAutoSkill(m_SendAutoSkill);
		}

		return null;
	}

	public override void CheckPlayerControl()
	{
		base.CheckPlayerControl();

		int count = 0;
		var team = FindTeam();
		if (team == null)
			return;

		DoActionOfAll(p => {
			if (team.ContainsValue(p) && (p.m_isControlLock || p.isDead))
				count++;
		});

		// Same lock count as the local mode, but only the side on its turn may time out.
		if (count >= 4 && m_MyTurn) {
			m_Manager.PushChangeFlowStateJob(this, FlowState.TURN_TIME_OUT);
		}
	}

	public override void GoalProcessAnimation(int team_layer)
	{
		base.GoalProcessAnimation (team_layer);

		m_ReplayEndInfo.is_goal = 1;
		// A goal on Player1GoalLayer is credited to the other user's index, and any other goal to
		// the account's own index. The side on its turn reports it with CheckGoal and the waiting
		// side with CheckGoal_2P.
		m_ReplayEndInfo.goal_user_idx = (team_layer == LayerNumber.Player1GoalLayer) ? m_OtherUserInfo.user_idx : AccountManager.user_idx;

		if (m_MyTurn) {
			Singleton<ClientMGR>.Instance.CheckGoal (m_ReplayEndInfo.goal_user_idx);
		} else {
			Singleton<ClientMGR>.Instance.CheckGoal_2P (m_ReplayEndInfo.goal_user_idx);
		}
	}

	public override void RaiseTurnTimeoutEvent()
	{
		if (m_MyTurn)
			m_Manager.PushChangeFlowStateJob(this, FlowState.TURN_TIME_OUT);
	}

	public override void TurnTimeoutProcess()
	{
		// Only the active side sends the FIRST and LAST sync messages, both without object data.
		if (!m_MyTurn)
			return;

		Singleton<ClientMGR>.Instance.SyncObject (null, ReplayType.FIRST);	// 상대턴일때 각도 날아가는 문제 해결위해 처음으로 데이터 한번 보냄.
		Singleton<ClientMGR>.Instance.SyncObject (null, ReplayType.LAST);
	}

	public override void EndTurnProcess()
	{
		base.EndTurnProcess();
		// The loading panel is reset with true even when the game has finished.
		GameManager.ResetLoadingPanel(true);

		if (m_GameIsFinished)
			return;

		// An indicator still showing is closed on the peer with the END type.
		if (m_ArrowPlane.gameObject.activeInHierarchy)
			Singleton<ClientMGR> .Instance.SyncIndicator ((byte) SYNC_INDICATOR_TYPE.END, m_CookieID, 0f, 0f);

		SetRoutineFlag(false);
		ResetGoalEvent();

		// On the player's own turn, recording stops and the LAST data is sent. SendData resets the
		// replay only when it succeeds, so the explicit reset clears it in either case.
		if (m_MyTurn) {
			m_ReplayController.EndTurnRecording ();

			SendData(ReplayType.LAST);
			m_ReplayController.ResetReplay();
			m_ReplayController.SetRecording(false);
		}

		// Both sides send the end-of-turn info with the ball and cookie state.
		m_ReplayEndInfo.SendData (m_Ball, PlayerCookieDic);
	}

	public override void ForceTurnEnd()
	{
		m_ReplayEndInfo.SendData (m_Ball, PlayerCookieDic);
	}

	public override void GameEndAnimation()
	{
		ShowRewardPanel();
	}

	void ShowRewardPanel() {
		ResultPanel rc = SingletonObject<UIManager>.Instance.OpenPanel<ResultPanel> (UIKey.RewardPanel);
		// m_EndData is read for the panel and the ending animation, then cleared.
		if (rc)
			rc.updateInfo (m_EndData);

		EndingCookieAnimation (m_EndData.result);

		// 메시지 초기화
		m_EndData = null;
	}

	public override void ExitGameScene()
	{
		// ClientMGR is notified before the base leaves the scene.
		Singleton<ClientMGR>.Instance.GameEnd();
		base.ExitGameScene();
	}

	public override bool OnEventArrow(Player player, bool isSkillActive)
	{
		if (!base.OnEventArrow(player, isSkillActive))
			return false;

		// A new aim clears change tracking so the first ROUTINE after START is not suppressed.
		// START or START_SKILL is sent with zero angle and length.
		m_PrevCookieID = 0;
		m_PrevEulerAnglesZ = 0f;
		m_PrevScaleZ = 0f;
		m_SendWaitCount = 0;
		m_DragTime = 0f;

		Singleton<ClientMGR>.Instance.SyncIndicator ((byte) (isSkillActive ? SYNC_INDICATOR_TYPE.START_SKILL : SYNC_INDICATOR_TYPE.START), m_CookieID, 0f, 0f);

		return true;
	}

	public override Vector2? OnStayArrow(Player player, float radius)
	{
		Vector2? result = base.OnStayArrow (player, radius);

		if (!result.HasValue)
			return null;

		// Unscaled time keeps the throttle independent of the time scale. The previous values
		// update on every change, but ROUTINE is sent only once more than 0.2 s have passed. For
		// example, a change at 0.25 s sends and restarts the timer.
		m_DragTime += Time.unscaledDeltaTime;
		if (m_CookieID != 0) {
			if (m_PrevCookieID != m_CookieID || m_PrevEulerAnglesZ != m_ArrowPlane.m_Arrow.transform.localEulerAngles.z
				|| m_PrevScaleZ != result.Value.y) {
				m_PrevCookieID = m_CookieID;
				m_PrevEulerAnglesZ = m_ArrowPlane.m_Arrow.transform.localEulerAngles.z;
				m_PrevScaleZ = result.Value.y;

				if (m_DragTime > 0.2f) {
					m_DragTime = 0f;
					Singleton<ClientMGR>.Instance.SyncIndicator ((byte) SYNC_INDICATOR_TYPE.ROUTINE, m_PrevCookieID, m_PrevEulerAnglesZ, m_PrevScaleZ);
				}
			}
		}
		return result;
	}

	public override void OnEndArrow(Player player_char, Team_Color color_name)
	{
		base.OnEndArrow (player_char, color_name);

		// END is sent on release, so the peer stops drawing the indicator.
		Singleton<ClientMGR>.Instance.SyncIndicator ((byte) SYNC_INDICATOR_TYPE.END, m_CookieID, 0f, 0f);
	}

	protected override void ShootProcess(Player player)
	{
		// The shot is synced before the local base shoot runs.
		Singleton<ClientMGR>.Instance.SyncShoot(player.ObjectID);
		base.ShootProcess(player);
		
	}

	public override void ShowIndicator (byte type, ushort c_id, float rot, float len)
	{
		// The coroutine runs on GameManager and waits SyncTime_BaseInterval before applying the
		// message.
		Utility.StartCoroutineWithGameManager(ShowIndicatorEnumerator (type, c_id, rot, len));
	}

	protected IEnumerator ShowIndicatorEnumerator (byte type, ushort c_id, float rot, float len)
	{
		yield return new WaitForSeconds(StaticData.SyncTime_BaseInterval);

		Player player = FindCookie (c_id, false);

		// 턴이 바뀌거나 해서 쿠키가 없을 수도 있음.

		if (player == null || m_MyTurn) {
			// When the cookie is missing or the turn has passed to this side, the indicator is
			// stopped and nothing else is applied.
			m_ArrowPlane.StopIndicator (canShoot);
			yield break;
		}

		// Taking the type modulo 3 folds the sent type onto the three light cases, while
		// StartIndicator still receives the full type.
		switch (type % 3)
		{
		case (byte)SYNC_INDICATOR_TYPE_LIGHT.START:
			m_ArrowPlane.StartIndicator (type, player);
			break;

		case (byte)SYNC_INDICATOR_TYPE_LIGHT.ROUTINE:
			m_ArrowPlane.MoveIndicator (rot, len);
			break;

		case (byte)SYNC_INDICATOR_TYPE_LIGHT.END:
			m_ArrowPlane.StopIndicator (canShoot);
			yield break;

		default:
			break;
		}

		// Only START and ROUTINE reach this line, since END exits before it.
		m_ReplayController.SetShooterID(c_id);
	}

	public override void SetRoutineFlag(bool flag)
	{
		m_ArrowPlane.m_isShowing = flag;
	}

	public override bool SendData (ReplayType r_type)
	{
		// Data goes to ClientMGR only when the replay controller accepts the send, and the replay
		// is then cleared.
		if (!m_ReplayController.SendData(r_type)) {
			return false;
		}

		Singleton<ClientMGR>.Instance.SyncObject (m_ReplayController.GetReplayDataList(), r_type);
		m_ReplayController.ResetReplay();

		return true;
	}

	public override void ShowScreenAnimation(ScreenAni aniName)
	{
		base.ShowScreenAnimation(aniName);

		// The animation is also stored in the ReplayController singleton's replay.
		Singleton<ReplayController> .Instance.AddScreenAnimation(aniName);
	}

	public override void OnCookieCollisionEnter2D(CookieBallBase bo, GameObject go, int layer)
	{
		// Physics callbacks run only on the side whose turn it is, and the other side skips them.
		if (!m_MyTurn)
			return;
		
		base.OnCookieCollisionEnter2D (bo, go, layer);
	}

	public override void OnBallCollisionEnter2D(CookieBallBase bo, GameObject go, int layer)
	{
		if (!m_MyTurn)
			return;
		
		base.OnBallCollisionEnter2D (bo, go, layer);
	}

	public override void OnBallTriggerEnter2D(CookieBallBase bo, GameObject go, int layer)
	{
		if (!m_MyTurn)
			return;

		// base후에 저장하면 공의 위치가 바뀌어 잘못된 위치가 저장된다.
		Vector3 pos = bo.Position;
		// The ball position is saved into the end info before the base trigger handling runs.
		m_ReplayEndInfo.ball_x = pos.x;
		m_ReplayEndInfo.ball_y = pos.y;

		base.OnBallTriggerEnter2D(bo, go, layer);
	}

	public override void OnBallTriggerExit2D(CookieBallBase bo, GameObject go, int layer)
	{
		if (!m_MyTurn)
			return;
		
		base.OnBallTriggerExit2D (bo, go, layer);
	}

	public override void OnEventCollsionEnter2D(Collision2D coll, System.Action<Collision2D> action)
	{
		if (!m_MyTurn)
			return;

		base.OnEventCollsionEnter2D (coll, action);
	}
}
