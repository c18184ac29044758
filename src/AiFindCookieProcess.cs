/*
 * Chooses which AI cookie acts this turn and what it aims at, then stores the choice in AiMgr and
 * switches state. Update calls ProcessMain each frame. On the first turn, ProcessMain picks
 * between the ball and a random user cookie. On later turns it tries, in order, a ball shot, a
 * skill, and then the first cookie in the ball-distance list that Find_UserCookie_ByStamina can
 * pair with a target. When nothing qualifies, ProcessMain returns false and the state stays put,
 * so the search repeats next frame. Enter clears AiMgr's target first, so no choice from an
 * earlier turn survives.
 */
using UnityEngine;
using System.Collections.Generic;

// ************************************************************************
// 타겟팅할 쿠키를 찾는 함수
public class AiFindCookieProcess : BaseFsm
{
	GoalPostForAI m_GoalPostOfAI;
	GoalPostForAI m_GoalPostOfUser;
	/// <summary>
	/// Next state handed to AiMgr when ProcessMain succeeds.
	/// </summary>
	eAiState m_State;

	public AiFindCookieProcess()
	{
		// The AI goal post sits at y = 9 and the user's at y = -9, so AI shots aim toward negative
		// y.
		m_GoalPostOfAI = new GoalPostForAI("GoalPost", LayerNumber.BallLayer, new Vector3(0, 9, 0));
		m_GoalPostOfUser = new GoalPostForAI("GoalPost", LayerNumber.BallLayer, new Vector3(0, -9, 0));
	}

	public override void Enter(MsgBase _msg)
	{
		base.Enter(_msg);
		SingletonObject<AiMgr>.Instance.ResetTarget();
		
		// init
		m_State = eAiState.STAY;
	}

	bool ProcessMain()
	{
		Player ai_cookie_obj = null;
		Player user_cookie_obj = null;
		List<CookieDetail> find_list = null;

		// 첫번째 턴
		if (BaseMode.m_TurnCount == 1)
		{
			// 내 쿠키에서 공격에서 제외할 쿠키
			find_list = AiUtility.Get_Cookie_ByDistance(m_GoalPostOfAI.ObjectPosition, false);

			int count = find_list.Count;
			Player except_obj = null;
			// The exclusion needs at least two entries, so a lone remaining cookie can still
			// attack.
			if (2 <= count)
			{
				except_obj = find_list[0].cookie_obj;
				Debug.LogFormat("<b><color=yellow>AiFindCookieProcess@ 공격에서 제외할 쿠키 {0} </color></b>",
								except_obj.m_CookieInfo.name);
			}

			// 절반 확률로 공을 공격한다
			if (0 == Random.Range(0, 2))
			{
				// Random.Range(0, 2) on ints yields 0 or 1, so this branch runs half the time. The
				// first cookie returned for the ball position shoots the ball, and no user cookie
				// is set.
				find_list = AiUtility.Get_Cookie_ByDistance(
								BaseMode.m_Ball.Position, false);
				SingletonObject<AiMgr>.Instance.SetTarget(find_list[0].cookie_obj, null);

				Debug.LogFormat("<b><color=yellow>AiFindCookieProcess@ 첫번째 턴 공격, 타켓 : 볼 </color></b>");
			}
			// 그렇지 않으면 유저쿠키를 공격하고
			// 공격할 유저 쿠키가 없다면 공에서 가장 가까운 쿠키로 공을 쏜다
			else
			{
				// except_obj is passed so the cookie held back on the first turn is not picked.
				// When no pair is found, the code falls back to the same ball shot as above.
				if (AiUtility.Find_UserCookie_ByRandom(out user_cookie_obj, out ai_cookie_obj, except_obj))
				{
					SingletonObject<AiMgr>.Instance.SetTarget(user_cookie_obj, ai_cookie_obj);
					Debug.LogFormat("<b><color=yellow>AiFindCookieProcess@ 첫번째 턴 공격, 타켓 {0} </color></b>",
									ai_cookie_obj.m_CookieInfo.name);
				}
				else
				{
					find_list = AiUtility.Get_Cookie_ByDistance(
									BaseMode.m_Ball.Position, false);
					SingletonObject<AiMgr>.Instance.SetTarget(find_list[0].cookie_obj, null);

					Debug.LogFormat("<b><color=yellow>AiFindCookieProcess@ 첫번째 턴 공격, 타켓 : 볼 </color></b>");
				}
			}

			// Every first-turn path ends in ARROW_PULL, even when the target is the ball.
			m_State = eAiState.ARROW_PULL;
			return true;
		}

		// 공을 때릴수 있는지 체크한다
		find_list = AiUtility.Get_Cookie_ByDistance(BaseMode.m_Ball.Position, false);		
		// A ball shot takes priority over a skill or a direct attack, because this check runs
		// first and returns at once.
		CookieDetail cd = Find_Cookie_ShootChance(find_list);
		if (null != cd)
		{
			// SetTargetBall records the shooter and this value as the ball index that GetTargetPos
			// later reads.
			SingletonObject<AiMgr>.Instance.SetTargetBall(cd.cookie_obj, cd.int_value);
			m_State = eAiState.ROTATION_SHOOT;
			Debug.LogFormat("<b><color=yellow>AiFindCookieProcess@ 공을 골문쪽으로 때린다, 공격자 {0}</color></b>", cd.cookie_obj.m_CookieInfo.name);
			return true;
		}

		// 스킬을 발동할 수 있는 쿠키가 있는지 체크한다		
		if (AiUtility.isActivateSkill(false))
		{
			m_State = eAiState.SKILL_PROCESS;
			return true;			
		}

		int find_count = find_list.Count;
		// Cookies are tried in the order the ball-distance list gives them, and the first one with
		// a stamina-based target wins.
		for (int i = 0; i < find_count; ++i)
		{
			CookieDetail cd_temp = find_list[i];

			if (AiUtility.Find_UserCookie_ByStamina(cd_temp.cookie_obj, out user_cookie_obj))
			{
				SingletonObject<AiMgr>.Instance.SetTarget(cd_temp.cookie_obj, user_cookie_obj);
				m_State = eAiState.ARROW_PULL;
				Debug.LogFormat("<b><color=yellow>AiFindCookieProcess@ 플레이어 쿠키 공격, 타켓 {0}</color></b>",
								user_cookie_obj.m_CookieInfo.name);
				return true;
			}
		}
		// Returning false keeps FIND_COOKIE active, so Update runs this search again next frame.
		return false;
	}

	public override void Update()
	{
		if (false == CheckGameState()) return;

		if (ProcessMain())
		{
			SingletonObject<AiMgr>.Instance.SetState(m_State);
		}
	}

	/// <summary>
	/// Collects every cookie and ball pair where the ball is not above the cookie and no obstacle
	/// lies between them, and every such pair becomes a random-shot candidate. A pair is also
	/// ranked if the ball has a clear path to the user goal and the angle is at most 70 degrees.
	/// Example: cookie (0, 2), ball (0, 0) and goal (0, -9) give directions (0, -2) and (0, -9),
	/// angle 0, so that pair ranks first. Returns null when nothing qualifies.
	/// </summary>
	public CookieDetail Find_Cookie_ShootChance(List<CookieDetail> list)
	{
		Vector3 shooter = Vector3.up;
		Vector3 ball_dir = Vector3.up;
		List<CookieDetail> sort_list = null;
		List<CookieDetail> random_list = null;
		Vector3 cookie_ball_dir;
		Vector3 goal_ball_dir;
		Vector3 ball_pos = Vector3.zero;
		
		int find_count = list.Count;
		for (int i = 0; i < find_count; ++i)
		{		
			Player cookie_obj = list[i].cookie_obj;
			for (int j = 0; j < BaseMode.m_BallList.Count; ++j)
			{
				ball_pos = BaseMode.m_BallList[j].Position;
				if (cookie_obj.Position.y < ball_pos.y) continue;

				// 방해물 체크
				if (false == AiUtility.isObstacle(cookie_obj, BaseMode.m_BallList[j])) 
				{
					cookie_ball_dir = BaseMode.m_BallList[j].Position - cookie_obj.Position;

					if (null == random_list) random_list = new List<CookieDetail>();
					CookieDetail cd = new CookieDetail();
					cd.SetCookieValue(cookie_obj, j);
					random_list.Add(cd);

					// 골문 체크
					if (true == AiUtility.isObstacle(BaseMode.m_BallList[j], m_GoalPostOfUser)) continue;

					goal_ball_dir = m_GoalPostOfUser.ObjectPosition - BaseMode.m_BallList[j].Position;
					float goal_angle = Vector3.Angle(cookie_ball_dir.normalized, goal_ball_dir.normalized);
					// Pairs with a wider angle are left out of the ranking but stay in
					// random_list.
					if (70 < goal_angle) continue;

					if (null == sort_list) sort_list = new List<CookieDetail>();					
					cd = new CookieDetail();
					cd.SetCookieValue(cookie_obj, j, goal_angle);
					sort_list.Add(cd);
				}
			}
		}		

		if (null != sort_list && 0 < sort_list.Count)
		{
			// Sorting by smallest goal angle puts the most direct shot at index 0.
			sort_list.Sort(delegate(CookieDetail a, CookieDetail b)
					{
						if (a.goal_angle < b.goal_angle)
						{
							return -1;
						}
						else
						{
							return +1;
						}
					});

			int index = 0;
			return sort_list[index];
		}
		// 랜덤으로 슛팅할것인지 체크
		else if (0 == Random.Range(0, 2) || 
				 2.3f <= ball_pos.y && ball_pos.y <= 7 && -2.8f <= ball_pos.x && ball_pos.x <= 2.6f ||			// 중앙쪽
				 Random.Range(0, 3) <= 1 && -6.35f <= ball_pos.y && ball_pos.y <= -2 && -2.6f <= ball_pos.x && ball_pos.x <= 3)		// 유저쪽
		{
			// Reached when no ranked shot exists and any of three tests passes. These are a 50%
			// coin flip, the ball lying in the box x -2.8..2.6 and y 2.3..7, or a 2-in-3 roll with
			// the ball in the box x -2.6..3 and y -6.35..-2. ball_pos is the last ball examined in
			// the loop, or zero when the list is empty.
			if (null != random_list && 0 < random_list.Count)
			{
				Debug.LogFormat("<color=yellow>AiFindCookieProcess@ 랜덤하게 쿠키 선택해서 슛시도</color>");
				// Any candidate pair may be picked, including ones whose ball has no clear path to
				// the goal.
				int index = Random.Range(0, random_list.Count);
				return random_list[index];	
			}
		}

		return null;
	}
}
