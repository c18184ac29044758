/*
 * Attaches a pooled trigger-circle effect to each living Player target; whatever enters the circle
 * is hit through GameManager.OnDamageEvent or BaseMode.RequestHitEvent. Effects move from an idle
 * queue to an active queue when attached. EndSkill returns every active effect to the idle queue
 * under EffectManager. containCollisionDic keeps each player to one effect until EndSkill clears
 * it.
 */
using UnityEngine;
using System.Collections.Generic;

public class SkillEffectDamage : SkillEfficacy {
	
	/// <summary>
	/// Idle effects ready for reuse; Init seeds it with one.
	/// </summary>
	SimpleQue<PoolObject>	m_EffectQue;
	/// <summary>
	/// Effects currently attached to targets.
	/// </summary>
	SimpleQue<PoolObject>	m_ActiveEffectQue;

	/// <summary>
	/// Players already hit while their Send_Effect_Type is cookie_web_damage; further triggers from
	/// them are ignored.
	/// </summary>
	List<Player>			m_playerList;
	public SkillEffectDamage(){
		Utility.NewList(ref m_playerList);
	}

	public override void Init(Player player, ushort id, float efficacyVariable, skillstartinfo start_info, skilltargetinfo target_info, SkillDefine.BaseSkillController controller){
		// base.Init must run first, since CreateDamageEffect reads m_Player.LayerNum and
		// m_EfficacyValue.
		base.Init(player, id, efficacyVariable, start_info, target_info, controller);
		m_EffectQue = new SimpleQue<PoolObject>();
		m_ActiveEffectQue = new SimpleQue<PoolObject>();
		m_EffectQue.Add(CreateDamageEffect());
	}

	public override void ApplySkillEffect(BaseObject bo){
		if(!(bo is Player))
			return;

		Player p = bo as Player;

		//적용 시작 
		if(p.isDead)
			return;

		// A second application to the same player is skipped, so each player carries at most one
		// effect until EndSkill.
		if(containCollisionDic(p))
			return;

		EffectBehaviour ef = Pop();

		ef.SetActive(true);

		Utility.MoveChildObject(bo.transform, ef.transform, true, true);

		m_ActiveEffectQue.Add(ef);
	}


	public override void EndSkill(List<BaseObject> targetObjs){

		// Each active effect is moved back under EffectManager and hidden before it rejoins the
		// idle queue.
		while(m_ActiveEffectQue.Count > 0){
			var effectObj = m_ActiveEffectQue.Pop();
			effectObj.Parent = SingletonObject<EffectManager>.Instance.transform;
			effectObj.SetActive(false);
			m_EffectQue.Add(effectObj);
		}
		// Clearing the dictionary lets the same players receive an effect on the next activation.
		ClearCollisionDic();
		base.EndSkill(targetObjs);
	}

	EffectBehaviour Pop(){
		// A new effect is built when the idle queue is empty.
		return m_EffectQue.Count > 0 ? (EffectBehaviour)m_EffectQue.Pop() : CreateDamageEffect();
	}

	EffectBehaviour CreateDamageEffect(){

		GameObject go = new GameObject("damage_effect");
		// The effect takes the caster's layer, and the trigger radius below equals the efficacy
		// value.
		go.layer = m_Player.LayerNum;
		var ef = go.AddComponent<EffectBehaviour>();
		ef.Parent = SingletonObject<EffectManager>.Instance.transform;

		// In multiplayer only the client whose turn it is applies damage; other modes apply it
		// directly.
		if(GameManager.m_GameMode == eGameMode.MULTI)
			ef.m_TriggerEnter = MultiDamage;
		else
			ef.m_TriggerEnter = LocalDamage;

		CircleCollider2D col = go.AddComponent<CircleCollider2D>();
		col.radius = m_EfficacyValue;
		col.isTrigger = true;
		ef.SetActive(false);

		return ef;
	}

	void LocalDamage(GameObject go){
		Player p = go.GetComponentInParent<Player>();

		GameManager gm = SingletonObject<GameManager>.Instance;

		if(p == null || p.isDead)
			return;
		
		if(p.Send_Effect_Type == eSkillHit.cookie_web_damage){
			if(!m_playerList.Contains(p))
				m_playerList.Add(p);
			else
				return;
		}

		// When OnDamageEvent returns true the hit is recorded for replay on the player; otherwise
		// it goes to BaseMode.RequestHitEvent.
		if(gm.OnDamageEvent(p, m_Player))
			p.AddReplaySkillData(CollisionObjectType.Other_team_Cookie, null);
		else
			BaseMode.RequestHitEvent(m_Player, p);
	}

	void MultiDamage(GameObject go){
		if(!BaseMode.m_MyTurn)
			return;

		LocalDamage(go);
	}
}
