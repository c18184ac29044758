using UnityEngine;

public class AiArrowPullProcess : BaseFsm
{
    private eAiStep m_Step;             // 현재 쪼잘의 위치
    private eHitPoint m_eDir = eHitPoint.LEFT;             // 쪼잘의 방향
    private Vector3 m_GoalPostOfUser = new Vector3(0f, -9f, 0);        // 유저의 슛대 위치

    private float m_Time;                   // 경과 시간
    private float m_ShootTime;        // 슛 시간

    private Player m_AiCookieObj;       // AI 유저 쿠키

    private Vector3 m_TargetPos;        // 쿠키가 닿는 타겟 위치
    private Vector3 m_Dir;              // 쿠키가 날아가는 방향
    private Vector3 m_PosTouch;         // 마우스 입력으로 들어가는 터치 포지션

    private float m_DeltaAngle;         // 회전 각도 누적 값
    private float m_MouseDownTime;      // 마우스 다운 시간

    private float m_PullSpeed;          // 쿠키를 당기는 속도
    private float m_Rotate;             // 쿠키 회전 시 좌우로 쐈을 때 사용할 속도
    private float m_Straight;           // 쿠키 회전 시 라인으로 쏠 때 사용할 속도
    private float m_Distance;           // 마우스 다운 되어 있는 곳부터 목표 물체까지의 거리

    public override void Enter(MsgBase _msg)
    {
        base.Enter(_msg);

        Debug.LogFormat("<b><color=yellow>AiArrowPullProcess@ 쿠키를 당긴다. </color></b>");

        // Sequence: wait 0.5 s, press, pull for about 1.8 s, then rotate (10 in 12 chance) or go
        // straight, then release after 0.7 s.
        m_Step = eAiStep.READY;

        m_Time = 0.0f;
        m_ShootTime = 0.0f;
        m_MouseDownTime = 0.0f;
        m_Rotate = 10f;
        m_Straight = 4f;
        m_DeltaAngle = 0f;

        m_PullSpeed = AiUtility.GetPullSpeed();

        // 테스트 용 AI인 유저 쿠키
        m_AiCookieObj = AiMgr.Instance.AiCookieObject;



        // 유저의 쿠키 위치
        if (AiMgr.Instance.UserCookieObject != null)
        {
            m_TargetPos = AiMgr.Instance.UserCookieObject.Position;
        }
        // 공의 위치
        else
        {
            // Aims at the user cookie when there is one, otherwise at the ball.
            m_TargetPos = BaseMode.m_Ball.transform.position;
        }


        // 벡터 계산
        m_Dir = m_AiCookieObj.transform.position - m_TargetPos;
        m_Dir.Normalize();
        m_PosTouch = m_AiCookieObj.transform.position;

        m_Distance = Vector3.Distance(m_AiCookieObj.transform.position, m_TargetPos);

        AiMgr.Instance.m_Distance = m_Distance;
        AiMgr.Instance.m_Dir = m_Dir;
    }

    public override void Update()
    {
        if (!CheckGameState())
            return;


        m_Time += Time.deltaTime;
        // m_ShootTime also grows here, so the step helpers that add deltaTime themselves advance
        // it at double speed.
        m_ShootTime += Time.deltaTime;

        switch (m_Step)
        {
            case eAiStep.READY:
                UpdateStepReady();
                break;
            case eAiStep.MOUSE_DOWN:
                m_AiCookieObj.OnMouseDown_ForAi();
                m_Step = eAiStep.MOUSE_PULL;
                break;
            case eAiStep.MOUSE_PULL:
                UpdateMousePull();
                break;
            case eAiStep.MOUSE_ROTATE:
                if (!UpdateRotate())
                    m_Step = eAiStep.SHOOT;
                break;
            case eAiStep.STRAIGHT_SHOOT:
                if (!UpdateStraightShoot())
                    m_Step = eAiStep.SHOOT;
                break;
            case eAiStep.SHOOT:
                UpdateShoot();
                break;
        }
    }

    /// <summary>
    /// 셔플 시간을 위해 약간 대기 시간에 대한 처리
    /// GameMode에서 마우스 입력에 대한 처리 중 쿠키가 셔플 중일 때 코드를 건너 뛴다고 한다...
    /// </summary>
    private void UpdateStepReady()
    {
        m_MouseDownTime += Time.deltaTime;

        if (m_MouseDownTime > 0.5f)
        {
            m_MouseDownTime = 0f;
            m_Step = eAiStep.MOUSE_DOWN;
        }
    }

    /// <summary>
    /// 마우스 입력의 누름 이후부터 입력에 의해 쿠키를 당기는 로직
    /// </summary>
    private void UpdateMousePull()
    {
        m_PosTouch = m_PosTouch + m_Dir * Time.deltaTime * m_PullSpeed;
        m_AiCookieObj.OnMouseDrag_ForAi(m_Dir, m_PosTouch, m_DeltaAngle);

        m_Time = 0f;

        // Because of the double counting, this is about 0.9 s of real time.
        if (m_ShootTime > 1.8f)
        {
            AiMgr.Instance.m_PosTouch = m_PosTouch;
            AiMgr.Instance.m_Dir = m_Dir;
            AiMgr.Instance.m_eDir = m_eDir;



            // Range(1, 13) returns an integer from 1 to 12, so values up to 10 give a 10 in 12
            // chance to rotate.
            int test = UnityEngine.Random.Range(1, 13);
            if (test <= 10)
            {

                m_Rotate = AiUtility.GetRotateSpeed(m_Distance);
                m_Step = eAiStep.MOUSE_ROTATE;

            }
            else
            {
                m_Step = eAiStep.STRAIGHT_SHOOT;
            }

            m_ShootTime = 0f;

        }
    }

    //-----------------------  Ver. 2 쿠키 회전 처리 시 -----------------------

    private bool UpdateRotate()
    {
        m_ShootTime += Time.deltaTime;

        // About 1 s of real time with the double counting. m_eDir is never changed here, so it
        // stays LEFT.
        if (m_ShootTime > 2f)
        {
            m_ShootTime = 0f;
            return false;
        }

        m_PosTouch = m_PosTouch + m_Dir * Time.deltaTime * m_PullSpeed;

        if (m_eDir == eHitPoint.RIGHT)
        {
            m_DeltaAngle -= Time.deltaTime * m_Rotate;
            m_AiCookieObj.OnMouseRotate_ForAi(m_Dir, m_PosTouch, m_DeltaAngle);
        }
        else if (m_eDir == eHitPoint.LEFT)
        {
            m_DeltaAngle += Time.deltaTime * m_Rotate;
            m_AiCookieObj.OnMouseRotate_ForAi(m_Dir, m_PosTouch, m_DeltaAngle);

        }
        return true;
    }

    private bool UpdateStraightShoot()
    {
        m_ShootTime += Time.deltaTime;

        if (m_ShootTime > 1f)
        {
            m_ShootTime = 0f;
            return false;
        }

        m_DeltaAngle += Time.deltaTime * m_Straight;
        m_PosTouch = m_PosTouch + m_Dir * Time.deltaTime * m_PullSpeed;


        if (m_eDir == eHitPoint.RIGHT)
        {
            m_AiCookieObj.OnMouseRotate_ForAi(m_Dir, m_PosTouch, m_DeltaAngle);

        }
        else if (m_eDir == eHitPoint.LEFT)
        {
            m_AiCookieObj.OnMouseRotate_ForAi(m_Dir, m_PosTouch, m_DeltaAngle);
        }

        return true;
    }

    private void UpdateShoot()
    {
        m_ShootTime += Time.deltaTime;

        // The state changes to STAY right after release, so this fires only once.
        if (m_ShootTime > 0.7f)
        {
            m_AiCookieObj.OnMouseUp_ForAi();

            AiMgr.Instance.SetState(eAiState.STAY);

        }
    }

    //-------------------------------------------------------------

}
