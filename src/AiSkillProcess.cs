/*
 * Picks and starts the AI's skill action for this turn. Enter first lets ProcessMain choose among
 * cookies with a usable skill. Failing that, it takes the first cookie in the attack-power list
 * that Find_UserCookie_ByStamina can pair with a target, and failing that a random pair. Each
 * choice is stored in AiMgr. On the first frame that passes CheckGameState, Update turns m_eAST
 * into the next AI state. Decide_Skill_Action maps cookie ids to skill types, and the Check_
 * methods test whether each type has a usable target.
 */
using UnityEngine;
using System.Collections.Generic;

// 스킬 허가/로직 정보
// 쿠키는 3마리중 우선순위 로직이 있다
// 1) 스킬 발동 가능한 쿠키가 있으면 스킬 사용
// 2) 스킬 쿠키가 없으면 공격력이 강한 쿠키를 찾아서 스킬없이 공격
// 3) 1,2 조건을 만족 못 시키는 경우 아무 쿠키나 선택해서 공격
public class AiSkillProcess : BaseFsm
{
	float m_Time;	
	eAiSkillType m_eAST;
	Vector3 m_BallPos;

	Vector3 m_PosGolPostOfUser = new Vector3(0, -9, 0);

	public AiSkillProcess()
	{

	}

	public override void Enter(MsgBase _msg)
	{
		base.Enter(_msg);		
		m_Time = 0;
		m_eAST = eAiSkillType.SKIP;
		// This is only a start value; Check_ThroughShoot overwrites this field with each ball it
		// tests.
		m_BallPos = BaseMode.m_Ball.transform.position;
				
		List<CookieDetail> ast_list = AiUtility.Get_Cookie_ActivateSkill(false);
		// Get_Cookie_ActivateSkill may return null, in which case only the fallbacks below run.
		if (null != ast_list)
		{			
			bool found = ProcessMain(ast_list, out m_eAST);
			if (true == found)
			{
				Debug.LogFormat("<color=yellow>AiSkillProcess@ 스킬 쿠키 선택해서 스킬 공격</color>");
				return;
			}
		}
		
		Player user_cookie_obj = null;
		Player ai_cookie_obj = null;
		
		ast_list = AiUtility.Get_Cookie_ByAttackPower(false);
		int count = ast_list.Count;

		for (int i = 0; i < count; ++i)
		{	
			ai_cookie_obj = ast_list[i].cookie_obj;
			
			if (AiUtility.Find_UserCookie_ByStamina(ai_cookie_obj, out user_cookie_obj))
			{
				Debug.LogFormat("<color=yellow>AiSkillProcess@ 공격력 강한 쿠키 선택해서 직접 공격</color>");
				SingletonObject<AiMgr>.Instance.SetTarget(ai_cookie_obj, user_cookie_obj);
				return;
			}
		}
		
		Debug.LogFormat("<color=yellow>AiSkillProcess@ 아무 쿠키나 선택</color>");
		// The fallback paths leave m_eAST at SKIP, so Update sends them to ARROW_PULL.
		AiUtility.Find_UserCookie_ByRandom(out ai_cookie_obj, out user_cookie_obj, null);
		SingletonObject<AiMgr>.Instance.SetTarget(ai_cookie_obj, user_cookie_obj);
	}

	public override void Update()
	{
		if (false == CheckGameState())
			return;

		m_Time += Time.deltaTime;

		// CHANGE_BALL has no case, so like SKIP it falls to the default ARROW_PULL. SHOOT, LASER
		// and HEAL all lead to STRAIGHT_SHOOT.
		switch (m_eAST)
		{
		case eAiSkillType.SELF_SHOOT:							// 졸고있는 자
			SingletonObject<AiMgr>.Instance.SetState(eAiState.SELF_SHOOT);
			break;

		case eAiSkillType.THROUGH_SHOOT:						// 준비운동
			SingletonObject<AiMgr>.Instance.SetState(eAiState.ROTATION_SHOOT);				
			break;

		case eAiSkillType.SHOOT:								// 골밟기
			SingletonObject<AiMgr>.Instance.SetState(eAiState.STRAIGHT_SHOOT);		
			break;

			// 직접공격
		case eAiSkillType.ATTACK:
			SingletonObject<AiMgr>.Instance.SetState(eAiState.ARROW_PULL);
			break;

		case eAiSkillType.LASER:
			SingletonObject<AiMgr>.Instance.SetState(eAiState.STRAIGHT_SHOOT);
			break;
			
		case eAiSkillType.HEAL:									// 德
			SingletonObject<AiMgr>.Instance.SetState(eAiState.STRAIGHT_SHOOT);
			break;

		default:
			SingletonObject<AiMgr>.Instance.SetState(eAiState.ARROW_PULL);
			break;
		}
	}
	
	/// <summary>
	/// Ids not listed return SKIP.
	/// </summary>
	public static eAiSkillType Decide_Skill_Action(ushort cookie_id)
	{
		switch (cookie_id)
		{
		case 3:			// 크샤트리아
		case 7:			// 현명한 사람
		case 9:			// 왕족의 자식
		case 13:		// 무사의 미련
		case 20:		// 레이저 캐논
		case 22:		// 내층의 비기				
		case 24:		// 멀고 먼 산의 전설
		case 25:		// 동층의 매장인
			return eAiSkillType.LASER;

		case 10:		// 준비운동
			return eAiSkillType.THROUGH_SHOOT;
		
		case 2:			// 으른의 한방
		case 17:		// 금강 불괴
		case 19:		// 벌크업
			return eAiSkillType.ATTACK;

		case 1:			// 골밟기
			return eAiSkillType.SHOOT;
		
		case 27:		// 졸고있는 자
			return eAiSkillType.SELF_SHOOT;

		case 28:			// 德
			return eAiSkillType.HEAL;

		case 15:		// 마법사
			Debug.LogFormat("<color=yellow>마법사 스킬 발동</color>");
			return eAiSkillType.CHANGE_BALL;
		}

		return eAiSkillType.SKIP;
	}
	
	/// <summary>
	/// Sorts candidates into three tiers and uses the first tier that is not empty. self_list
	/// (SELF_SHOOT and THROUGH_SHOOT) and ball_list (SHOOT and CHANGE_BALL) each yield a random
	/// member. Otherwise the ATTACK, HEAL or LASER match found last in list order wins, because
	/// each later match overwrites the earlier one. Returns false with SKIP when nothing matched.
	/// </summary>
	public bool ProcessMain(List<CookieDetail> list, out eAiSkillType eAST)
	{
		eAST = eAiSkillType.SKIP;		
		Player find_cookie_obj = null;
		Player find_ai_cookie_obj = null;
		eAiSkillType find_eAST = eAiSkillType.SKIP;
		List<CookieDetail> self_list = null;
		List<CookieDetail> ball_list = null;
		CookieDetail cd = null;
		int int_v = 0;
		
		int count = list.Count;

		for (int i = 0; i < count; ++i)
		{
			int_v = 0;
			cd = list[i];
			Player ai_cookie_obj = cd.cookie_obj;
			
			switch (cd.ast)
			{
			case eAiSkillType.SELF_SHOOT:
				if (Check_SelfShootForGoal(ai_cookie_obj, out int_v))
				{
					if (null == self_list) self_list = new List<CookieDetail>();
					// Writes int_v onto the entry from the caller's list itself, not onto a new
					// entry.
					cd.int_v = int_v;
					self_list.Add(cd);
				}

				break;

			case eAiSkillType.THROUGH_SHOOT:
				if (Check_ThroughShoot(ai_cookie_obj, out int_v))
				{
					if (null == self_list) self_list = new List<CookieDetail>();
					cd.int_v = int_v;
					self_list.Add(cd);
				}
				break;

			case eAiSkillType.SHOOT:
				if (Check_ShootForGoal(ai_cookie_obj, out int_v))
				{
					if (null == ball_list) ball_list = new List<CookieDetail>();
					cd.int_v = int_v;
					ball_list.Add(cd);
				}
				
				break;

			case eAiSkillType.CHANGE_BALL:					// 마법사

				Player direct_obj;
				// Ignores the listed cookie and searches every cookie from
				// BaseMode.GetTeam(false), so the stored shooter may differ from the skill owner.
				if (Check_DirectShoot(out direct_obj, out int_v))
				{
					if (null == ball_list) ball_list = new List<CookieDetail>();
					CookieDetail cd_temp = new CookieDetail();
					cd_temp.SetCookieValue(direct_obj, int_v);
					ball_list.Add(cd_temp);
				}

				break;

			case eAiSkillType.ATTACK:

				Player attack_obj;
				if (Check_MinStamina(ai_cookie_obj, out attack_obj, true))
				{
					find_eAST = cd.ast;
					find_cookie_obj = attack_obj;
					find_ai_cookie_obj = ai_cookie_obj;
				}

				break;

			case eAiSkillType.HEAL:				// 德

				Player heal_obj;
				if (Check_MinStamina(ai_cookie_obj, out heal_obj, false))
				{
					find_eAST = cd.ast;
					find_cookie_obj = heal_obj;
					find_ai_cookie_obj = ai_cookie_obj;
				}

				break;

			case eAiSkillType.LASER:

				Player t_cookie_obj;
				if (Check_MaxTargetCount(ai_cookie_obj, out t_cookie_obj))
				{
					find_eAST = cd.ast;
					find_cookie_obj = t_cookie_obj;
					find_ai_cookie_obj = ai_cookie_obj;
				}

				break;
			}
		}

		if (null != self_list)
		{
			cd = self_list[Random.Range(0, self_list.Count)];
			eAST = cd.ast;
			SingletonObject<AiMgr>.Instance.SetSelfShoot(cd.cookie_obj, cd.int_v);
			return true;
		}

		if (null != ball_list)
		{
			cd = ball_list[Random.Range(0, ball_list.Count)];
			eAST = cd.ast;
			SingletonObject<AiMgr>.Instance.SetTargetBall(cd.cookie_obj, cd.int_v);
			return true;
		}

		if (null != find_cookie_obj)
		{
			eAST = find_eAST;
			SingletonObject<AiMgr>.Instance.SetTarget(find_ai_cookie_obj, find_cookie_obj);
			return true;
		}

		eAST = eAiSkillType.SKIP;
		return false;
	}

	/// <summary>
	/// Casts a ray from the cookie toward each ball, with the direction scaled by 7, against a
	/// sphere of radius m_GoalPostRadius at the user goal. The first ball whose ray hits gives the
	/// index.
	/// </summary>
	public bool Check_ThroughShoot(Player ai_cookie_obj, out int ball_index)
	{
		ball_index = 0;

		Vector3 shooter = Vector3.up;
		Vector3 ball_dir = Vector3.up;

		// 자신의 쿠키 -> 공
		for (int j = 0; j < BaseMode.m_BallList.Count; ++j)
		{
			m_BallPos = BaseMode.m_BallList[j].Position;
			shooter = ai_cookie_obj.Position;
			ball_dir = (m_BallPos - ai_cookie_obj.Position) * 7;

			// 나의 쿠키로부터 볼로 향한 레이가 골문 범위를 지나면 통과쿠키 스킬 사용
			if (AiUtility.IntersectRay_Sphere(m_PosGolPostOfUser, SingletonObject<AiMgr>.Instance.m_GoalPostRadius, shooter, ball_dir))
			{
				ball_index = j;
				return true;
			}
		}

		return false;
	}
				
	public bool Check_SelfShootForGoal(Player ai_cookie_obj, out int goal_pos_index)
	{
		goal_pos_index = 0;

		// Tries the goal centre first, then x = 0.8, then x = -0.8, and stops at the first point
		// with no obstacle from the cookie.
		for (int i = 0; i < 3; ++i)
		{
			if (false == AiUtility.isObstacle(ai_cookie_obj, SingletonObject<AiMgr>.Instance.m_GoalPosArry[i]))
			{
				goal_pos_index = i;
				return true;
			}
		}

		return false;
	}

	public bool Check_ShootForGoal(Player ai_cookie_obj, out int ball_index)
	{
		ball_index = 0;
		for (int i = 0; i < BaseMode.m_BallList.Count; ++i)
		{
			// Skips balls above the cookie, so only balls at or below its y, toward the user goal,
			// count.
			if (ai_cookie_obj.Position.y < BaseMode.m_BallList[i].Position.y) continue;
			
			if (false == AiUtility.isObstacle(ai_cookie_obj, BaseMode.m_BallList[i])) 
			{
				ball_index = i;
				return true;
			}
		}
		
		return false;
	}

	public bool Check_DirectShoot(out Player ai_cookie_obj, out int ball_index)
	{
		ai_cookie_obj = null;
		ball_index = 0;

		List<CookieDetail> list = new List<CookieDetail>();
		Dictionary<ushort, Player> dlist = BaseMode.GetTeam(false);
		var dlistEnumerator = dlist.GetEnumerator();
		while (dlistEnumerator.MoveNext())
		{
			ai_cookie_obj = dlistEnumerator.Current.Value;
			for (int j = 0; j < BaseMode.m_BallList.Count; ++j)
			{
				Vector3 ball_pos = BaseMode.m_BallList[j].Position;
				if (ai_cookie_obj.Position.y < ball_pos.y) continue;
				if (false == AiUtility.isObstacleMyTeam(ai_cookie_obj, BaseMode.m_BallList[j]))
				{
					CookieDetail cd = new CookieDetail();
					cd.SetCookieValue(ai_cookie_obj, j);
					list.Add(cd);
				}
			}
		}

		// On false, ai_cookie_obj still holds the last cookie enumerated.
		if (0 < list.Count)
		{
			int index = Random.Range(0, list.Count);
			ai_cookie_obj = list[index].cookie_obj;
			ball_index = list[index].int_v;
			return true;
		}
		
		return false;
	}

	public bool Check_MaxTargetCount(Player ai_cookie_obj, out Player find_cookie_obj)
	{
		find_cookie_obj = null;

		// This is the skill owner's own position, so distances are measured from the cookie
		// itself.
		Vector3 ball_pos = ai_cookie_obj.Position;
		List<CookieDetail> list = AiUtility.Get_Cookie_ByDistance(ball_pos, true);

		ushort find_len = 0;
		int find_count = list.Count;
		for (int i = 0; i < find_count; ++i)
		{
			Player cookie_tobj = list[i].cookie_obj;
			ushort len = AiUtility.IntersectRay_Count(ai_cookie_obj, cookie_tobj.Position);

			// Strictly greater keeps the earliest cookie on ties, and a count of zero never
			// selects anything. Example: counts 1, 3, 3 select the second cookie, while all zeros
			// return false.
			if (len > find_len)
			{
				find_len = len;
				find_cookie_obj = cookie_tobj;
			}
		}

		if (null == find_cookie_obj)
		{						
			return false;
		}

		return true;
	}

	public bool Check_MinStamina(Player ai_cookie_obj, out Player find_cookie_obj, bool is_my_cookie)
	{
		find_cookie_obj = null;
		
		// true pairs the cookie with a user cookie through Find_UserCookie_ByStamina, as ATTACK
		// uses it. false uses Find_AiCookie_ByStamina, as HEAL uses it.
		if (is_my_cookie)
		{
			if (AiUtility.Find_UserCookie_ByStamina(ai_cookie_obj, out find_cookie_obj))
				return true;
		}
		else
		{
			if (AiUtility.Find_AiCookie_ByStamina(ai_cookie_obj, out find_cookie_obj))
				return true;
		}

		return false;
	}
}
