/*
 * Holds the AI's current choice of acting cookie, target cookie, ball index or goal point, and
 * runs the AI state machine every frame. State classes write the choice through SetTarget,
 * SetTargetBall or SetSelfShoot, and read it back through the properties and GetTargetPos.
 * ResetTarget clears the whole choice. InitFSM must run before Update has any state to drive.
 */
using UnityEngine;

// 클라이언트 Ai Logic 관리자 
public class AiMgr : SingletonObject<AiMgr>
{
	public float				m_Distance = 5;

	public eHitPoint			m_eDir = eHitPoint.LEFT;
	
	public int					m_BallIndex = -1;

	public int					m_GoalPosIndex = -1;
	/// <summary>
	/// Three aim points along the user goal line at y = -9, filled in by Awake.
	/// </summary>
	public Vector3[]			m_GoalPosArry = new Vector3[3];
	public float				m_GoalPostRadius = 1.2f;

	private FsmMgr<eAiState>	m_StateMgr = new FsmMgr<eAiState>();
	private bool				m_isInit = false;
	private Player				m_AiCookieObject;
	private Player				m_UserCookieObject;

	public Vector3				m_PosTouch;
	public Vector3				m_Dir;
	public bool					m_isSelfShoot;
	public int					m_Exp;
	public int					m_Level;

	public ushort AiCookieId
	{
		// 0 stands for no selected cookie.
		get { return (null != m_AiCookieObject) ? m_AiCookieObject.ObjectID : (ushort)0; } 
	}

	public Player AiCookieObject
	{
		get { return m_AiCookieObject; } 
	}

	public ushort UserCookieId
	{
		get { return (null != m_UserCookieObject) ? m_UserCookieObject.ObjectID : (ushort)0; } 
	}

	public Player UserCookieObject
	{
		get { return m_UserCookieObject; } 
	}

	protected override void Awake()
	{
		base.Awake();

		m_GoalPosArry[0] = new Vector3(0.0f, -9.0f, 0);
		m_GoalPosArry[1] = new Vector3(0.8f, -9.0f, 0);
		m_GoalPosArry[2] = new Vector3(-0.8f, -9.0f, 0);
	}

	public void InitFSM()
	{		
		// A repeated call only reactivates the object, so each state is registered once.
		if (true == m_isInit)
		{
			gameObject.SetActive(true);
			return;
		}

		m_StateMgr.AddFsm(eAiState.STAY, new AiStayProcess());
		m_StateMgr.AddFsm(eAiState.FIND_COOKIE, new AiFindCookieProcess());
		m_StateMgr.AddFsm(eAiState.ARROW_PULL, new AiArrowPullProcess());
		m_StateMgr.AddFsm(eAiState.STRAIGHT_SHOOT, new AiStraightShootProcess());
		m_StateMgr.AddFsm(eAiState.SKILL_PROCESS, new AiSkillProcess());
		m_StateMgr.AddFsm(eAiState.SELF_SHOOT, new AiSelfShootProcess());
		m_StateMgr.AddFsm(eAiState.ROTATION_SHOOT, new AiArrowRotationProcess());

		m_isInit = true;
	}

	void Update()
	{
		m_StateMgr.Update();
	}

	public void SetState(eAiState eState)
	{
		m_StateMgr.SetState(eState);
	}

	/// <summary>
	/// Leaves the ball and goal indices untouched; only ResetTarget clears them.
	/// </summary>
	public void SetTarget(Player ai_cookie_obj, Player user_cookie_obj)
	{
		m_AiCookieObject = ai_cookie_obj;
		m_UserCookieObject = user_cookie_obj;
	}

	public void SetTargetBall(Player ai_cookie_obj, int ball_index)
	{
		m_AiCookieObject = ai_cookie_obj;
		m_BallIndex = ball_index;
	}

	public void SetSelfShoot(Player ai_cookie_obj, int goal_pos_index)
	{
		m_AiCookieObject = ai_cookie_obj;
		m_isSelfShoot = true;
		m_GoalPosIndex = goal_pos_index;
	}

	/// <summary>
	/// Self-shoot aims at one of three goal points, and anything else aims at a ball. An
	/// out-of-range index falls back to point 0 or the main ball. Example: m_GoalPosIndex 2 gives
	/// (-0.8, -9, 0), while -1 or 5 gives (0, -9, 0).
	/// </summary>
	public Vector3 GetTargetPos()
	{
		if (true == m_isSelfShoot)
		{
			if (-1 < m_GoalPosIndex && m_GoalPosIndex < 3)
			{
				return m_GoalPosArry[m_GoalPosIndex];
			}
			else
			{
				return m_GoalPosArry[0];
			}
		}
		else
		{
			if (-1 < m_BallIndex && m_BallIndex < BaseMode.m_BallList.Count)
			{
				return BaseMode.m_BallList[m_BallIndex].transform.position;
			}
			else
			{
				return BaseMode.m_Ball.transform.position;
			}
		}
	}

	public void ResetTarget()
	{
		m_AiCookieObject = null;
		m_UserCookieObject = null;
		m_isSelfShoot = false;

		m_BallIndex = -1;
		m_GoalPosIndex = -1;
	}
}
