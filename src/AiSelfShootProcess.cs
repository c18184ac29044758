/*
 * Plays a scripted touch gesture for the self-shoot skill. After 0.5 s it presses on the AI
 * cookie, drags away from the target and adds rotation, then releases and returns the AI to STAY.
 * Enter reads the cookie and target from AiMgr and writes distance and direction back to it.
 * Update advances the gesture one step per frame.
 */
using UnityEngine;

public class AiSelfShootProcess : BaseFsm 
{
	eAiStep m_eStep;
	float m_Time;
	float m_ShootTime;
	Player m_AiCookieObj;
	Vector3 m_TargetPos = new Vector3(0, -9, 0);
	Vector3 m_Dir;
	Vector3 m_PosTouch;
	float m_DeltaAngle;
	float m_MouseDownTime;
	float m_PullSpeed;
	float m_Straight;

	public AiSelfShootProcess()
	{
	}

	public override void Enter(MsgBase _msg)
	{
		base.Enter(_msg);
		m_eStep = eAiStep.READY;
		m_Time = 0;
		m_ShootTime = 0;
		m_MouseDownTime = 0;
		m_Straight = 3;
		m_DeltaAngle = 0;
		m_PosTouch = Vector3.zero;
		m_PullSpeed = AiUtility.GetPullSpeed();
		m_AiCookieObj = SingletonObject<AiMgr>.Instance.AiCookieObject;
		m_TargetPos = SingletonObject<AiMgr>.Instance.GetTargetPos();
		// Cookie minus target points away from the target, so the drag pulls backwards from it
		// like a slingshot.
		m_Dir = m_AiCookieObj.transform.position - m_TargetPos;
		m_Dir.Normalize();
		SingletonObject<AiMgr>.Instance.m_Distance = Vector3.Distance(m_AiCookieObj.transform.position, m_TargetPos);
		SingletonObject<AiMgr>.Instance.m_Dir = m_Dir;
		m_Straight = AiUtility.GetRotateSpeedForStraight(SingletonObject<AiMgr>.Instance.m_Distance);
	}

	public override void Update()
	{
		if (false == CheckGameState())
			return;

		m_Time += Time.deltaTime;
		m_ShootTime += Time.deltaTime;

		switch (m_eStep)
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

			// 정해진 시간까지 계속 슛돌린다
			if (false == UpdateStraightShoot())
			{
				m_eStep = eAiStep.SHOOT;
			}
			else return;

			break;

		case eAiStep.SHOOT:

			UpdateShoot();
			break;
		}
	}

	void UpdateStepReady()
	{
		m_MouseDownTime += Time.deltaTime;

		if (m_MouseDownTime > 500.0f / 1000.0f)
		{
			m_MouseDownTime = 0;
			m_eStep = eAiStep.MOUSE_DOWN;
		}
	}

	void UpdateMousePull()
	{
		m_PosTouch += m_Dir * Time.deltaTime * m_PullSpeed;	

		m_AiCookieObj.OnMouseDrag_ForAi(m_Dir, m_PosTouch, m_DeltaAngle);
		m_Time = 0;

		// m_ShootTime has been counting since Enter, so this 1.8 s includes the 0.5 s READY wait.
		if (m_ShootTime > 1800.0f / 1000.0f)
		{
			SingletonObject<AiMgr>.Instance.m_PosTouch = m_PosTouch;
			m_eStep = eAiStep.STRAIGHT_SHOOT;
			m_ShootTime = 0;	
		}
	}

	bool UpdateStraightShoot()
	{
		// Update also adds deltaTime, so this timer advances twice per frame and the 1.0 limit
		// passes after about half a second.
		m_ShootTime += Time.deltaTime;
		
		// 1초간 슛을 돌린다
		if (m_ShootTime > 1.0f)
		{
			m_ShootTime = 0;
			return false;
		}

		// The angle grows at m_Straight per second, a rate derived in Enter from the
		// cookie-to-target distance.
		m_DeltaAngle += Time.deltaTime * m_Straight;	
		m_PosTouch += m_Dir * Time.deltaTime * m_PullSpeed;
		// The accumulated m_DeltaAngle is passed as the rotation angle.
		m_AiCookieObj.OnMouseRotate_ForAi(m_Dir, m_PosTouch, m_DeltaAngle);

		return true;
	}

	void UpdateShoot()
	{
		m_ShootTime += Time.deltaTime;

		if (m_ShootTime > 700.0f / 1000.0f)
		{										
			m_AiCookieObj.OnMouseUp_ForAi();
			// Switching to STAY ends these updates; the step itself is not changed here.
			SingletonObject<AiMgr>.Instance.SetState(eAiState.STAY);
		}
	}
}
