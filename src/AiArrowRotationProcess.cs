using UnityEngine;

public class AiArrowRotationProcess : BaseFsm
{
    private eAiStep m_eStep;             // 현재 쪼잘의 위치
    private eHitPoint m_eDir = eHitPoint.LEFT;             // 쪼잘의 방향
    private Vector3 m_GolPostOfUser = new Vector3(0f, -9f, 0);        // 유저의 슛대 위치

    private float m_Time;                   // 경과 시간
    private float m_ShootTime;        // 슛 시간

    private Player m_AiCookieObj;       // AI 유저 쿠키

    private Vector3 m_TargetPos;        // 쿠키가 닿는 타겟 위치
    private Vector3 m_Dir;              // 쿠키가 날아가는 방향
    private Vector3 m_PosTouch;         // 마우스 입력으로 들어가는 터치 포지션

    private float m_DeltaAngle;         // 회전 각도 누적 값
    private float m_MouseDownTime;      // 마우스 다운 시간

    private float m_PullSpeed;          // 쿠키를 당기는 속도

    private float m_Straight = 4f;           // 쿠키 회전 시 라인으로 쏠 때 사용할 속도
    private float m_RotateSpeed = 1f;

    private Vector3 m_Right = Vector3.right;

    public override void Enter(MsgBase _msg)
    {
        Debug.LogFormat("<b><color=yellow>AiArrowRotationProcess@ 공을 쳐서 골대로 보낸다. </color></b>");

        m_eStep = eAiStep.READY;

        m_Time = 0.0f;
        m_ShootTime = 0.0f;
        m_MouseDownTime = 0.0f;
        m_Straight = 4f;
        m_DeltaAngle = 0f;

        m_PullSpeed = AiUtility.GetPullSpeed();

        // 테스트 용 AI인 유저 쿠키
        m_AiCookieObj = AiMgr.Instance.AiCookieObject;

        // AI가 임시로 쏘는 대상
        if (AiMgr.Instance.UserCookieObject != null)
        {
            m_TargetPos = AiMgr.Instance.UserCookieObject.Position;
        }
        else
        {
            // Without a user cookie, the target comes from AiMgr instead of the ball.
            m_TargetPos = AiMgr.Instance.GetTargetPos();
        }

        // 벡터 계산
        m_Dir = m_AiCookieObj.transform.position - m_TargetPos;
        m_Dir.Normalize();
        m_PosTouch = m_AiCookieObj.transform.position;

        AiMgr.Instance.m_Distance = Vector3.Distance(m_AiCookieObj.transform.position, m_TargetPos);

        AiMgr.Instance.m_Dir = m_Dir;

        // 거리 * 회전 속도 : 일정한 궤도를 유지하기 위한 로직
        m_Straight = AiUtility.GetRotateSpeedForStraight(AiMgr.Instance.m_Distance) * m_RotateSpeed;
    }

    public override void Update()
    {
        if (!CheckGameState())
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
                if (!UpdateStraightShoot())
                    m_eStep = eAiStep.SHOOT;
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
            m_eStep = eAiStep.MOUSE_DOWN;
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

        if (m_ShootTime > 1.8f)
        {
            Decide_Left_Right();

            // A NONE direction skips rotation and releases straight.
            if (m_eDir == eHitPoint.NONE)
            {

                m_eStep = eAiStep.SHOOT;

            }
            else
            {
                m_eStep = eAiStep.STRAIGHT_SHOOT;
            }

            m_ShootTime = 0f;

        }
    }

    //-----------------------------------------------------
    // Ver. 3 : 좌우 선택과 강도 값을 내부에서 정하는 버전

    private void Decide_Left_Right()
    {
        // 현재 위치에서 터치 포지션까지의 벡터
        m_Dir = m_AiCookieObj.transform.position - m_TargetPos;
        m_Dir.Normalize();

        // 유저의 쿠키의 슛대 위치에서 타겟 까지의 벡터
        var NewDir = m_GolPostOfUser - m_TargetPos;
        NewDir.Normalize();

        // 두 벡터의 각도
        var Angle = Vector3.Angle(m_Dir, NewDir);
        // 170 to 180 degrees means the pull direction is nearly opposite the target-to-goal
        // direction, so the shot already heads at the goal.
        if (170f <= Angle && Angle <= 180f)
        {
            // 정면으로 가는 중이면 패스
            m_eDir = eHitPoint.NONE;
            return;
        }
        else
        {
            // 외적을 이용한 방향 확인
            var cross = Vector3.Cross(m_Dir, NewDir);
            var Check_z = cross.z;
            // A positive z in the cross product picks RIGHT, otherwise LEFT. The two produce
            // opposite signs of the turn angle below.
            if (Check_z > 0f) { m_eDir = eHitPoint.RIGHT; }
            else { m_eDir = eHitPoint.LEFT; }
        }

        AiMgr.Instance.m_PosTouch = m_PosTouch;
        AiMgr.Instance.m_Dir = m_Dir;
        AiMgr.Instance.m_eDir = m_eDir;
    }


    /// <summary>
    /// 쿠키 회전 시 멀리 떨어져있는 두 개의 쿠키 중 하나를 타겟으로 잡고 공을 쏘는 처리
    /// </summary>
    /// <returns></returns>
    private bool UpdateStraightShoot()
    {
        m_ShootTime += Time.deltaTime;

        // This is a cap of about 3 s real time, in case no goal line is found.
        if (m_ShootTime > 6f)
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
            m_AiCookieObj.OnMouseRotate_ForAi(m_Dir, m_PosTouch, -1 * m_DeltaAngle);
        }

        // Stops turning as soon as the predicted path lines up with the goal.
        if (CheckGoalPostDirection())
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// 최종적인 슈팅 처리
    /// </summary>
    private void UpdateShoot()
    {
        m_ShootTime += Time.deltaTime;

        if (m_ShootTime > 0.7f)
        {
            m_AiCookieObj.OnMouseUp_ForAi();
            AiMgr.Instance.SetState(eAiState.STAY);
        }
    }



    /// <summary>
    /// 추종형 AI(AiMoveAndArrowRotate)에 사용되는 방식으로 슛 각도를 잡는다.
    /// </summary>
    /// <returns></returns>
    private bool CheckGoalPostDirection()
    {
        var dir = BaseMode.m_ShootDirection * -1;

        var cookieRadius = m_AiCookieObj.collider2D.radius;

        // The cast starts 1.3 units ahead of the cookie, so it does not hit the cookie's own
        // collider.
        Vector2 origin = m_AiCookieObj.Position + dir * 1.3f;

        RaycastHit2D raycastHit = Physics2D.CircleCast(origin, cookieRadius, dir, 100f);

        if (raycastHit)
        {
            // Projection of dir onto the hit normal, (d·n / n·n)·n. It is used as the ray
            // direction from the target toward the goal sphere.
            var vReflectVecX = (Vector3.Dot(dir, (Vector3)raycastHit.normal) / Vector3.Dot((Vector3)raycastHit.normal, (Vector3)raycastHit.normal)) * raycastHit.normal;

            bool IsInSphereCheck = AiUtility.IntersectRay_Sphere(m_GolPostOfUser, cookieRadius, m_TargetPos, vReflectVecX);
            if (IsInSphereCheck)
            {

                Debug.LogFormat("<color=yellow>슛 각도를 찾았다.</color>");

                return true;
            }
        }
        else
        {
            // When the cast hits nothing the shot counts as aligned, and turning stops.
            return true;
        }
        return false;
    }
}
