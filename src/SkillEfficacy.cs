/*
 * Base for a single skill effect. Init stores the caster, ID, efficacy value and start and target
 * info. Apply runs ApplySkillEffect on each target when IsApplySkillEffect allows it, records
 * replay data on cookies and balls, then calls SkillEffectAnimation once. EndSkill calls
 * EndSkillTarget per target, and subclasses override these hooks and the replay encode/decode
 * pair. A per-player hit counter lets subclasses spot repeat hits.
 */
using System.Collections.Generic;

public class SkillEfficacy {
	protected Player m_Player;
	/// <summary>
	/// Raw value from Init; the subclass decides whether it is a flat amount, a multiplier, a
	/// percent or a radius.
	/// </summary>
	protected float m_EfficacyValue;
	protected int	m_SubDuration;
	public	skillstartinfo m_SkillStartInfo {get; private set;}
	public skilltargetinfo m_SkillTargetInfo {get; private set;}

	/// <summary>
	/// False makes IsApplySkillEffect return true whatever the mode or turn.
	/// </summary>
	protected bool	m_isCheckSKillEffect;

	public ushort ID{get; private set;}

	public SkillEfficacy(){
		m_isCheckSKillEffect = true;
	}

	public SkillEfficacy(bool isEffect){
		m_isCheckSKillEffect = isEffect;
	}

	/// <summary>
	/// Truncates toward zero, e.g. 7.9 gives 7 and -2.5 gives -2.
	/// </summary>
	protected int m_EfficacyValueToInt{
		get{return (int)m_EfficacyValue;}
	}

	protected virtual void SetID(ushort _id){
		ID = _id;
	}

	public virtual bool IsActiveNow(){return true;}

	/// <summary>
	/// Counts sightings per 'UserIdx_ObjectID' key; created on first use.
	/// </summary>
	Dictionary<string, ushort> m_CollisionDic;

	protected bool containCollisionDic(Player p){
		if(m_CollisionDic == null)
			m_CollisionDic = new Dictionary<string, ushort>();

		// User 5 with object 2 gives the key '5_2'.
		string key = string.Format("{0}_{1}", p.UserIdx, p.ObjectID);

		// Every sighting after the first returns true and raises the count.
		if(m_CollisionDic.ContainsKey(key)){
			m_CollisionDic[key]++;
			return true;
		}
		m_CollisionDic.Add(key, 1);
		return false;
	}

	protected void ClearCollisionDic(){
		if(m_CollisionDic != null)
			m_CollisionDic.Clear();
	}

	public virtual void Init(Player player, ushort id, float efficacyVariable, skillstartinfo start_info, skilltargetinfo target_info, SkillDefine.BaseSkillController controller){
		ID					= id;
		m_Player			= player;
		m_EfficacyValue		= efficacyVariable;
		m_SkillStartInfo	= start_info;
		m_SkillTargetInfo	= target_info;
	}
	// 타겟에 직접적으로 변화를 가하는 코드를 넣는다
	public virtual void Apply(List<BaseObject> targetObjs){
		//적용 시작
		for(int i = 0 ; i < targetObjs.Count; i++){
			BaseObject bo = targetObjs[i];

			if(IsApplySkillEffect())
				ApplySkillEffect(bo);

			if(bo is CookieBallBase)
			{
				// Cookies and balls record replay data unless they are a Player for which Compare
				// with the caster is true.
				if(!(bo is Player) || !(bo as Player).Compare(m_Player))
					(bo as CookieBallBase).AddReplaySkillData(CollisionObjectType.None, null);
			}
		}
		SkillEffectAnimation();
	}

	bool IsApplySkillEffect(){
		// In effect LOCAL and AI modes always apply, since the AI clause covers !m_MyTurn and the
		// last clause covers m_MyTurn; other modes apply only on this client's turn, unless the
		// check is turned off.
		return (!m_isCheckSKillEffect || 
			GameManager.m_GameMode == eGameMode.LOCAL || 
			(GameManager.m_GameMode == eGameMode.AI && !BaseMode.m_MyTurn) ||
			BaseMode.m_MyTurn);
	}

	public virtual void ApplySkillEffect(BaseObject bo){}

	public virtual void SkillEffectAnimation(){}

	#region new ReplaySystem
	public virtual void CreateJsonArrayData(SimpleJSON.JSONArray node){}

	public virtual void DecodeJsonArrayData(params object[] args){}
	#endregion

	public virtual void EndSkill(List<BaseObject> targetObjs){
		// By default each target in targetObjs gets EndSkillTarget; overrides may track their own
		// objects instead.
		for(int i = 0 ; i < targetObjs.Count ; i++ )
			EndSkillTarget(targetObjs[i]);
	}

	public virtual void EndSkillTarget(BaseObject bo){}

	public virtual void EndSubSkillDuration(){}
}
