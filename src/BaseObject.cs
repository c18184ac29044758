/*
 * Base for the ball, goal and item objects. It holds attack split into a base value, a stackable
 * bonus and a one-shot ball bonus, plus energy gain, per-collision-type event damage and two sets
 * of skill-hit flags. These values are written and read as a JSON array. Element 0 is a
 * comma-separated string and the next element is the event-damage dictionary, so both methods must
 * keep the same field order. SetParameter resets the bonus, the event table and the effect flags
 * before subclasses load their own values.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;
using System;
using Spine;

public abstract class BaseObject : PoolObject {
    protected enum enCollisionEvent : int {
        OnCollisionEnter2DEvent,
        OnTriggerEnter2DEvent,
        OnTriggerExit2DEvent,
        MAX,
    }

    [SerializeField]
    protected SkeletonAnimation m_SpineAnimator;

    public SkillTarget m_MyTarget { get; protected set; }

    public SkeletonAnimation SpineAnimator {
        get {
            return m_SpineAnimator;
        }
    }

    private eSkillHit m_Show_Effect_Type = eSkillHit.none;
    public eSkillHit Send_Effect_Type {
        get { return this.m_Send_Effect_Type; }
        set {
            this.m_Send_Effect_Type = SetEffectType(m_Send_Effect_Type, value);
        }
    }

    public eSkillHit Show_Effect_Type {
        get { return m_Show_Effect_Type; }
        set
        {
            m_Show_Effect_Type = SetEffectType(m_Show_Effect_Type, value);
        }
    }
    private eSkillHit m_Send_Effect_Type = eSkillHit.none;

    protected int m_Attack;
    protected int m_AddAttack;
    protected int m_AddBallAttack;

    public virtual int Attack { get { return m_Attack + m_AddAttack + m_AddBallAttack; } }
    protected int m_EnergyUP;
    public int EnergyUP { get { return m_EnergyUP; } }

    protected int m_LayerNum;
    public int LayerNum {
        get { return m_LayerNum; }
    }

    public bool IsChangeBall { get { return LayerNum == LayerNumber.BallPlayer1Layer || LayerNum == LayerNumber.BallPlayer2Layer; } }

    protected Dictionary<CollisionObjectType, int> m_EventAttackDic;

    public JSONArray SetBaseObjectJsonArrayData(JSONArray arr) {
        // Writes send flags, show flags, m_AddAttack, m_AddBallAttack and m_EnergyUP as ints.
        // m_Attack is not written; it comes from SetParameter.
        arr.Add(new JSONData(string.Format("{0},{1},{2},{3},{4}", (int)m_Send_Effect_Type, (int)m_Show_Effect_Type, m_AddAttack, m_AddBallAttack, m_EnergyUP)));
        Utility.EncodingJsonDataDictionary(arr, "m_EventAttackDic", m_EventAttackDic);
        return arr;
    }
    public void DecodeBaseObjectJsonArrayData(JSONNode node) {
        var extra = Utility.GetSplit(node[0].Value, ',');
        m_Send_Effect_Type = Utility.ConvertEnum<eSkillHit>(extra[0]);
        m_Show_Effect_Type = Utility.ConvertEnum<eSkillHit>(extra[1]);
        m_AddAttack = Convert.ToInt32(extra[2]);
        m_AddBallAttack = Convert.ToInt32(extra[3]);
        m_EnergyUP = Convert.ToInt32(extra[4]);

        m_EventAttackDic = Utility.DecodeJsonDataDictionary<CollisionObjectType, int>(node, 1);
    }
    public virtual void SetParameter() {
        m_AddAttack = 0;

        m_EventAttackDic = new Dictionary<CollisionObjectType, int>();

        m_Send_Effect_Type = eSkillHit.none;
        m_Show_Effect_Type = eSkillHit.none;
    }

    public void SetAddBallAttack(int value) {
        // Only the first nonzero bonus is kept, until ReSetBallAttaack clears it.
        if (m_AddBallAttack == 0)
            m_AddBallAttack = value;
    }
    public void ReSetBallAttaack() {
        m_AddBallAttack = 0;
    }

    public void SetAddAttack(int value) {
        m_AddAttack += value;
        // Clamps the stackable bonus. With m_Attack 10, no ball bonus and a value of -15, Attack
        // would be -5, so m_AddAttack becomes -10 and Attack reads 0. When a ball bonus is set,
        // Attack reads that bonus instead.
        if (Attack < 0)
            m_AddAttack = -m_Attack;
    }
    public void ResetAttack() {
        m_AddAttack = 0;
    }

    public int EventAttack(CollisionObjectType type) {
        // CheckDictionary returning true is treated as the type being absent. That gives 0 here
        // and an Add in SetEventAttack.
        if (Utility.CheckDictionary(type, m_EventAttackDic))
            return 0;

        return m_EventAttackDic[type];
    }
    public void SetEventAttack(CollisionObjectType type, int damage) {
        if (Utility.CheckDictionary(type, m_EventAttackDic))
            m_EventAttackDic.Add(type, damage);
        else
            m_EventAttackDic[type] = damage;
    }
    public void ResetEventAttack(CollisionObjectType type) {
        SetEventAttack(type, 0);
    }

    public void PlayAnimation(string ani_name, bool loop, Spine.AnimationState.CompleteDelegate _action = null)
    {
        Utility.PlayAnimation(m_SpineAnimator, ani_name, loop, _action);
    }
    public virtual void CollisonEvent(CollisionObjectType _type) { }

    private eSkillHit SetEffectType(eSkillHit _type, eSkillHit set_value) {
        // A zero value replaces the flags outright: the result is zero, with Ice added when the
        // current flags include Magic. Positive values are added to the current flags and negative
        // values go to SubEnum.
        if (set_value == 0) {
            if (_type.CheckEnum(eSkillHit.Magic))
                set_value = set_value.AddEnum(eSkillHit.Ice);
            return set_value;
        }
        return set_value > 0 ? _type.AddEnum(set_value) : _type.SubEnum(set_value);
    }

    public virtual float DamagePercent(Player p) {
        Vector2 col1 = p.rigidbody2D.velocity;
        Vector2 col2 = rigidbody2D.velocity;
        // Relative speed divided by the square of the player's PowDistance. A speed difference of
        // 6 with PowDistance 3 gives 6 / 9, about 0.67.
        return (col2 - col1).magnitude / GetMaxPow(p);
    }

    protected virtual float GetMaxPow(Player p) {
        return Mathf.Pow(p.PowDistance(), 2);
    }

    public virtual void CollisonSkillHit(Player p, eSkillHit enHit, bool isNone = true) { }

    public void SetSpineAnimationTimeScale(float scale = 1.0f) {
        m_SpineAnimator.timeScale = scale;
    }
}
