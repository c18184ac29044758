/*
 * Configures the match ball from data looked up by the current rule's ball id, setting its
 * physics, scale, attack and energy values, and drives its Spine animations and trail objects.
 * Awake registers the shared collision handlers and spin efficacies through the base class, fills
 * the loop table and assigns the ball layer. SetParameter runs after that setup and needs at least
 * two trail objects.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;
using Spine;

public class Ball : CookieBallBase {
    [SerializeField]
    public GameObject[] m_Trails;

    private float m_BaseMass = 0;
    private Vector3 m_BaseScale = Vector3.one;

    [HideInInspector]
    public GameManager m_Manager = null;
    private Dictionary<BallAniamtion, bool> m_BallAniLoopDic;

    public override float GetBaseMass() {
        return m_BaseMass;
    }
    public override Vector3 GetBaseScale() {
        return m_BaseScale;
    }
    public Dictionary<BallAniamtion, bool> BallAniLoopDic {
        get
        {
            return m_BallAniLoopDic;
        }
    }

    protected override void Awake() {
        base.Awake();
        SetBallEvent();
        m_BallAniLoopDic = new Dictionary<BallAniamtion, bool>();

        m_BallAniLoopDic.Add(BallAniamtion.strong_shoot_cw, true);
        m_BallAniLoopDic.Add(BallAniamtion.strong_shoot_ccw, true);
        m_BallAniLoopDic.Add(BallAniamtion.shoot_cw, true);
        m_BallAniLoopDic.Add(BallAniamtion.shoot_ccw, true);

        SetBaseLayer(LayerNumber.BallLayer);

        m_MyTarget = SkillTarget.ball;
    }

    public void SetBallID(ushort id) {
        m_ObjectID = id;
    }

    public void EnableTrails(bool isShow) {
        for (int i = 0; i < m_Trails.Length; i++) m_Trails[i].SetActive(isShow);
    }

    public override void SetParameter() {
        var ball_value = Singleton<DataManager>.Instance.GetBallData(BaseMode.m_Rule.ball_id);
        if (ball_value == null) return;

        if (m_SpineAnimator == null)
            m_SpineAnimator = GetComponent<SkeletonAnimation>();

        Utility.ChangeSpineSkin(m_SpineAnimator, Ball_skin.ball_none.ToString());
        m_SpineAnimator.AnimationName = "idle";


        base.SetParameter();
        m_Attack = ball_value.attack;
        m_EnergyUP = ball_value.energy_up;

        // Mass and scale are copied into m_BaseMass and m_BaseScale, so GetBaseMass and
        // GetBaseScale keep returning the data values after the live body is changed.
        m_BaseMass = rigidbody2D.mass = ball_value.mass;
        rigidbody2D.drag = ball_value.drag;
        rigidbody2D.angularDrag = ball_value.angular_drag;
        m_BaseScale = localScale = Vector3.one * ball_value.scale;

        // sharedMaterial is the physics material asset, so these values reach every collider that
        // shares it.
        collider2D.sharedMaterial.friction = ball_value.friction;
        collider2D.sharedMaterial.bounciness = ball_value.bounciness;

        m_Trails[0].SetActive(true);
        m_Trails[1].SetActive(false);
    }

    public void OnTurnStartEvent() {
        m_CollisionCount = 0;

        // Example: a collider radius of 0.3 at scale 1 gives 0.4, so the radius is set to 0.27
        // once |x| exceeds 4.6 or |y| exceeds 8.6.
        float radius = (collider2D.radius + 0.1f) * localScale.x;
        if (Mathf.Abs(localPositionX) > 5f - radius || Mathf.Abs(transform.localPosition.y) > 9f - radius)
        {
            collider2D.radius = 0.27f;
        }
    }
    public override void SetBallAnimation(BallAniamtion ani_name) {
        base.SetBallAnimation(ani_name);
        // Any key for which CheckDictionary reports true plays without looping. The four shoot
        // entries all loop.
        PlayAnimation(ani_name.ToString(), Utility.CheckDictionary(ani_name, m_BallAniLoopDic) ? false : m_BallAniLoopDic[ani_name]);

        // Trail 0 shows for normal shots and trail 1 for strong shots. Any other animation hides
        // both, and trails past index 1 are left as they are.
        for (int i = 0; i < m_Trails.Length; i++) {
            switch (i) {
                case 0:
                    m_Trails[i].SetActive(ani_name == BallAniamtion.shoot_cw || ani_name == BallAniamtion.shoot_ccw);
                    break;
                case 1:
                    m_Trails[i].SetActive(ani_name == BallAniamtion.strong_shoot_cw || ani_name == BallAniamtion.strong_shoot_ccw);
                    break;
            }
        }
    }
    public override void CollisonEvent(CollisionObjectType _type) {
        BaseMode.PlayBallCollisonSound();
    }
}
