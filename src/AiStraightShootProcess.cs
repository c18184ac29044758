/*
 * Runs one AI straight shot as a timed step machine that imitates a touch on the AI Player: wait,
 * press, pull back, optionally twist left or right, then release. Enter fixes the target (AiMgr's
 * user piece, else AiMgr.GetTargetPos), a pull direction from the target to the AI piece, a random
 * pull speed and a distance-based twist rate. Update works only while GameManager allows control.
 * The results are written to AiMgr fields, and release returns AiMgr to STAY.
 */
using System;

using UnityEngine;


//--------------------------------------------------------------------------------------------------
public class AiStraightShootProcess : BaseFsm
{
	//	실제 로직
	private eAiStep m_eStep;
	private float m_Time;
	private float m_ShootTime;
	private Player m_AiCookieObj;

	//	AiManager에 저장할 정보
	private Vector3 m_TargetPos;
	private Vector3 m_Dir;
	private eHitPoint m_eDir = eHitPoint.LEFT;
	private Vector3 m_PosTouch;

	//	각종 계산을 위한 정보
	private float m_DeltaAngle;
	private float m_Straight = 4.0f;
	private float m_RotateSpeed = 1.0f;
	private Vector3 m_Right = Vector3.right;
	private Vector3 m_GolPostOfUser = new Vector3( 0.0f, -9.0f, 0.0f );

	//	당기는 속도
	private float m_MouseDownTime;
	private float m_PullSpeed;

	//	일정 범위 밖에 있으며 AI 쿠키에서 유저쿠키와 슛지점 사이는 장애물이 없음
	public AiStraightShootProcess()
	{
		m_RotateSpeed = 1.0f;
	}

	public AiStraightShootProcess( float rotate_speed )
	{
		m_RotateSpeed = rotate_speed;
	}

	public override void	Enter( MsgBase _msg )
	{
		base.Enter( _msg );
		UnityEngine.Debug.LogFormat( "<color=yellow>AiStraightShootProcess@ 직선 슛</color>");

		m_eStep = eAiStep.READY;
		m_Time = 0.0f;
		m_ShootTime = 0.0f;
		m_MouseDownTime = 0.0f;
		m_Straight = 4.0f;
		m_DeltaAngle = 0.0f;
		m_PullSpeed = AiUtility.GetPullSpeed();

		m_AiCookieObj = SingletonObject<AiMgr>.Instance.AiCookieObject;

		if (SingletonObject<AiMgr>.Instance.UserCookieObject != null)
		{
			m_TargetPos = SingletonObject<AiMgr>.Instance.UserCookieObject.Position;
		}
		else
		{
			m_TargetPos = SingletonObject<AiMgr>.Instance.GetTargetPos();
		}

		// The direction points from the target to the AI piece, so moving the touch point along it
		// pulls away from the target; an AI piece at (0,2,0) and a target at (0,-1,0) give
		// (0,1,0).
		m_Dir = m_AiCookieObj.transform.position - m_TargetPos;
		m_Dir.Normalize();
		m_PosTouch = m_AiCookieObj.transform.position;

		SingletonObject<AiMgr>.Instance.m_Distance = Vector3.Distance( m_AiCookieObj.transform.position, m_TargetPos );
		SingletonObject<AiMgr>.Instance.m_Dir = m_Dir;
		// At distance 6 the band gives 2.0, so a constructor factor of 1.5 makes the twist rate
		// 3.0.
		m_Straight = AiUtility.GetRotateSpeedForStraight( SingletonObject<AiMgr>.Instance.m_Distance ) * m_RotateSpeed;
	}

	public override void	Update()
	{
		if(!CheckGameState())
		{
			return;
		}

		m_Time += Time.deltaTime;
		// STRAIGHT_SHOOT and SHOOT also add deltaTime to m_ShootTime themselves, so in those steps
		// it grows twice per frame and their 1.0 and 0.7 limits pass after about half that many
		// seconds.
		m_ShootTime += Time.deltaTime;

		switch( m_eStep )
		{
		case eAiStep.READY:
			UpdateStepReady();
			break;
		case eAiStep.MOUSE_DOWN:
			m_AiCookieObj.OnMouseDown_ForAi();
			m_eStep = eAiStep.MOUSE_PULL;
			break;
		case eAiStep.MOUSE_PULL:
			UpdateMousePull();
			break;
		case eAiStep.STRAIGHT_SHOOT:
			if( false == UpdateStraightShoot() )
			{
				m_eStep = eAiStep.SHOOT;
			}
			break;
		case eAiStep.SHOOT:
			UpdateShoot();
			break;
		}
	}

	void	UpdateStepReady()
	{
		m_MouseDownTime += Time.deltaTime;
		if( m_MouseDownTime > 0.5f )
		{
			m_MouseDownTime = 0.0f;
			m_eStep = eAiStep.MOUSE_DOWN;
		}
	}

	void	UpdateMousePull()
	{
		m_PosTouch += m_Dir * Time.deltaTime * m_PullSpeed;

		m_AiCookieObj.OnMouseDrag_ForAi( m_Dir, m_PosTouch, m_DeltaAngle );
		m_Time = 0f;

		// m_ShootTime counts from Enter, so the 0.5 s READY wait is part of the 1.8 that must pass
		// before the side is decided.
		if( m_ShootTime > 1.8f )
		{
			Decide_Left_Right();

			if( m_eDir == eHitPoint.NONE )
			{
				m_eStep = eAiStep.SHOOT;
			}
			else
			{
				m_eStep = eAiStep.STRAIGHT_SHOOT;
			}
			m_ShootTime = 0;
		}
	}

	/// <summary>
	/// 직선으로 가능한지 판단하는 메소드 말그대로 쿠키공 기준 유저쿠키, 골대중앙 방향과 유저쿠키와 골대 중앙을 구한다음
	/// 이 두개 벡터에 대한 각을 비교해서 왼쪽인지 오른쪽인지 각도 차이를 구한다.
	/// </summary>
	void	Decide_Left_Right() 
	{
		m_Dir = m_AiCookieObj.transform.position - m_TargetPos;
		m_Dir.Normalize();

		Vector3 vUserToGolPost = m_GolPostOfUser - m_TargetPos;
		vUserToGolPost.Normalize();

		float fAngle = Vector3.Angle( m_Dir, vUserToGolPost );

		// An angle of 170 to 180 degrees puts the target between the AI piece and the goal point
		// on a nearly straight line, so no twist is used and the AiMgr fields below are left
		// unchanged.
		if( 170.0f <= fAngle && fAngle <= 180.0f )
		{
			m_eDir = eHitPoint.NONE;
			return;
		}

		// cross.z is m_Dir.x*goal.y - m_Dir.y*goal.x; m_Dir (1,0,0) with goal direction (0,-1,0)
		// gives -1, so the side is LEFT.
		Vector3 cross = Vector3.Cross( m_Dir, vUserToGolPost );

		if( 0 < cross.z )
		{
			m_eDir = eHitPoint.RIGHT;
		}
		else
		{
			m_eDir = eHitPoint.LEFT;
		}

		SingletonObject<AiMgr>.Instance.m_PosTouch = m_PosTouch;
		SingletonObject<AiMgr>.Instance.m_Dir = m_Dir;
		SingletonObject<AiMgr>.Instance.m_eDir = m_eDir;
	}

	//	점점 숫자를 키워가며 회전을 시킴
	bool	UpdateStraightShoot()
	{
		m_ShootTime += Time.deltaTime;
		if( m_ShootTime > 1.0f )
		{
			m_ShootTime = 0.0f;
			return false;
		}

		// The twist angle grows linearly; at m_Straight 2.5 it is about 1.25 after 0.5 s of added
		// time, and it is sent negated for LEFT.
		m_DeltaAngle += Time.deltaTime * m_Straight;
		m_PosTouch += ( m_Dir * Time.deltaTime * m_PullSpeed );

		switch( m_eDir )
		{
		case eHitPoint.RIGHT:
		{
			m_AiCookieObj.OnMouseRotate_ForAi( m_Dir, m_PosTouch, m_DeltaAngle );
		}
		break;

		case eHitPoint.LEFT:
		{
			m_AiCookieObj.OnMouseRotate_ForAi( m_Dir, m_PosTouch, -1.0f * m_DeltaAngle );
		}
		break;
		}
		return true;
	}

	void	UpdateShoot()
	{
		m_ShootTime += Time.deltaTime;
		if( m_ShootTime > 0.7f )
		{
			m_AiCookieObj.OnMouseUp_ForAi();
			SingletonObject<AiMgr>.Instance.SetState( eAiState.STAY );
		}
	}
}
