/*
 * Records each turn's ball and player states as time-stamped frames, queues them for sending, and
 * replays frames received from the other side. Recording groups everything added at the same
 * elapsed time since SetTime into one Replay_Info, and moves the previous frame into
 * m_TurnReplayList when that time changes. ReceiveData queues incoming lists. Decoding, called
 * repeatedly, hands the oldest list to ShowReplay, which applies at most one frame per call once
 * that frame's time has arrived. Replay objects are recycled through the NEW_ and DELETE_ pool
 * methods.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ReplayController : Singleton<ReplayController> {
	// 折り返し地点
	private Replay_Info m_CurReplay;

	// 基準の時間
	float m_StartTime;
	// 記録中ハグ
	bool m_isRecording;

	// ターン開始時間、送信用
	private float m_TurnStartTime;    // これは再生時に使う記録されて来た時間
	// 受信した時間
	private float m_RecvPacketTime;   // これは相手の受け取ったパケットの時間
	
	// 再生中かフラグ
	public bool m_isStartReplay;

	// 送信用
	private SimpleQue<Replay_Info> m_TurnReplayList = new SimpleQue<Replay_Info>();

	/// <summary>
	/// This is fetched once when the controller is constructed; Decoding uses it to queue the
	/// switch to SHOW_REPLAY.
	/// </summary>
	private GameManager m_Manager = SingletonObject<GameManager>.Instance;

	// メモリプール

	// 1ターンリプレイ用動的バッファ
	private List<SimpleQue<Replay_Info>> m_RelayInfoListPool = new List<SimpleQue<Replay_Info>>(); 

	// リプレイ用リプレイ単位のデータ
	private SimpleQue<Replay_Info> m_RelayInfoPool = new SimpleQue<Replay_Info>();
	
	// リプレイ用オブジェクト単位のデータ
	private SimpleQue<Replay_Object_Info> m_ReplayObjectInfoPool = new SimpleQue<Replay_Object_Info>();
	
	// リプレイ用ターゲット単位のデータ
	private SimpleQue<Target_info> m_ReplayTargetInfoPool = new SimpleQue<Target_info>();
	
	// リプレイ用リプレイ単位のデータ
	private SimpleQue<Replay_Skill_info> m_ReplaySkillInfoPool = new SimpleQue<Replay_Skill_info>();

	// 送信用受け取り
	private SimpleQue<SendWaitReplay>			m_SendWaitReplayPool = new SimpleQue<SendWaitReplay>();
	private SimpleQue<SendStartTurnSkillInfo>	m_SendStartTurnSkillInfoPool = new SimpleQue<SendStartTurnSkillInfo>();
	
	// 上記のリスト
	private List<SimpleQue<SendStartTurnSkillInfo>>	m_StartTurnSkillInfoListPool = new List<SimpleQue<SendStartTurnSkillInfo>>();

	// 受信データを処理するまでのキュー
	private List< ReceiveReplayData > m_ReceiveData = new List<ReceiveReplayData>();
	/// <summary>
	/// Pairs a received frame list with its ReplayType while it waits in m_ReceiveData.
	/// </summary>
	class ReceiveReplayData{
		public ReplayType		type;
		public SimpleQue<Replay_Info> list;
		public ReceiveReplayData( SimpleQue<Replay_Info> _list, ReplayType _type ) {
			type = _type;
			list = _list;
		}
	};
	
	//. メモリプール

	/* 上記送信用二つのディレクタリ */
	public SimpleQue<SendStartTurnSkillInfo> NEW_StartTurnSkillInfoList() {
		// List pools hand out their first element, and a new list is made only when the pool is
		// empty.
		if (0 < m_StartTurnSkillInfoListPool.Count) {
			SimpleQue<SendStartTurnSkillInfo> instance = m_StartTurnSkillInfoListPool[0];
			m_StartTurnSkillInfoListPool.RemoveAt(0);
			return instance;
		}
		return new SimpleQue<SendStartTurnSkillInfo>();
	}
	
	public SendStartTurnSkillInfo NEW_SendStartTurnSkillInfo(UInt64 user_idx, UInt16 id, UInt16 skill) {
		// Each NEW_ method follows this shape. It constructs a new object when the pool is empty
		// or Pop yields null; otherwise it reuses the popped instance and overwrites its fields
		// through SetInfo.
		if (0 >= m_SendStartTurnSkillInfoPool.Count) {
			return new SendStartTurnSkillInfo(user_idx, id, skill);
		}
		SendStartTurnSkillInfo instance = m_SendStartTurnSkillInfoPool.Pop();
		if (null == instance) {
			return new SendStartTurnSkillInfo(user_idx, id, skill);
		}
		instance.SetInfo(user_idx, id, skill);
		return instance;
	}
	
	public SendWaitReplay NEW_SendWaitReplay(byte frame, CollisionObjectType _type, SimpleQue<Replay_Skill_info> send_queue) {
		if (0 >= m_SendWaitReplayPool.Count) {
			return new SendWaitReplay(frame, _type, send_queue);
		}
		SendWaitReplay instance = m_SendWaitReplayPool.Pop();
		if (null == instance) {
			return new SendWaitReplay(frame, _type, send_queue);
		}
		instance.SetInfo(frame, _type, send_queue);
		return instance;
	}

	// ターゲット情報の取得
	public Target_info NEW_Targetinfo(UInt64 _user_idx, UInt16 _id) {
		if (0 >= m_ReplayTargetInfoPool.Count) {
			return new Target_info(_user_idx, _id);
		}
		Target_info instance = m_ReplayTargetInfoPool.Pop();
		if (null == instance) {
			return new Target_info(_user_idx, _id);
		}
		instance.SetInfo(_user_idx, _id);
		return instance;
	}


	/* リプレイ用スキルデータの取得 */
	public Replay_Skill_info NEW_ReplaySkillinfo(UInt16 _id, SimpleQue<Target_info> queue) {
		if (0 >= m_ReplaySkillInfoPool.Count) {
			return new Replay_Skill_info(_id, queue);
		}
		Replay_Skill_info instance = m_ReplaySkillInfoPool.Pop();
		if (null == instance) {
			return new Replay_Skill_info(_id, queue);
		}
		instance.SetInfo(_id, queue);
		return instance;
	}
	

	// リプレイ用リプレイ単位のデータの取得
	public Replay_Object_Info NEW_ReplayObjectInfo(UInt64 _user_idx, UInt16 _id, float pos_x, float pos_y, float vel_x, float vel_y, int _stamina, int _skill_energe, SimpleQue<Replay_Skill_info> skill, CollisionObjectType obj_type, eSkillHit  effect_type) {
		if (0 >= m_ReplayObjectInfoPool.Count) {
			return new Replay_Object_Info(_user_idx, _id, pos_x, pos_y, vel_x, vel_y, _stamina, _skill_energe, skill, obj_type, effect_type);
		}

		Replay_Object_Info instance = m_ReplayObjectInfoPool.Pop();
		if (null == instance) {
			return new Replay_Object_Info(_user_idx, _id, pos_x, pos_y, vel_x, vel_y, _stamina, _skill_energe, skill, obj_type, effect_type);
		}
		instance.SetInfo(_user_idx, _id, pos_x, pos_y, vel_x, vel_y, _stamina, _skill_energe, skill, obj_type, effect_type);

		return instance;
	}
	

	// リプレイ用リプレイ単位のデータの取得
	public Replay_Object_Info NEW_ReplayObjectInfo(UInt64 _user_idx, UInt16 _id, Vector3 _pos, Vector2 _vel, int _stamina, int _skill_energe, SimpleQue<Replay_Skill_info> skill, CollisionObjectType obj_type, eSkillHit  effect_type) {
		if (0 >= m_ReplayObjectInfoPool.Count) {
			return new Replay_Object_Info(_user_idx, _id, _pos, _vel, _stamina, _skill_energe, skill, obj_type, effect_type);
		}

		Replay_Object_Info instance = m_ReplayObjectInfoPool.Pop();
		if (null == instance) {
			return new Replay_Object_Info(_user_idx, _id, _pos, _vel, _stamina, _skill_energe, skill, obj_type, effect_type);
		}
		instance.SetInfo(_user_idx, _id, _pos, _vel, _stamina, _skill_energe, skill, obj_type, effect_type);

		return instance;
	}

	
	/* ReplayInfoの取得 */
	public Replay_Info NEW_ReplayInfo(float _game_time, ScreenAni ani = ScreenAni.none) {
		if (0 >= m_RelayInfoPool.Count) {
			return new Replay_Info(_game_time, ani);
		}
		Replay_Info instance = m_RelayInfoPool.Pop();
		if (null == instance) {
			return new Replay_Info(_game_time, ani);
		}
		instance.SetInfo(_game_time, ani);
		return instance;
	}
	
	/* 下位の情報まで削除、コピーしない */
	public void DELETE_ReplayInfo(Replay_Info obj) {
		// Returns early when obj or its m_Cur is null. Each contained object is released first, so
		// the whole tree of objects, skills and targets goes back to the pools along with the
		// frame.
		if ((null == obj) || (null == obj.m_Cur)) {
			return;
		}

		SimpleQue<Replay_Object_Info> list = obj.object_list;
		while (list.Count > 0) {
			DELETE_ReplayObjectInfo(list.Pop());
		}
		m_RelayInfoPool.Add(obj);
	}
	
	public void DELETE_ReplayObjectInfo(Replay_Object_Info obj) {
		if ((null == obj) || (null == obj.m_Cur)) {
			return;
		}
		
		SimpleQue<Replay_Skill_info> que = obj.active_skill;
		while (que.Count > 0) {
			DELETE_ReplaySkillInfo(que.Pop());
		}
		
		m_ReplayObjectInfoPool.Add(obj);
	}
	
	public void DELETE_ReplaySkillInfo(Replay_Skill_info obj) {
		if ((null == obj) || (null == obj.m_Cur)) {
			return;
		}
		// Targets move into their pool and the skill's queue is emptied, so a reused skill starts
		// with no old targets.
		m_ReplayTargetInfoPool.AddRange(obj.m_TargetQue);
		obj.m_TargetQue.Clear();
		
		m_ReplaySkillInfoPool.Add(obj);
	}
	
	public void DELETE_SendWaitReplay(SendWaitReplay obj) {
		if ((null == obj) || (null == obj.m_Cur)) {
			return;
		}
		obj.Clear();
		m_SendWaitReplayPool.Add(obj);
	}
	
	public void DELETE_SendWaitReplay(SimpleQue<SendWaitReplay> queue) {
		if ((null == queue) || (queue.Count == 0)) {
			return;
		}
		while (0 < queue.Count) {
			DELETE_SendWaitReplay(queue.Pop());
		}
	}
	
	public void DELETE_SendStartTurnSKillinfo(SendStartTurnSkillInfo info) {
		if ((null == info) || (null == info.m_Cur)) {
			return;
		}
		info.Clear();
		m_SendStartTurnSkillInfoPool.Add(info);
	}
	
	public void DELETE_SendStartTurnSKillinfo(SimpleQue<SendStartTurnSkillInfo> queue) {
		if ((null == queue) || (queue.Count == 0)) {
			return;
		}
		while (0 < queue.Count) {
			DELETE_SendStartTurnSKillinfo(queue.Pop());
		} 
	}
	
	/// <summary>
	/// With flag set to true, the contained entries are released to their pool first. Otherwise
	/// they are only dropped from the list before the list is recycled.
	/// </summary>
	public void DELETE_StartTurnSKillinfoList(SimpleQue<SendStartTurnSkillInfo> list, bool flag = false) {
		if (null == list) {
			return;
		}
		if (true == flag) {
			while (!list.isEmpty()) {
				DELETE_SendStartTurnSKillinfo(list.Pop());
			} 
		}
		list.Clear();
		m_StartTurnSkillInfoListPool.Add(list);
	}
	
	public SimpleQue<Replay_Info> NEW_ReplayInfoList() {
		if (0 < m_RelayInfoListPool.Count) {
			SimpleQue<Replay_Info> instance = m_RelayInfoListPool[0];
			m_RelayInfoListPool.RemoveAt(0);
			return instance;
		}
		return new SimpleQue<Replay_Info>();
	}
	
	/// <summary>
	/// Follows the same rule as DELETE_StartTurnSKillinfoList; with flag set to true, every frame
	/// is also released through DELETE_ReplayInfo.
	/// </summary>
	public void DELETE_ReplayInfoList(SimpleQue<Replay_Info> list, bool flag = false) {
		
		if (null == list) {
			return;
		}
		if (true == flag) {
			while (!list.isEmpty()) {
				DELETE_ReplayInfo(list.Pop());
			}
		}
		list.Clear();
		m_RelayInfoListPool.Add(list);
	}

	//.  メモリプール
	// ゲーム終了時に一括で殺す.
	public void DestroyPoolObjects(){
		// Empties the pools only; objects currently held by queues or callers are not touched.
		m_RelayInfoListPool.Clear();
		m_RelayInfoPool.Clear();
		m_ReplayObjectInfoPool.Clear();
		m_ReplayTargetInfoPool.Clear();
		m_ReplaySkillInfoPool.Clear();
		m_SendWaitReplayPool.Clear();
		m_SendStartTurnSkillInfoPool.Clear();
		m_StartTurnSkillInfoListPool.Clear();
	}

	// リプレイ再生中かどうか
	// リプレイの描画を停止するため
	public bool isReplaying()	{
		return m_isStartReplay;
	}

	// ターンのデータを送信用に格納
	public bool SendData( ReplayType r_type )
	{
		// When not recording, nothing is flushed and false is returned. r_type is not used here.
		if (!m_isRecording) {
			return false;
		}
		// Moves the frame still being filled into the send queue, so the turn's last frame is
		// included.
		if (m_CurReplay != null) {
			m_TurnReplayList.Add(m_CurReplay);
			m_CurReplay = null;
		}

		return true;
	}

	// ▼ リプレイリスト
	// リプレイデータにオブジェクトのデータ追加
	private void AddReplay( CollisionObjectType _type, eSkillHit effect_type, Vector3 pos, Vector2 vel,  UInt64 _user_idx = 0, UInt16 _id = 0,int _stamina = 0, int _skill_energe = 0, SimpleQue<Replay_Skill_info> skill = null)
	{
		if (!CheckReplay()) {
			return;
		}
		
		m_CurReplay.object_list.Add(NEW_ReplayObjectInfo( _user_idx, _id, pos, vel , _stamina, _skill_energe, skill, _type, effect_type));
	}

	// リプレイに積む.
	private bool CheckReplay()	{
		if (!m_isRecording) {
			return false;
		}
		// Frames are keyed by seconds since SetTime. Two adds at 1.20 share one frame, and an add
		// at 1.25 pushes that frame into m_TurnReplayList and starts a new one.
		float game_time = Time.time - m_StartTime;
		// 限界値と現在時間が違った時
		if (m_CurReplay != null && m_CurReplay.game_time != game_time) {
			// 現在のリプレイをリストに追加してインスタンスを生成
			m_TurnReplayList.Add(m_CurReplay);
			m_CurReplay = NEW_ReplayInfo(game_time, ScreenAni.none);
			return true;
		}
		// 限界値が小さいかNULLのとき作成
		if (m_CurReplay == null ) {
			m_CurReplay = NEW_ReplayInfo(game_time, ScreenAni.none);
		}
		return true;
	}

	// ▼ リプレイリスト
	// リプレイに画面演出の設定
	public bool AddScreenAnimation(ScreenAni ani) {
		if (!CheckReplay()) {
			return false;
		}

		// The animation attaches to the frame for the current time and overwrites any earlier
		// value on that frame.
		m_CurReplay.ani_type = ani;
		return true;
	}
	
	// リプレイに積む.
	public void AddCookieData( Player p, CollisionObjectType _type = CollisionObjectType.None, eSkillHit effect_type = eSkillHit.none, SimpleQue<Replay_Skill_info> skill = null)
	{
		AddReplay( _type, effect_type, p.localPosition, p.rigidbody2D.velocity, p.UserIdx, p.ObjectID, p.Stamina, p.SkillEnergy, skill);
	}
	
	// リプレイに積む.
	public void AddBallData(Ball ball, CollisionObjectType _type = CollisionObjectType.None, eSkillHit effect_type = eSkillHit.none, SimpleQue<Replay_Skill_info> skill = null) {
		// Ball entries carry a zero user index, id, stamina and skill energy.
		AddReplay( _type, effect_type, ball.localPosition, ball.rigidbody2D.velocity, 0, 0, 0, 0, skill);
	}
	
	// ▲ リプレイリスト
	

	// リプレイデータ初期化
	public void ResetReplay()	{
		// Every queued frame and the frame in progress return to the pools, and pending received
		// lists are dropped from the queue.
		while( !m_TurnReplayList.isEmpty() ){
			DELETE_ReplayInfo(m_TurnReplayList.Pop());
		}
		m_TurnReplayList.Clear();
		
		DELETE_ReplayInfo(m_CurReplay);
		m_CurReplay = null;
		m_isStartReplay = false;
		m_ReceiveData.Clear();
	}

	// リプレイ記録開始
	public void SetTime()	{
		// Sets the zero point for the game_time of recorded frames.
		m_StartTime = Time.time;
		m_TurnStartTime = 0.0f;
	}

	// 記録中フラグセット
	public void SetRecording( bool is_recording )	{
		m_isRecording = is_recording;
	}
	// 記録フラグ取得
	public bool isRecording()	{
		return m_isRecording;
	}
	
	// リプレイしておく内容を設定
	public void StartTurnRecording(Player p)	{
		// Everything is added within one call, so with Time.time unchanged it lands in a single
		// frame: the ball first, then every other player after being set idle, then p last.
		ResetReplay();
		SetRecording(true);
		AddBallData(BaseMode.m_Ball);
		BaseMode.DoActionOfAll(delegate(Player child_p) {
			if(p == child_p){
				return;
			}
			child_p.ChangeConditionIdle();
			AddCookieData(child_p);
		}
		);
		AddCookieData(p);
	}

	// ターン終了
	public void EndTurnRecording()	{
		// Unlike StartTurnRecording, this records every player and sets none of them idle.
		ResetReplay();
		SetRecording(true);
		AddBallData(BaseMode.m_Ball);
		BaseMode.DoActionOfAll(delegate(Player child_p) {
			AddCookieData(child_p);
		});
	}

	// 送信データ取得
	public SimpleQue<Replay_Info>GetReplayDataList()	{
		// Returns the live queue itself; ResetReplay empties it.
		return m_TurnReplayList;
	}

	// シュートアニメーション
	private UInt16 m_OppentShooterID;
	public void SetShooterID( UInt16 cookie_id )	{
		m_OppentShooterID = cookie_id;
	}

	// 受け取り以前にアニメーションを開始する
	private void ShootAnimation() {
		// The stored shooter id is used only once, and 0 means no shooter is pending.
		if( m_OppentShooterID == 0 ) return;

		Player player = BaseMode.FindCookie (m_OppentShooterID, false);
		m_OppentShooterID = 0;
		if( player == null ) return;

		player.AddCondition(PlayerConditon.CheckShootCondition);
		player.m_IsIndicate			= false;		// 狙い解除
	}

	// リプレイ情報を受け取る
	public void ReceiveData(SimpleQue<Replay_Info> list, ReplayType r_type)	{
		// Receiving data stops local recording.
		m_isRecording = false;
		GameManager.SetRoutineFlag(false);
		
		// Only a FIRST packet sets the timing base: the arrival time and the first frame's
		// game_time, which ShowReplay uses to map sender time onto local time. It marks the replay
		// as started even when the list is empty.
		if (r_type == ReplayType.FIRST) {
			if (list != null && list.Count > 0) {
				
				m_RecvPacketTime = Time.time;
				// 送られて来た時間と現在のターン時間の差分を渡す
				m_TurnStartTime = list.Front().game_time;

				// 相手シュートの場合はアニメーションをここで
				ShootAnimation ();
			}
			m_isStartReplay = true;
			Debug.Log("------------------------ReceiveData m_isStartReplay : " + m_isStartReplay);
		}

		// リストデータ追加
		m_ReceiveData.Add( new ReceiveReplayData( list, r_type ) );
	}

	// 　デコードをGameManagerで柵 -> ライフサイクルで呼び出し
	public void Decoding() {
		// リプレイ再生中か、または1ターン進行していないならデコードは行わない
		if (!m_isStartReplay) {
			return;
		}

		// もしゲームの進行段階がターン終了していない場合はジョブに積み、リプレイを再生してても再開することはない。
		if( GameManager.m_CompleteState != eCreateRoomState.COMPLETE )
		{
			// Nothing is decoded until the room state is COMPLETE.
			return;
		}

		// リプレイフラグが経っていたら チェンジ
		if (GameManager.EqualState(FlowState.PLAYER_CONTROL)) { 
			// Switches from player control to SHOW_REPLAY through a queued job, and decoding waits
			// until the state has actually changed.
			m_Manager.PushChangeFlowStateJob(null, FlowState.SHOW_REPLAY);
		}

		// リプレイ状態になっていなかったらデコードの必要はない
		if (!GameManager.EqualState(FlowState.SHOW_REPLAY)) {
			return;
		}

		// データカウントが0以上のとき
		if (0 < m_ReceiveData.Count) {
			// Only the oldest received list is handled per call. It is removed once ShowReplay
			// reports it finished, and removing a LAST list ends the replay.
			ReceiveReplayData data = m_ReceiveData[0];
			if (ShowReplay(data.type, data.list)) {
				// ShowReplayがtrueを返したときはデコードが完了しているので必要なくなったReceiveDataをを消す。
				DELETE_ReplayInfoList(data.list);
				m_ReceiveData.RemoveAt(0);

				if (data.type == ReplayType.LAST) {
					m_isStartReplay = false;

				}			
				Debug.Log("data . type  ----- ReplayType.LAST : " + m_isStartReplay);
			}
		}
	}

	// リプレイを再生して、消化できたらtrueを返す.delete意
	private bool ShowReplay(ReplayType r_type, SimpleQue<Replay_Info> data)
	{
		// データがなかったらtrue。
		if( data == null || data.isEmpty() ) {
			// An empty or null list counts as finished, so Decoding can remove it.
			return true;
		}
	    
	    // これから差し込むデータ
	    Replay_Info instance = data.Front();

	    // 起動時と現在と受取時と到達時
		// replay 自体の経過時間 - ターン開始からの現在時刻 - 受取開始からの経過時間
		float time = instance.game_time - m_TurnStartTime - (Time.time - m_RecvPacketTime );
		// time is how long this frame must still wait. With m_TurnStartTime at 2.0 and a frame at
		// 2.5, 0.3 s after arrival gives 0.2, so the frame waits; at 0.5 s the value reaches 0 and
		// the frame plays.
		if (0 < time) {
			return false;
		}
		
		// リプレイに画面演出がついていたとき
		if (instance.ani_type != ScreenAni.none) {
			// The screen animation starts before the frame's objects are applied.
			GameManager.OnReplayScreenAnimationEvent(instance.ani_type);
		}

		// 画面演出を開始してから追加パケットを取り出す必要があるので、このコーディング
		SimpleQue<Replay_Object_Info> list = instance.object_list;
		foreach (Replay_Object_Info obj in list)
		{
			// Each object entry applies its recorded state through its own Decoding.
			obj.Decoding();
		}

		// リプレイデータに追加されているオブジェクトを映像に反映したらデータを削除する
		DELETE_ReplayInfo(data.Pop());
		
		// At most one frame plays per call, and the list is reported finished only on a later call
		// that finds it empty.
		return false;
	}
}
