/*
 * Player state machine built on ByTheTale.StateMachine: it registers the player states, gives each
 * one the Player, and keeps a priority queue of pending conditions. Each update, a state reads the
 * top condition through ConditionPeek and then clears the queue. AddCondition fills the queue from
 * outside.
 */
using UnityEngine;
using ByTheTale.StateMachine;


[System.Serializable]
public class PlayerFSM : MachineBehaviour<PlayerStateBase, PlayerFSM> {

	public Player m_Player;
	[HideInInspector] PriorityQueue<PlayerConditon> m_ConditionQueue;

	/// <summary>
	/// Creates the condition queue. AddCondition, ConditionPeek and ClearCondition all use it, so
	/// Awake must run first.
	/// </summary>
	public void Awake() {
		m_ConditionQueue = new PriorityQueue<PlayerConditon>();
	}

	/// <summary>
	/// Drops queued conditions and any pending next state before forcing Idle, so nothing queued
	/// for the old state is acted on after the reset.
	/// </summary>
	public void SetDefaultState() {
		ClearCondition();

		m_nextState = null;
		forcingChangeState<IdleState>(false);
	}

	public override void OnAddStates() {
		AddState<ShootState>();
		AddState<Beshot1State>();
		AddState<Beshot2State>();
		AddState<Beshot3State>();
		AddState<DeadState>();
		AddState<DeadAgoState>();
		AddState<Fail1State>();
		AddState<Fail2State>();
		AddState<IdleState>();
		AddState<Shoot1State>();
		AddState<Shoot2State>();
		AddState<Shoot3State>();
		AddState<ShootCancelState>();
		AddState<SuccessState>();
		AddState<ActiveSkillState>();
		AddState<ActiveSkill2State>();
		AddState<FreezeState>();
		SetInitialState<IdleState>();
		// Runs after all AddState calls so that each registered state receives the Player.
		foreach(var state in m_states) {
			state.Value.SetPlayer(m_Player);
		}
	}

	/// <summary>
	/// Conditions are silently dropped while the Spine animator's GameObject is inactive in the
	/// hierarchy.
	/// </summary>
	public void AddCondition(PlayerConditon condition) {
		if(m_Player.SpineAnimator.gameObject.activeInHierarchy)
			m_ConditionQueue.Add(condition);
	}

	public PlayerConditon ConditionPeek() {
		return m_ConditionQueue.Peek();
	}

	public void ClearCondition() {
		m_ConditionQueue.Clear();
	}
}
