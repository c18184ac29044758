/*
 * Common physics body for the ball and Player objects. It routes Unity collision and trigger
 * callbacks to per-event delegate chains, owns a SkillController holding the spin efficacies, and
 * reports replay entries to ReplayController using a FixedUpdate frame counter. AddReplaySkillData
 * queues an entry for the next fixed step, and queued entries are drained as their frames come up.
 * The class also picks a spin direction from a player's first hit, clamps vertical position, and
 * extends the base JSON array with owner, id, position and skill state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using System;

public class CookieBallBase : BaseObject {
    private CircleCollider2D m_collider2D = null;
    /// <summary>
    /// Looked up once among the children and then cached. isShootCancel and the turn-start check
    /// read the radius from this collider.
    /// </summary>
    public CircleCollider2D collider2D {
        get {
            if (m_collider2D == null)
            {
                m_collider2D = this.GetComponentInChildren<CircleCollider2D>();
            }

            return m_collider2D;
        }
    }
    private Collision2D m_Collision2D = null;
    public Collision2D collision2D { get { return m_Collision2D; } set { m_Collision2D = value; } }

    protected ulong m_UserIdx;
    public ulong UserIdx { get { return m_UserIdx; } }

    protected ushort m_ObjectID;
    public ushort ObjectID { get { return m_ObjectID; } }

    int m_BaseLayer;
    bool m_isFirstCollision = false;
    /// <summary>
    /// Static and shared by all instances. It collects every object that has taken its first spin,
    /// so ClearFirstCollsionQueue can reset them together.
    /// </summary>
    public static Queue<CookieBallBase> m_FirstCollisionQueue;

    /// <summary>
    /// One delegate chain per enCollisionEvent value, indexed by its int. Awake sizes it to MAX, so
    /// subclasses that override Awake must call the base.
    /// </summary>
    protected Action<CookieBallBase, GameObject, int>[] OnCollisionEventAction;

    public ushort m_CollisionCount;
    public string ball_dir_rot;

    protected SkillController m_SkillController;

    /// <summary>
    /// A byte counter advanced each fixed step. It wraps from 255 to 0, and send frames are
    /// computed with the same wrap.
    /// </summary>
    byte m_SendFrameCount = 0;
    SendWaitReplay m_curWait;
    SimpleQue<SendWaitReplay> m_SendWaitQueue;

    protected virtual void Awake() {
        OnCollisionEventAction = new Action<CookieBallBase, GameObject, int>[(int)enCollisionEvent.MAX];
    }
    public virtual JSONArray CreateJsonArrayData() {
        JSONArray arr = new JSONArray();
        SetBaseObjectJsonArrayData(arr);
        // Element 2 holds owner index, object id and position, and element 3 holds the skill
        // controller. The base part fills elements 0 and 1.
        arr.Add(new JSONData(string.Format("{0},{1},{2},{3}", m_UserIdx, m_ObjectID, localPositionX, localPositionY)));
        arr.Add(m_SkillController.CreateJsonArrayData());
        return arr;
    }
    public virtual void DecodeJsonArrayData(JSONNode node) {
        DecodeBaseObjectJsonArrayData(node);

        var extra = Utility.GetSplit(node[2].Value, ',');
        // Position is negated on load, mirroring it through the origin. The user index and id in
        // extra[0] and extra[1] are not read back.
        this.localPositionX = -Convert.ToSingle(extra[2]);
        this.localPositionY = -Convert.ToSingle(extra[3]);

        m_SkillController.DecodeJsonArrayData(node[3]);
    }
    public override void SetParameter() {
        base.SetParameter();
        m_SendFrameCount = 0;
        if (m_SendWaitQueue == null)
            m_SendWaitQueue = new SimpleQue<SendWaitReplay>();
        Singleton<ReplayController>.Instance.DELETE_SendWaitReplay(m_SendWaitQueue);
    }

    void OnCollisionEnter2D(Collision2D other) {
        // The collision is exposed through collision2D only while handlers run, so
        // RotationAnimation can read the contact normal from inside a handler.
        m_Collision2D = other;
        CallCollisionEvent(other.gameObject, enCollisionEvent.OnCollisionEnter2DEvent);
        m_Collision2D = null;
    }
    void OnTriggerEnter2D(Collider2D other) {
        CallCollisionEvent(other.gameObject, enCollisionEvent.OnTriggerEnter2DEvent);
    }
    void OnTriggerExit2D(Collider2D other) {
        CallCollisionEvent(other.gameObject, enCollisionEvent.OnTriggerExit2DEvent);
    }

    protected void SetCollisionEvent(enCollisionEvent event_type, Action<CookieBallBase, GameObject,int> _action) {
        OnCollisionEventAction[(int)event_type] += _action;
    }
    protected void RemoveCollisionEvent(enCollisionEvent event_type, Action<CookieBallBase, GameObject, int> _action) {
        OnCollisionEventAction[(int)event_type] -= _action;
    }

    void CallCollisionEvent(GameObject go, enCollisionEvent event_type) {
        Action<CookieBallBase, GameObject, int> action = OnCollisionEventAction[(int)event_type];
        // With no handler registered, the event is ignored. Handlers receive this object, the
        // other GameObject and that object's layer.
        if (action == null) return;

        action(this, go, go.layer);
    }

    public void SetBaseLayer(int _layer) {
        m_BaseLayer = _layer;
        SetLayer(m_BaseLayer);
    }

    public void SetLayer(int? _layer = null) {
        // A null argument restores the layer stored by SetBaseLayer. The collider's GameObject,
        // this GameObject and LayerNum are set together, so checks such as IsChangeBall see the
        // same layer.
        if(_layer == null) _layer = m_BaseLayer;

        m_LayerNum = this.collider2D.gameObject.layer = this.gameObject.layer = _layer.Value;
    }

    public virtual float GetBaseMass() {
        return 1;
    }
    public virtual Vector3 GetBaseScale() {
        return Vector3.one;
    }
    public virtual void SetBodyScale(Vector3 scale) {
        this.localScale = scale;
    }
    public virtual Vector3 GetBodyScale() {
        return this.localScale;
    }

    public void AddReplaySkillData(CollisionObjectType _type, SimpleQue<Replay_Skill_info> activeSkill = null) {
        // Requests are dropped until SetParameter has created the queue.
        if (m_SendWaitQueue == null)
            return;

        // Targets the next fixed step. With the counter at 7, the entry is sent when FixedUpdate
        // brings it to 8.
        var wait = Singleton<ReplayController>.Instance.NEW_SendWaitReplay((byte)(m_SendFrameCount + 1), _type, activeSkill);
        // The first request becomes the current wait directly. Later ones queue behind it until
        // RepackReplay pulls them.
        if (m_curWait == null && m_SendWaitQueue.Count == 0)
            m_curWait = wait;
        else
            m_SendWaitQueue.Add(wait);
    }

    void FixedUpdate() {
        m_SendFrameCount += 1;
        AppendReplayData();
    }

    const float max_y = 10.2f;
    void LateUpdate() {
        // Keeps the body within ±10.2 on y after physics and scripts have moved it. x is not
        // clamped.
        if (Mathf.Abs(localPositionY) > max_y) {
            localPositionY = localPositionY > 0 ? max_y : -max_y;
        }
    }

    void AppendReplayData() {
        if (m_curWait == null || m_curWait.send_frame != m_SendFrameCount)
            return;

        // Player and Ball entries go to different ReplayController calls. Other subclasses send
        // nothing but still advance the queue.
        if (this is Player)
            Singleton<ReplayController>.Instance.AddCookieData(this as Player, m_curWait.coll_type, this.Show_Effect_Type, m_curWait.m_queue);
        else if(this is Ball)
            Singleton<ReplayController>.Instance.AddBallData(this as Ball, m_curWait.coll_type, this.Show_Effect_Type, m_curWait.m_queue);

        RepackReplay();

        // Recurses so every wait due on this same frame is sent in one step. It stops at a wait
        // with a different frame or when none remains.
        AppendReplayData();
    }
    void RepackReplay() {
        Singleton<ReplayController>.Instance.DELETE_SendWaitReplay(m_curWait);
        m_curWait = m_SendWaitQueue.Count > 0 ? m_SendWaitQueue.Pop() : null;
    }

    public virtual void SetBallEvent() {
        var gameManager = SingletonObject<GameManager>.Instance;
        SetCollisionEvent(enCollisionEvent.OnCollisionEnter2DEvent, gameManager.OnBallCollisionEnter2D);
        SetCollisionEvent(enCollisionEvent.OnTriggerEnter2DEvent, gameManager.OnBallTriggerEnter2D);
        SetCollisionEvent(enCollisionEvent.OnTriggerExit2DEvent, gameManager.OnBallTriggerExit2D);

        // The controller and its ball skill setup are created only once, but the four spin
        // efficacies are added on every call.
        if (m_SkillController == null)
        {
            m_SkillController = new SkillController();
            m_SkillController.BallSkillInit();
        }

        m_SkillController.AddBallRotationEfficacy(new BallCWSpin(this));
        m_SkillController.AddBallRotationEfficacy(new BallCCWSpin(this));
        m_SkillController.AddBallRotationEfficacy(new BallCWSkillSpin(this));
        m_SkillController.AddBallRotationEfficacy(new BallCCWSkillSpin(this));
    }
    /// <summary>
    /// Detaches the three GameManager handlers only. The skill controller and its efficacies stay.
    /// </summary>
    public virtual void RemoveBallEvent() {
        var gameManager = SingletonObject<GameManager>.Instance;
        RemoveCollisionEvent(enCollisionEvent.OnCollisionEnter2DEvent, gameManager.OnBallCollisionEnter2D);
        RemoveCollisionEvent(enCollisionEvent.OnTriggerEnter2DEvent, gameManager.OnBallTriggerEnter2D);
        RemoveCollisionEvent(enCollisionEvent.OnTriggerExit2DEvent, gameManager.OnBallTriggerExit2D);
    }

    public void DecodingStartSkill(SimpleQue<Replay_Skill_info> active_skill) {
        if (m_SkillController == null)
            return;

        m_SkillController.ApplyReplaySkillEfficacy(active_skill);
    }
    /// <summary>
    /// Without a controller the callback runs at once, so callers receive it either way.
    /// </summary>
    public void CheckEndSkill(Action callback = null) {
        if (m_SkillController == null)
        {
            ExcuteAction(callback);
            return;
        }

        m_SkillController.CheckEndSkill(callback);
    }

    public void CheckEndBallSpinSkill(Action callback = null) {
        if (m_SkillController == null)
        {
            ExcuteAction(callback);
            return;
        }
        m_SkillController.EndBallSpinSkill(callback);
    }

    public void RotationAnimation(GameObject go, Collision2D coll = null) {
        // Only one spin per object until ClearFirstCollsionQueue resets the flag.
        if (m_isFirstCollision) return;

        bool setColl = coll != null;
        if (setColl) {
            m_Collision2D = coll;
        }

        if (collision2D != null) {
            // Uses the first contact normal and the player's velocity. A player at rest produces
            // no spin.
            Vector2 f = collision2D.contacts[0].normal;
            var player = go.GetComponent<BaseObject>();
            if (player is Player) {
                if (player.rigidbody2D.velocity.sqrMagnitude == 0)
                    return;
                // The sign of z picks the direction, and zero counts as clockwise. Example: normal
                // (0,1) and velocity (1,0) give z = 0·0 − 1·1 = −1, so shoot_ccw.
                Vector3 v = Vector3.Cross(f, player.rigidbody2D.velocity);
                v = v.normalized;
                if (v.z >= 0) {
                    m_SkillController.ApplyBallRotationAndSendReplayData(this, BallBaseSpin.shoot_cw);
                }
                else if (v.z < 0) {
                    m_SkillController.ApplyBallRotationAndSendReplayData(this, BallBaseSpin.shoot_ccw);
                }

                m_isFirstCollision = true;
                m_FirstCollisionQueue.Enqueue(this);               
            }
        }

        if (setColl) {
            m_Collision2D = null;
        }
    }

    public static void ClearFirstCollsionQueue() {
        while (m_FirstCollisionQueue.Count > 0) {
            var target = m_FirstCollisionQueue.Dequeue();
            target.m_isFirstCollision = false;
        }
    }

    public virtual void SetBallAnimation(BallAniamtion ani_name) {
        ball_dir_rot = ani_name.ToString();
        // Keeps the text after the last underscore, so strong_shoot_cw and shoot_cw both store cw.
        ball_dir_rot = ball_dir_rot.Substring(ball_dir_rot.LastIndexOf('_') + 1);
    }
    public void BallStrongShootAnimation() {
        // Rebuilds the strong variant from the stored direction, turning cw into strong_shoot_cw,
        // and applies that animation's spin number.
        var ani = Utility.ConvertEnum<BallAniamtion>(string.Format("strong_shoot_{0}", ball_dir_rot));
        m_SkillController.ApplyBallRotationEfficacy(BallBaseSpin.GetAniNum(ani));
    }

    public override void CollisonSkillHit(Player p, eSkillHit enHit, bool isNone = true) {
    }

    public void ResetStartTurnActive() {
        m_SkillController.m_isStartTurnActive = false;
    }

    public bool isShootCancel(float len) {
        // A length under 1.8 collider radii counts as cancelled. A radius of 0.3 gives a limit of
        // 0.54.
        bool result = len < collider2D.radius * 1.8f;
        return result;
    }
}
