/*
 * Turns raw touches into player control each frame. Update reads up to five fingers and raises
 * begin, move and end events for each one, measuring movement from where that finger first
 * touched. Finger 0 picks a player on touch begin, by raycast or else the nearest one, and drags
 * it. Finger 1 turning or pulling around that player builds angle and power into the public
 * m_AddAngle and m_AddPower. Totals from lifted fingers are kept in the lerp fields and live ones
 * in per-finger dictionaries; lifting every finger releases the player and clears them all.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class TouchEventController : BaseMonoBehaviour
{
    Dictionary<int, Vector2> debug_OriPos;
    
    /// <summary>
    /// Scaled power and angle from the second finger; set back to 0 when every finger is lifted.
    /// </summary>
    public float m_AddPower;
    public float m_AddAngle;
    //
    // Touch 처리
    //
    bool m_isTouched;
    /// <summary>
    /// Player being controlled; set by a successful begin and cleared when every finger is lifted.
    /// </summary>
    Player m_Player;
    /// <summary>
    /// Screen point where each finger id from 0 to 4 began; move and end deltas are measured from
    /// it.
    /// </summary>
    Vector2[] m_Origin = new Vector2[5];
    public Vector3 m_Position = Vector3.zero;
    private Camera m_Cam;
    private SystemManager m_SystemManager;

    /// <summary>
    /// Power from fingers already lifted; fingers still down are kept in m_CurrentPower until they
    /// end.
    /// </summary>
    float m_LerpPower;
    /// <summary>
    /// Keyed by finger id, holding only fingers whose move or end has been handled since they
    /// touched.
    /// </summary>
    Dictionary<int, float> m_CurrentPower;
    Dictionary<int, float> m_CurrentAngle;
    delegate void listener(int id, Vector2 pos, Vector2 dx);

    /** 각도 */
    float m_LerpAngle;         // 저장해주는 변수

    /// <summary>
    /// Finger 0 selects and drags, and its end is also added to the lerp totals; finger 1 only
    /// adjusts power and angle, and fingers 2 to 4 have no handlers.
    /// </summary>
    void Start()
	{
        /**
        롱 터치로 인한 지연 현상을 해소하궁여 기존 overup / overdown / overstay 등
        특정 상황에 대한 즉각 대응 대신, 일정 간격의 polling을 확인하는 기능 대신
        매번 frame에 대해 Touch state를 체크하여 대응 하는 방식으로 구성 변경함.
        이로인해 터치에 대한 지연을 즉각적으로 확인 가능했으며 프레임 당 생성되는 터치에 대해
        처리 가능 하게 되어 다중 터치에 대한 대응이 가능 했습니다.
         **/
        begin0 += OnTouchBegin;
        move0 += OnTouchMoved;
        end0 += OnTouchEndLerp;

        move1 += OnTouchMovedLerp;
        end1 += OnTouchEndLerp;

        debug_begin += OnDebugTouchBegin;
        debug_move += OnDebugTouchMove;
        debug_end += OnDebugTouchEnd;

        // Only id 5 gets a debug position, so the debug handlers act for that id alone.
        debug_OriPos = new Dictionary<int, Vector2>();
        debug_OriPos.Add(5, Vector2.zero);

        m_isTouched = false;
        m_CurrentPower = new Dictionary<int, float>();
        m_CurrentAngle = new Dictionary<int, float>();

        // BaseMode.m_Ground must exist before Start, since every screen-to-world conversion uses
        // this camera.
        m_Cam = BaseMode.m_Ground.m_Cam;
        m_AddPower = 0;
        m_SystemManager = SingletonObject<SystemManager>.Instance;
    }

    void Update()
    {
        int count = Input.touchCount;

        // 아무 터치도 없으면 종료
        if (count == 0)
        {
            // The player is released only when no touch remains at all, not when finger 0 alone
            // lifts.
            if (m_isTouched)
                OnTouchEnd();

            return;
        }

        for (int i = 0; i < count; i++)
        {
            Touch touch = Input.GetTouch(i);
            int id = touch.fingerId;
            Vector2 pos = touch.position;

            // 터치가 5개 이상일 때는 아무 처리도 하지 않음.
            if (m_Origin.Length <= id)
                continue;

            if (touch.phase == TouchPhase.Began)
            {
                // The start point is stored before begin is raised, so later move and end deltas
                // measure from it.
                m_Origin[id] = touch.position;
                switch (id)
                {
                    case 0: if (null != begin0) begin0(id, pos, Vector2.zero); break;
                    case 1: if (null != begin1) begin1(id, pos, Vector2.zero); break;
                    case 2: if (null != begin2) begin2(id, pos, Vector2.zero); break;
                    case 3: if (null != begin3) begin3(id, pos, Vector2.zero); break;
                    case 4: if (null != begin4) begin4(id, pos, Vector2.zero); break;
                }
            }
            else if (touch.phase == TouchPhase.Moved)
            {
                // For example, began at (100, 200) and now at (130, 180) gives a delta of (30,
                // -20).
                Vector2 delta = (pos - m_Origin[id]);

                switch (id)
                {
                    case 0: if (null != move0) move0(id, pos, delta); break;
                    case 1: if (null != move1) move1(id, pos, delta); break;
                    case 2: if (null != move2) move2(id, pos, delta); break;
                    case 3: if (null != move3) move3(id, pos, delta); break;
                    case 4: if (null != move4) move4(id, pos, delta); break;
                }
            }
            else if (touch.phase == TouchPhase.Ended)
            {
                Vector2 delta = (pos - m_Origin[id]);

                switch (id)
                {
                    case 0: if (null != end0) end0(id, pos, delta); break;
                    case 1: if (null != end1) end1(id, pos, delta); break;
                    case 2: if (null != end2) end2(id, pos, delta); break;
                    case 3: if (null != end3) end3(id, pos, delta); break;
                    case 4: if (null != end4) end4(id, pos, delta); break;
                }
            }
        }
    }

    #region Touch
    void OnTouchBegin(int id, Vector2 pos, Vector2 delta)
    {
        // A begin while a player is already held is ignored, so the selection stays until release.
        if (m_isTouched)
            return;

        {
            Ray ray = m_Cam.ScreenPointToRay(pos);
            
            RaycastHit2D hit = Physics2D.Raycast(ray.origin, ray.direction);
            if (hit.collider != null)
            {
                var checkLayer = hit.collider.gameObject.layer;
                // A hit on any other layer ends the search without trying the nearest player.
                if (false == BaseMode.CheckCollisionObjectType(checkLayer, CollisionObjectType.Player))
                    return;
                m_Player = hit.transform.GetComponent<Player>();
                if (m_Player == null)
                    return;

                m_Position = m_Player.Position;
                m_isTouched = true;
                
                m_Player._OnMouseDown();
                return;
            }

            // TOUCH_COLLIDER_BUG_FIX
            Vector3 targetPos = m_Cam.ScreenToWorldPoint(pos);
            // When nothing is under the touch, the player nearest to the touched world point is
            // chosen instead.
            m_Player = SingletonObject<GameManager>.Instance.FindNearCookie(targetPos);

            if (m_Player == null)
                return;

            m_Position = m_Player.Position;
            m_isTouched = true;
            m_Player._OnMouseDown();
        }
    }

    void OnTouchMoved(int id, Vector2 pos, Vector2 delta)
    {
        // Player가 잡히지 않은 상황에서 이 메서드가 Call되서 에러 발생.
        if (null == m_Player)
        {
            m_Player = null;
            return;
        }
        // The drag target is the finger's world point, flattened to z 0.
        m_Position = m_Cam.ScreenToWorldPoint(pos);
        m_Position.z = 0;

        m_Player._OnMouseDrag();
    }

    void OnTouchEnd()
    {
        // With no player picked there is nothing to release, and the power and angle fields keep
        // their values.
        if (null == m_Player)
            return;

        m_Player._OnMouseUp();
        m_Player = null;

        m_AddPower = 0;
        m_LerpPower = 0;
        m_AddAngle = 0;
        m_LerpAngle = 0;

        m_isTouched = false;
    }

    void OnTouchMovedLerp(int id, Vector2 pos, Vector2 delta)
    {
        // 마우스 업 시점에는 null 체크를 해서 문제가 없는데
        // 예기치 못한 null 체크에 대해서도 처리하여 다른 쿠키 선택 시이슈 발생
        if (m_Player == null || m_Player.isDead)
            return;


        // 현재 터치 포인트의 유효성 체크 생성되지 않았던 레퍼런스 인경우 0으로 리셋
        CheckTouchID(id);

        // Angle and power are measured around the player's current position, with z dropped so
        // only the screen plane counts.
        Vector3 startPos = m_Player.Position;
        startPos.z = 0f;
        Vector3 oriPos;
        oriPos = m_Cam.ScreenToWorldPoint(m_Origin[id]);
        oriPos.z = 0f;

        Vector3 movePos = m_Cam.ScreenToWorldPoint(pos);
        movePos.z = 0;
        Vector3 pt1 = oriPos - startPos;
        Vector3 pt2 = movePos - startPos;

        /***2017.04.23 angle***/
        m_CurrentAngle[id] = Vector2.Angle(pt1, pt2);

        // Vector2.Angle has no sign, so the z sign of the cross product makes clockwise turns
        // negative.
        Vector3 cross = Vector3.Cross(pt1, pt2);
        if (cross.z < 0)
        {
            m_CurrentAngle[id] *= -1f;
        }
        /***2017.04.23***/

        float moveDist = Vector3.Distance(startPos, movePos);
        float oriDist = Vector3.Distance(startPos, oriPos);
        // Power is how much farther the finger is from the player than where it began; began 2
        // units away and now 3.5 gives 1.5, and moving closer gives a negative value.
        m_CurrentPower[id] = moveDist - oriDist;

        // Power and angle scale the whole total, stored plus live, by their coefficient.
        // Example: stored angle 30, live 10, coefficient 0.5 gives (30 + 10) * 0.5 = 20.
        m_AddPower = (m_LerpPower + SumDictionary(m_CurrentPower)) * StaticData.ingame_config_touch_coe_pow;
        m_AddAngle = (SumDictionary(m_CurrentAngle) + m_LerpAngle) * StaticData.ingame_config_touch_coe_rot;
        // ---------------

        m_Player._OnMouseDrag();

        // GameManager's multi-touch hook, when set, runs after every lerp move.
        if (SingletonObject<GameManager>.Instance.m_MultiTouchEvent != null)
        {
            SingletonObject<GameManager>.Instance.m_MultiTouchEvent();
        }
    }

    void OnTouchEndLerp(int id, Vector2 pos, Vector2 delta)
    {
        // 마우스 업 시점에는 null 체크를 해서 문제가 없는데
        // 예기치 못한 null 체크에 대해서도 처리하여 다른 쿠키 선택 시이슈 발생
        if (m_Player == null || m_Player.isDead)
            return;

        
        // Makes sure the finger has entries before they are read below.
        CheckTouchID(id);

        /***2017.04.23 angle***/
        m_LerpAngle += m_CurrentAngle[id];
        /***2017.04.23***/

        m_LerpPower += m_CurrentPower[id];


        // Removing the finger keeps its value from being counted twice, because it now lives in
        // the lerp totals.
        m_CurrentPower.Remove(id);
        m_CurrentAngle.Remove(id);
    }

    /// <summary>
    /// Returns 0 for a null or empty dictionary, otherwise the sum of all values.
    /// </summary>
    float SumDictionary(Dictionary<int, float> dic)
    {
        // Card Play시, dic에 다른 값이 넘어가는 경우가 있어서 0 예외처리
        if (null == dic || dic.Count == 0)
            return 0;


        return dic.Values.Sum();
    }

    void CheckTouchID(int id)
    {
        // Zero entries are added only when Utility.CheckDictionary returns true for the id, and
        // both dictionaries are filled together so they share keys.
        if (false == Utility.CheckDictionary(id, m_CurrentPower))
            return;

        // 값이 없으면 새로 생성 해주고, 0으로 초기화 한다.
        m_CurrentPower.Add(id, 0);
        m_CurrentAngle.Add(id, 0);
    }

    void OnDebugTouchBegin(int id, Vector2 pos, Vector2 delta)
    {
        if (debug_OriPos.ContainsKey(id))
        {
            debug_OriPos[id] = m_Cam.ScreenToWorldPoint(pos);
        }
    }

    void OnDebugTouchMove(int id, Vector2 pos, Vector2 delta)
    {
        if (false == debug_OriPos.ContainsKey(id))
            return;
        
        Vector2 CurrentPos = debug_OriPos[id];
    }

    void OnDebugTouchEnd(int id, Vector2 pos, Vector2 delta)
    {
        if (debug_OriPos.ContainsKey(id))
        {
            debug_OriPos[id] = Vector2.zero;
        }
    }

    /// <summary>
    /// One event per finger id and phase, raised from Update; ids above 4 never raise any.
    /// </summary>
    event listener begin0;
    event listener begin1;
    event listener begin2;
    event listener begin3;
    event listener begin4;

    event listener move0;
    event listener move1;
    event listener move2;
    event listener move3;
    event listener move4;

    event listener end0;
    event listener end1;
    event listener end2;
    event listener end3;
    event listener end4;

    event listener debug_begin;
    event listener debug_move;
    event listener debug_end;

    #endregion
}
