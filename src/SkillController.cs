/*
 * Runs one player's skill lifecycle. CheckStart activates the main skill once skill energy is
 * full, applies the sub skill while the main skill is on, and hands queued replay info to the
 * player. CheckEndSkill counts the retained turns down, and EndSkill ends every active efficacy
 * and zeroes skill energy. Ball-spin efficacies sit in a separate list with their own flag and end
 * only through EndBallSpinSkill. The replay methods save and restore the active flag, the turns
 * left and each active efficacy's own data, and ApplyReplaySkillEfficacy applies recorded
 * efficacies again to the objects named in a queue.
 */
using System;
using System.Text;

using SkillDefine;

public class SkillController : BaseSkillController{

	/// <summary>
	/// True while the main skill runs; CheckSKill sets it and EndSkill clears it.
	/// </summary>
	bool	m_ActiveSkill;
	/// <summary>
	/// Set when a ball-rotation efficacy is applied; only EndBallSpinSkill clears it.
	/// </summary>
	bool	m_ActiveBallSpin;
	/// <summary>
	/// Turns left before CheckEndSkill ends the skill, seeded from the skill's duration.
	/// </summary>
	int		m_RetainedTurn;
	/// <summary>
	/// Once a start_turn check sets it, CheckStart stops applying the sub skill; this class never
	/// clears it.
	/// </summary>
	public bool	m_isStartTurnActive{get; set;}

	public SkillController() : base(){}

	#region new ReplaySystem
	public SimpleJSON.JSONArray CreateJsonArrayData(){

		SimpleJSON.JSONArray node = new SimpleJSON.JSONArray();
		// The first element is 'active,turns', e.g. '1,2' for an active skill with two turns left.
		node.Add(new SimpleJSON.JSONData(string.Format("{0},{1}", m_ActiveSkill ? 1 : 0, m_RetainedTurn)));
		StringBuilder sb = new StringBuilder();
		foreach(SkillEfficacy item in m_ActiveEfficacies){
			// efficacy type
			SimpleJSON.JSONArray sub_node = new SimpleJSON.JSONArray();
				item.CreateJsonArrayData(sub_node);
			if(sb.Length > 0)
				sb.Append("@");

			// Each efficacy is written as its ID, '^' and its own JSON array text, and entries are
			// joined with '@'.
			sb.Append(string.Format("{0}^{1}", item.ID, sub_node.ToString()));
		}
		node.Add(new SimpleJSON.JSONData(sb.ToString()));
		return node;
	}

	public void DecodeJsonArrayData(SimpleJSON.JSONNode node){

		string[] sArray = Utility.GetSplit(node[0].Value, ',');
		// Reads back the 'active,turns' pair written by CreateJsonArrayData.
		m_ActiveSkill		= Convert.ToInt32(sArray[0]) == 1;
		m_RetainedTurn		= Convert.ToInt32(sArray[1]);

		sArray = Utility.GetSplit(node[1].Value, '@');

		if(sArray == null)
			return;

		for(int i = 0 ; i < sArray.Length ; i++){
			string[] sArray2 = Utility.GetSplit(sArray[i], '^');
			ushort efficacy_type = Convert.ToUInt16(sArray2[0]);

			SkillEfficacy efficacy = null;
			// Efficacy IDs missing from m_SkillEfficacyDicByID are skipped; known ones decode
			// their own data and become active again.
			if(m_SkillEfficacyDicByID.TryGetValue(efficacy_type, out efficacy))
			{
				efficacy.DecodeJsonArrayData(new object[]{sArray2[1]});
				m_ActiveEfficacies.Add(efficacy);
			}
		}
	}
	#endregion

	public bool isShootSkill(){
		return true;
	}

	public bool isActiveSkill(){
		// 켜놓고 발동시키는 스킬인지?
		return m_SkillInfo.use_type == 0;
	}

	/// <summary>
	/// Blue owns the turn when BaseMode.m_MyTurn is true and red owns it when it is false; any
	/// other pairing counts as the opponent's turn.
	/// </summary>
	SkillStartTurn CookieTurn(){
		bool myTurn = BaseMode.m_MyTurn;
		if((myTurn && m_Player.m_MyColor == Team_Color.blue) || (!myTurn && m_Player.m_MyColor == Team_Color.red))
			return SkillStartTurn.my_turn;
		else
			return SkillStartTurn.op_turn;
	}

    /// <summary>
    /// 스킬이 시작할지 판별
    /// </summary>
	/// <param name="bo">==NULL -> start_turn, !=NULL contact.</param>
	public SimpleQue<SendStartTurnSkillInfo> CheckStart(SkillStartCondition startCondition, BaseObject bo){
		// A start needs full skill energy or an already active skill.
		if(!m_Player.isMaxSkillEnergy() && !m_ActiveSkill)
			return null;

		// Nothing starts while the player is changing ball or is control-locked.
		if(m_Player.IsChangeBall || m_Player.m_isControlLock)
			return null;

		var cookie_turn = CookieTurn();

		// CheckSKill is passed as the callback; it changes state only while the skill is still
		// inactive.
		if(!m_ActiveSkill)
			ActiveSkill(m_mainSkill, bo, startCondition, cookie_turn, CheckSKill);

		if(m_ActiveSkill && !m_isStartTurnActive){

			if(startCondition == SkillStartCondition.start_turn)
				m_isStartTurnActive = true;

			ActiveSkill(m_SubSkill, bo, startCondition, cookie_turn, ()=>{});
		}

		// With nothing queued in m_SendSkillInfo the caller gets null.
		if(m_SendSkillInfo.Count == 0)
			return null;
		
		var list = Singleton<ReplayController>.Instance.NEW_StartTurnSkillInfoList();

		// Only start_turn checks add per-skill send entries; contact checks return the list
		// without adding to it, but still record replay data.
		if(startCondition == SkillStartCondition.start_turn){
			foreach(Replay_Skill_info item in m_SendSkillInfo){
				var senditem = Singleton<ReplayController>.Instance.NEW_SendStartTurnSkillInfo(m_Player.UserIdx, m_Player.ObjectID, item.active_skill_id);
				list.Add(senditem);
			}
		}

		m_Player.AddReplaySkillData(CollisionObjectType.None, m_SendSkillInfo);

		// Cleared so the next check starts with an empty queue.
		m_SendSkillInfo.Clear();

		return list;
	}

	void CheckSKill(){
		if(m_ActiveSkill)
			return;

		// Null skill info gives one turn; a duration of 3 lets CheckEndSkill run three times (3,
		// 2, 1, then 0) before the skill ends.
		m_RetainedTurn = (m_SkillInfo == null) ? 1 : m_SkillInfo.duration;

		m_ActiveSkill = true;
	}

	public void ApplyReplaySkillEfficacy(SimpleQue<Replay_Skill_info> queue){

		if(queue == null || queue.Count == 0)
			return;

		// Each recorded skill rebuilds m_TargetObjs from its target queue; a target that cannot be
		// found, or an unknown efficacy ID, returns at once and leaves the rest of the queue
		// unprocessed.
		while(queue.Count > 0)
		{
			var skillInfo = queue.Pop();

			var q  = skillInfo.m_TargetQue;
			m_TargetObjs.Clear();

			while(q.Count > 0)
			{
				var item = q.Pop();
				CookieBallBase bo = BaseMode.FindObject(item.ID, item.user_idx);

				if(bo == null)
					return;
				
				m_TargetObjs.Add(bo);
			}

			SkillEfficacy efficacy = null;

			if(!m_SkillEfficacyDicByID.TryGetValue(skillInfo.active_skill_id, out efficacy))
				return;

			efficacy.Apply(m_TargetObjs);

			// IDs from 20000 to 20003 go to the ball-spin list and set the spin flag; any other ID
			// turns the main skill on through CheckSKill.
			if(skillInfo.active_skill_id >= 20000 && skillInfo.active_skill_id <= 20003){
				m_ActiveBallSpin = true;
				if(!m_ActiveBallEfficacies.Contains(efficacy))
					m_ActiveBallEfficacies.Add(efficacy);
			}else{
				CheckSKill();
				if(!m_ActiveEfficacies.Contains(efficacy))
					m_ActiveEfficacies.Add(efficacy);
			}
		}
	}

	public void ApplyBallRotationAndSendReplayData(CookieBallBase ballobj, ushort id){
		// Applies the spin efficacy, records the send queue on the ball object, then empties the
		// queue.
		ApplyBallRotationEfficacy(id);
		ballobj.AddReplaySkillData(CollisionObjectType.None, m_SendSkillInfo);
		m_SendSkillInfo.Clear();
	}

	// 볼회전효과 적용
	public void ApplyBallRotationEfficacy(ushort id){
		SkillEfficacy efficacy = null;
		if(!m_SkillEfficacyDicByID.TryGetValue(id, out efficacy))
			return;

		m_ActiveBallSpin = true;
		// Applied through ApplyEfficacy with no target object.
		ApplyEfficacy(efficacy, null, true);

		if(!m_ActiveBallEfficacies.Contains(efficacy))
			m_ActiveBallEfficacies.Add(efficacy);
	}

	// 스킬 기간을 계산
	// 스킬 종료
	public void CheckEndSkill(Action callback = null){
		// callListner keeps the callback from running twice: when the skill ends here, the
		// callback runs inside that branch and is skipped below.
		bool callListner = true;
		// 스킬을 사용중이지 않는 경우 스킵한다.
		if(!m_ActiveSkill){
			if(callback != null)
				callback();
			return;
		}

		// Sub-skill durations tick before the turn count drops.
		EndSubSkill();

		// 스킬을 사용중일 경우 턴을 넘긴다.
		m_RetainedTurn--;
		// A retained count of 1 drops to 0 here and ends the skill in this call.
		if(m_RetainedTurn <= 0){
			callListner = false;
			EndSkill();
			if(callback != null)
				callback();
		}

		if(callListner && callback != null)
			callback();
	}

	// 스킬을 종료한다.
	public void EndSkill(Action callback = null){
		if(!m_ActiveSkill){
			if(callback != null)
				callback();
			return;
		}

		// 스킬을 종료하고 적용되어있던 효과들을 모두 종료한다.
		if(m_ActiveEfficacies != null){
			for(int i = 0 ; i < m_ActiveEfficacies.Count; i++){
				// SearchTarget is called with each efficacy's target info before its EndSkill
				// reads m_TargetObjs, and the list is cleared after each one so targets do not
				// carry over.
				SearchTarget(m_ActiveEfficacies[i].m_SkillTargetInfo);
				m_ActiveEfficacies[i].EndSkill(m_TargetObjs);
				m_TargetObjs.Clear();
			}
		}

		m_ActiveEfficacies.Clear();
		m_ActiveSkill = false;

		if(m_Player == null)
			return;
		
		// Ending resets skill energy to zero and calls ChangeSkine(false); a null player skips
		// both.
		m_Player.SetSkillEnergy(0);
		m_Player.ChangeSkine(false);
	}

	// 볼회전 스킬을 종료한다.
	public void EndBallSpinSkill(Action callback = null){
		if(!m_ActiveBallSpin){
			if(callback != null)
				callback();
			return;
		}

		if(m_ActiveBallEfficacies != null){
			for(int i = 0 ; i < m_ActiveBallEfficacies.Count; i++){
				SearchTarget(m_ActiveBallEfficacies[i].m_SkillTargetInfo);
				m_ActiveBallEfficacies[i].EndSkill(m_TargetObjs);
				m_TargetObjs.Clear();
			}
		}

		m_ActiveBallEfficacies.Clear();
		m_ActiveBallSpin = false;

		if(callback != null)
			callback();
	}

	public void EndSubSkill(Action callback = null){
		if(!m_ActiveSkill){
			if(callback != null)
				callback();
			return;
		}

		// Each active efficacy runs EndSubSkillDuration, while the main skill stays on.
		if(m_ActiveEfficacies != null)
			for(int i = 0 ; i < m_ActiveEfficacies.Count; i++)
				m_ActiveEfficacies[i].EndSubSkillDuration();
	}

	public bool CheckOpTurnActiveSkill(){
		bool ret = false;
		// Returns true only when CheckDictionary returns false both for start_turn in m_mainSkill
		// and for op_turn in that entry.
		if(!Utility.CheckDictionary(SkillStartCondition.start_turn, m_mainSkill))
			ret = !Utility.CheckDictionary(SkillStartTurn.op_turn, m_mainSkill[SkillStartCondition.start_turn]);
		return ret;
	}
}
