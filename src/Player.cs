/*
 * Drives one cookie piece during a match: its stats loaded from table data, stamina and skill
 * gauge, defence and attack buffs, invincibility, death and revival, aiming input and the bars
 * drawn over it. Initialize_cookieinfo and Revival both go through SetParameter and FSM_Init to
 * reset physics, stats and the PlayerFSM; other methods then push conditions into that FSM through
 * AddCondition. Hits arrive through SubStamina, which applies invincibility and defence, then
 * passes the remaining damage to SetStamina, which clamps it and updates the HP bar. Skill use is
 * gated by CheckSkillActiveState and handed to a SkillController. CreateJsonArrayData and
 * DecodeJsonArrayData save and restore the mutable state in a fixed field order.
 */
using SimpleJSON;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

#region Wiki
// PlayerFSM must be present because FSM_Init fetches it with GetComponent and calls it without a
// null check.
[RequireComponent(typeof(PlayerFSM))]
/**
 * 게임 화면에 출력되는 쿠키 관련 정보를 처리한다.
 */
#endregion
public class Player : CookieBallBase
{
    [SerializeField]
    private float m_Power;					// 발사할 때 힘 (power * power_coe)
    [SerializeField]
    private int m_Stamina;
    [SerializeField]
    private int m_MaxStamina;
    [SerializeField]
    private int m_BeforeDamage;				// 보정 적용 전 손해 값
    [SerializeField]
    private int m_SkillEnergy;				// 기술 게이지
    [SerializeField]
    private int m_MaxSkillEnergy;			// 최대 기술 게이지
    [SerializeField]
    private int m_EnergyUpBase;             // 턴 시작시 게이지 증가량
    [SerializeField]
    private CircleCollider2D m_playerCollider;
    /// <summary>
    /// Outer key is a DefenceType value; each inner map holds a Base and an Add entry, keyed by
    /// enumParameter, and GetDefence sums both.
    /// </summary>
    private Dictionary<int, Dictionary<int, int>> m_DefenceDic;
    private bool m_isInvincibility;
    /// <summary>
    /// Number of further hits to absorb; SubStamina spends one per hit and calls the hit and end
    /// callbacks.
    /// </summary>
    private int m_CountInvincibility;
    private Action<Player> m_HitCountInvincibilityAction;
    private Action<Player> m_EndCountInvincibilityAction;
    /// <summary>
    /// Limits hit-based gauge gain to once per turn; SubStamina sets it and OnTurnStartEvent clears
    /// it.
    /// </summary>
    private bool m_isChargeSkillEnergy;
    private bool m_isSelfRevival;

    [SerializeField]
    private Transform m_Body;

    public CookieInfo m_CookieInfo;				// 테이블 정보

    /// <summary>
    /// LIVE or DEAD; isDead reads it, and CallDeadEnter, Revival, Resurrection and decoding change
    /// it.
    /// </summary>
    private State m_State;											// 공, 쿠키로 변경 했을 때 필요한 상태
    private int m_RevivalCount;										// 부활 횟수

    private int m_DeathTurnCount;									// 밖에 나간 시간
    [SerializeField]
    private tk2dSprite m_SelectionCircle;                           // 현재 턴 쿠키 표시
    [SerializeField]
    private SkeletonAnimation m_Other_Animation;					// 스킬을 쓸 때 나오는 스파인 애니메이션
    /// <summary>
    /// Pooled effect from ShowSkillActiveEffect; HideSkillActiveEffect returns it to EffectManager
    /// and clears the reference.
    /// </summary>
    private PoolObject m_SkillActiveEffect;							// 스킬 타입이 즉발형일 때 스킬 경로
    private bool m_isActiveSkill;									// 스킬 사용 상황 체크

    /// <summary>
    /// Collider radius captured in Awake; ResetOtherAnimation puts it back after SetOtherAnimation
    /// changes it.
    /// </summary>
    private float m_fBaseRadius;                                    // 쿠키 기본 반지름 크기

    [HideInInspector]
    public GameManager m_Manager;
    public bool m_IsIndicate;										// 화살표가 그려지는 상황
    public bool m_isControlLock;									// 해당 쿠키 조작 불능 상태

    public Player()
    {
    }


    public int BeforeDamage
    {
        get { return m_BeforeDamage; }
    }

    public State GetPlayerState
    {
        get { return m_State; }
    }


    public int RevivalCount
    {
        get { return m_RevivalCount; }
    }

    public int DeathTurnCount
    {
        get { return m_DeathTurnCount; }
        set { m_DeathTurnCount = value; }
    }

    public BaseObject m_LastHitPlayer { get; protected set; }

    /// <summary>
    /// Adds one comma string after the base entries in the order Power_coe, stamina, skill energy,
    /// invincibility flag, invincibility count, active-skill flag, control lock, death turns and
    /// revivals, with booleans written as 1 or 0, then the defence dictionary. DecodeJsonArrayData
    /// reads these back by position, so both methods must change together.
    /// </summary>
    public override JSONArray CreateJsonArrayData()
    {
        var result = base.CreateJsonArrayData();
        result.Add(new JSONData(
            string.Format("{0},{1},{2},{3},{4},{5},{6},{7},{8}",
            Power_coe,
            m_Stamina,
            m_SkillEnergy,
            m_isInvincibility ? 1 : 0,
            m_CountInvincibility,
            m_isActiveSkill ? 1 : 0,
            m_isControlLock ? 1 : 0,
            m_DeathTurnCount,
            m_RevivalCount)));

        Utility.EncodingJsonDataDictionary(result, "m_DefenceDic", m_DefenceDic);
        return result;
    }

    public override void DecodeJsonArrayData(JSONNode node)
    {
        base.DecodeJsonArrayData(node);
        // Index 4 holds the comma string and index 5 the defence dictionary; these positions must
        // match where CreateJsonArrayData adds them after the base entries.
        var param = Utility.GetSplit(node[4].Value, ',');
        // Base is 0 and Add is 1, so the reads use indexes 0 to 8 in the same order as the writer:
        // Add + 4 is the active-skill flag, Add + 7 the revival count.
        Power_coe = Convert.ToSingle(param[(int)enumParameter.Base]);
        m_Stamina = Convert.ToInt32(param[(int)enumParameter.Add]);
        m_SkillEnergy = Convert.ToInt32(param[(int)enumParameter.Add + 1]);
        m_isInvincibility = Convert.ToInt32(param[(int)enumParameter.Add + 2]) == 1 ? true : false;
        m_CountInvincibility = Convert.ToInt32(param[(int)enumParameter.Add + 3]);
        // Goes through ChangeSkine instead of setting the field, so turning the active skill on
        // also sets the manager wait flag and queues the active-skill condition.
        ChangeSkine(Convert.ToInt32(param[(int)enumParameter.Add + 4]) == 1 ? true : false);
        m_isControlLock = Convert.ToInt32(param[(int)enumParameter.Add + 5]) == 1 ? true : false;
        m_DeathTurnCount = Convert.ToInt32(param[(int)enumParameter.Add + 6]);
        m_RevivalCount = Convert.ToInt32(param[(int)enumParameter.Add + 7]);
        m_DefenceDic = Utility.DecodeJsonDataDictionary<int, int, int>(node, 5);

        // A cookie restored with no stamina is put straight into the dead state and hidden.
        if (m_Stamina <= 0)
        {
            m_State = State.DEAD;
            SetActive(false);
        }
    }

    public int Stamina
    {
        get
        {
            return m_Stamina;
        }
        // Clamps to 0 to m_MaxStamina: with a max of 100, 130 stores 100 and -5 stores 0. Setting
        // the current value returns early.
        protected set
        {
            if (m_Stamina == value)
                return;
            if (value > m_MaxStamina)
                m_Stamina = m_MaxStamina;
            else if (value <= 0)
                m_Stamina = 0;
            else
                m_Stamina = value;
        }
    }

    public int Max_Stamina
    {
        get
        {
            return m_MaxStamina;
        }
    }

    public int SkillEnergy
    {
        get
        {
            return m_SkillEnergy;
        }
        // Same clamp as Stamina but against m_MaxSkillEnergy; a max of 0 leaves the gauge at 0 for
        // any value.
        protected set
        {
            if (m_SkillEnergy == value) return;

            if (value > m_MaxSkillEnergy)
                m_SkillEnergy = m_MaxSkillEnergy;
            else if (value <= 0)
                m_SkillEnergy = 0;
            else
                m_SkillEnergy = value;
        }
    }

    public int Max_SkillEnergy
    {
        get
        {
            return m_MaxSkillEnergy;
        }
    }

    public bool isDead
    {
        get
        {
            return m_State == State.DEAD;
        }
    }

    public bool isSelfRevival
    {
        get
        {
            return m_isSelfRevival;
        }
    }

    public float Power
    {
        get
        {
            return m_Power;
        }
        set
        {
            m_Power = value;
        }
    }

    public float Power_coe
    {
        get;
        set;
    }

    public override float GetBaseMass()
    {
        // Without table data the mass is 0 and the scale Vector3.one.
        return m_CookieInfo == null ? 0f : m_CookieInfo.mass;
    }

    public override Vector3 GetBaseScale()
    {
        return m_CookieInfo == null ? Vector3.one : Vector3.one * m_CookieInfo.scale;
    }

    public override void SetBodyScale(Vector3 scale)
    {
        // Positions the HP bar below the body: a radius of 0.5 at scale 2 gives -1, so the bar
        // sits at y = -1.2.
        m_Body.localScale = scale;

        var diffRadius = -(collider2D.radius * scale.x);
        m_HpBar.Parent.localPosition = Vector3.up * (diffRadius - 0.20f);
    }

    public override Vector3 GetBodyScale()
    {
        return m_Body.localScale;
    }

    public bool isMaxSkillEnergy()
    {
        // Requires the gauge to be full, the shown gauge m_NextSkillEnergy to have caught up with
        // the real value, and the skill already switched on through ChangeSkine.
        return m_SkillEnergy >= m_MaxSkillEnergy && m_SkillEnergy == m_NextSkillEnergy && isActiveSkill;
    }

    private int GetDefence(DefenceType _type)
    {
        var key = (int)_type;
        // When Utility.CheckDictionary returns true for this key, 0 is used instead of indexing
        // the map.
        if (Utility.CheckDictionary(key, m_DefenceDic))
            return 0;
        // Sums Base and Add, so a base of 5 with an add of 3 gives a defence of 8.
        var sumDefence = m_DefenceDic[key].Values;
        return sumDefence.Sum();
    }

    /// <summary>
    /// Adds Base times def_per, truncated, to each inner map's Add entry, skipping any map for
    /// which CheckDictionary returns true on inner key 0 or 1.
    /// </summary>
    public void SetAddDefencePercent(float def_per)
    {
        foreach (var kv in m_DefenceDic)
        {
            var dic = kv.Value;
            if (Utility.CheckDictionary((int)DefenceType.cookie, dic) ||
                Utility.CheckDictionary((int)DefenceType.ball, dic))
                continue;
            dic[(int)enumParameter.Add] += (int)(dic[(int)enumParameter.Base] * def_per);
        }
    }

    public void SetAddDefence(int def)
    {
        foreach (var kv in m_DefenceDic)
        {
            var dic = kv.Value;
            if (Utility.CheckDictionary((int)DefenceType.cookie, dic) ||
                Utility.CheckDictionary((int)DefenceType.ball, dic))
                continue;
            dic[(int)enumParameter.Add] += def;
        }
    }

    /// <summary>
    /// Sets every Add entry to 0 except in maps where CheckDictionary returns true for the Add key.
    /// </summary>
    public void ResetAddDefence()
    {
        foreach (var kv in m_DefenceDic)
        {
            var dic = kv.Value;
            if (Utility.CheckDictionary((int)enumParameter.Add, dic))
                continue;
            dic[(int)enumParameter.Add] = 0;
        }
    }

    public void SetInvincibility(bool isActive)
    {
        m_isInvincibility = isActive;
    }

    /// <summary>
    /// Callbacks are only replaced when non-null, so a later call with only a count keeps earlier
    /// callbacks.
    /// </summary>
    public void SetInvincibilityCount(int count, Action<Player> hit_action = null, Action<Player> end_action = null)
    {
        m_CountInvincibility = count;
        if (hit_action != null)
            m_HitCountInvincibilityAction = hit_action;
        if (end_action != null)
            m_EndCountInvincibilityAction = end_action;
    }

    /// <summary>
    /// Clears the invincibility state and its effects only once the hit count has been spent.
    /// </summary>
    public void EndCheckInvincibility(string key)
    {
        if (m_CountInvincibility > 0)
            return;
        ResetInvincibilityCount(key);
    }

    /// <summary>
    /// Clears the count and both callbacks, then returns to EffectManager every child
    /// EffectBehaviour whose object name contains key.
    /// </summary>
    public void ResetInvincibilityCount(string key)
    {
        m_CountInvincibility = 0;
        m_HitCountInvincibilityAction = m_EndCountInvincibilityAction = null;

        var _tarray = base.GetComponentsInChildren<EffectBehaviour>();

        if (_tarray == null) return;
        for (int i = 0; i < _tarray.Length; i++)
        {
            var _trans = _tarray[i];
            if (!_trans.name.Contains(key))
                continue;
            SingletonObject<EffectManager>.Instance.EffectPush(_trans);
        }
    }

    // 동일 쿠키인지 비교
    public bool Compare(Player bo)
    {
        // Two cookies match when both the owning user index and the object ID are equal.
        return bo.UserIdx == UserIdx && bo.ObjectID == ObjectID;
    }

    protected override void Awake()
    {
        base.Awake();

        SetCollisionEvent(enCollisionEvent.OnCollisionEnter2DEvent, SingletonObject<GameManager>.Instance.OnCookieCollisionEnter2D);
        // Read before anything can change the radius, so it is the unmodified collider size.
        m_fBaseRadius = collider2D.radius;
    }


    /// <summary>
    /// A null entry is ignored, so the cookie keeps its previous setup.
    /// </summary>
    public void Initialize_cookieinfo(UserCookie user_cookie_info, Team_Color color)
    {
        if (user_cookie_info == null) return;

        Initialize_cookieinfo(user_cookie_info.id, user_cookie_info.level, color);
    }

    /// <summary>
    /// Returns before changing anything when the data manager has no entry for this id and level.
    /// Otherwise state, team, skin, bar sprites, stats, FSM, effects and skill are reset in order;
    /// SetParameter must run after m_MyColor is set because it picks the user index from the team
    /// color.
    /// </summary>
    public void Initialize_cookieinfo(ushort id, int level, Team_Color color)
    {
        CookieInfo info = Singleton<DataManager>.Instance.GetCookieData(id, level);
        if (info == null)
            return;

        Send_Effect_Type = Show_Effect_Type = eSkillHit.none;
        m_isInvincibility = m_isActiveSkill = false;
        // Only ids 18 and 29 are self-reviving, per IsSelfRevival.
        m_isSelfRevival = IsSelfRevival(id);
        m_State = State.LIVE;
        m_MyColor = color;
        m_MyTarget = color == Team_Color.Self ?
            SkillTarget.my_team :
            SkillTarget.op_team;
        m_CookieInfo = info;

        Power_coe = 1.0f;		// 파워 계수 초기화
        BarWhiteAlpha = 0;      // 빛

        m_SpineAnimator.skeletonDataAsset = SingletonObject<ResourceManager>.Instance.LoadSkeletonDataAsset(info.char_Name);
        // 팀 스킨 설정
        m_SpineAnimator.initialSkinName = m_MyColor.ToString();
        // Reset is needed so the new skeleton data and skin take effect.
        m_SpineAnimator.Reset();

        var hp_pro_name = SpriteName.hp_progress(m_MyColor);
        m_HpBarSprite.SetSprite(hp_pro_name);
        m_HpShadowBarSprite.SetSprite(hp_pro_name);
        m_TypeSprite.SetSprite(SpriteName.cookie_type(m_CookieInfo.type));
        m_LevelSprite.SetSprite(SpriteName.cookie_level(m_MyColor, level));
        SetParameter();
        // Comes after SetParameter and before ChangeConditionIdle, because AddCondition calls the
        // FSM without a null check.
        FSM_Init();
        ClearDamageValue();

        m_SelectionCircle.SetSprite(SpriteName.selection_circle(color));

        HideSkillActiveEffect();
        ResetOtherAnimation();
        ChangeConditionIdle();

        // Only skill01 from the table is installed.
        Init_Skill(m_CookieInfo.skill01);

        m_DeathTurnCount = 0;
        m_RevivalCount = 0;
    }

    // 플레이어 쿠키가 가지고 있는 스킬 셋팅
    protected void Init_Skill(int skill_id)
    {
        // A missing skill leaves m_SkillController as it was, possibly null; callers check for
        // null before using it.
        skillinfo data = Singleton<DataManager>.Instance.GetSkillData(skill_id);
        if (data == null)
            return;
        if (m_SkillController == null)
            m_SkillController = new SkillController();
        m_SkillController.Init(this, data);
        // Ending right after Init leaves the controller idle until a start condition fires.
        m_SkillController.EndSkill(null);
    }

    public override void SetParameter()
    {
        base.SetParameter();
        // sharedMaterial is the PhysicsMaterial2D asset, so these values apply to every collider
        // using the same material.
        collider2D.sharedMaterial.friction = m_CookieInfo.friction;
        collider2D.sharedMaterial.bounciness = m_CookieInfo.bounciness;
        rigidbody2D.mass = m_CookieInfo.mass;
        rigidbody2D.drag = m_CookieInfo.drag;
        rigidbody2D.angularDrag = m_CookieInfo.angular_drag;
        rigidbody2D.constraints = RigidbodyConstraints2D.None;

        m_playerCollider.enabled = true;

        SetBodyScale(Vector3.one * m_CookieInfo.scale);

        // Own-team cookies take the local account index; others take the opponent's user index.
        m_UserIdx = (m_MyColor == Team_Color.Self ?
            AccountManager.user_idx :
            BaseMode.m_OtherUserInfo.user_idx);
        m_ObjectID = m_CookieInfo.id;

        m_Power = m_CookieInfo.power * m_CookieInfo.power_coe;
        m_MaxStamina = m_CookieInfo.stamina;
        m_MaxSkillEnergy = m_CookieInfo.max_skill_energy;

        // 방어력 셋팅
        Utility.NewDictionary<int, Dictionary<int, int>>(ref m_DefenceDic);
        // Dictionary.Add throws on a key already present, so each of the three keys must be absent
        // after NewDictionary.
        m_DefenceDic.Add((int)DefenceType.cookie, new Dictionary<int, int>() { { (int)enumParameter.Base, m_CookieInfo.cookie_defense }, { (int)enumParameter.Add, 0 } });
        m_DefenceDic.Add((int)DefenceType.ball, new Dictionary<int, int>() { { (int)enumParameter.Base, m_CookieInfo.ball_defense }, { (int)enumParameter.Add, 0 } });
        m_DefenceDic.Add((int)DefenceType.wall, new Dictionary<int, int>() { { (int)enumParameter.Base, m_CookieInfo.wall_defense }, { (int)enumParameter.Add, 0 } });
        
        m_Attack = m_CookieInfo.attack;
        m_EnergyUpBase = m_CookieInfo.energy_up_base;
        m_EnergyUP = m_CookieInfo.energy_up_attacked;
        // Stamina is set to its max and the gauge to 0, with the shown values m_NextStamina and
        // m_NextSkillEnergy matching.
        Stamina = m_NextStamina = m_MaxStamina;       // 체력
        SkillEnergy = m_NextSkillEnergy = 0;        // 기술 게이지
        
        RefreshBar();
    }

    public void RefreshBar()
    {
        // Both bars and their shadows show 0 when the max is 0 instead of dividing by it.
        m_PowBar.Value = m_PowShadowBar.Value = (m_MaxSkillEnergy != 0 ?
                Utility.IntToFloatDivision(m_SkillEnergy, m_MaxSkillEnergy) :
                0);

        m_HpBar.Value = m_HpShadowBar.Value = (m_MaxStamina != 0 ?
                Utility.IntToFloatDivision(m_Stamina, m_MaxStamina) :
                0);
    }

    /// <summary>
    /// Returns true only for cookie ids 18 and 29.
    /// </summary>
    private bool IsSelfRevival(ushort cookie_id)
    {
        bool result = true;

        if (cookie_id == 18 ||
            cookie_id == 29)
            result = true;
        else
            result = false;

        return result;
    }

    /// <summary>
    /// Adds the per-turn gauge, then re-allows one hit-based gain and clears the collision count
    /// for the new turn.
    /// </summary>
    public void OnTurnStartEvent()
    {
        AddSkillEnergy(m_EnergyUpBase);
        m_isChargeSkillEnergy = false;  // 기술 게이지 획득 가능 여부 초기화
        m_CollisionCount = 0;           // 한턴당 충돌 카운트 초기화
    }

    // 스킬 발동시 사용
    public bool ActivateSkill()
    {
        // A successful check switches the skill skin and state on through ChangeSkine.
        bool result = CheckSkillActiveState();
        if (result)
            ChangeSkine(true);
        return result;
    }

    // 스킬 발동시 턴이 아닌경우 사용
    public bool ActivateSkillOtherTurn()
    {
        // Off-turn use also needs the controller to allow opponent-turn activation, and
        // ChangeSkineOtherTurn only acts when the skill is already active.
        bool result = CheckSkillActiveState();
        if (result)
            result = m_SkillController.CheckOpTurnActiveSkill();
        if (result)
            ChangeSkineOtherTurn(true);
        return result;
    }

    // 스킬 활성화 체크
    private bool CheckSkillActiveState()
    {
        bool result = false;

        // Checks in order: gauge full and not locked; a living cookie needs a nonzero max; a dead
        // one must be self-reviving; it must not be a ball. For object IDs 30, 18 and 29 the
        // controller must also find a target.
        if (m_SkillEnergy < m_MaxSkillEnergy ||
            m_isControlLock)
            return result;

        if (!isDead && m_MaxSkillEnergy == 0)
            return result;
        if (isDead && !isSelfRevival)
            return result;
        if (IsChangeBall)
            return result;

        // 대상 탐색이 필요한 스킬 예외처리
        if ((ObjectID == 30 ||
            ObjectID == 18 ||
            ObjectID == 29) &&
            !m_SkillController.IsSearchTarget())
            return result;

        // 부활 애니메이션 출력
        if (isSelfRevival && isDead)
            SetSelfRevivalAnimation();

        result = true;
        return result;
    }

    private void SetSelfRevivalAnimation()
    {
        m_playerCollider.enabled = false;
        // Set directly, skipping the Stamina setter and the bar update.
        m_Stamina = m_MaxStamina;
        FSM_Init();
        SetActive(true);
    }

    /// <summary>
    /// value is a percentage of max stamina for partial revival; 100 or any value outside 1 to 99
    /// keeps the full stamina set by SetParameter. Unlike Initialize_cookieinfo it keeps the table
    /// data and installed skill and increments m_RevivalCount.
    /// </summary>
    public void Revival(int value = 100)
    {
        SetActive(true);
        Send_Effect_Type = Show_Effect_Type = eSkillHit.none;
        m_isInvincibility = m_isActiveSkill = false;
        m_State = Player.State.LIVE;
        m_RevivalCount++;							// 부활한 경우 +1씩 증가
        Power_coe = 1.0f;							// 파워 계수 초기화
        BarWhiteAlpha = 0;

        m_SpineAnimator.skeletonDataAsset = SingletonObject<ResourceManager>.Instance.LoadSkeletonDataAsset(m_CookieInfo.char_Name);
        // 팀 스킨 설정
        m_SpineAnimator.initialSkinName = m_MyColor.ToString();
        m_SpineAnimator.Reset();

        SetSpineAnimationTimeScale(1.0f);

        var hp_pro_name = SpriteName.hp_progress(m_MyColor);
        m_HpBarSprite.SetSprite(hp_pro_name);
        m_HpShadowBarSprite.SetSprite(hp_pro_name);
        m_TypeSprite.SetSprite(SpriteName.cookie_type(m_MyColor, m_CookieInfo.type));
        SetParameter();
        FSM_Init();
        ClearDamageValue();

        HideSkillActiveEffect();
        ResetOtherAnimation();
        ChangeConditionIdle();

        if (0 < value && value < 100)
        {
            // Integer math: a max of 200 and a value of 40 give 80; because value is below 100 the
            // result stays under the max.
            m_Stamina = m_MaxStamina * value / 100;
            RefreshBar();
        }
        ActiveCircle(true);
        ShowGuage(true);
    }

    // 게이지 증가
    public void AddSkillEnergy(int energe)
    {
        // Zero is skipped; negative amounts pass through and are clamped at 0 by the setter.
        if (energe == 0) return;

        SetSkillEnergy(SkillEnergy + energe);
    }

    public void SetSkillEnergy(int _energe, bool isTutoial = false)
    {
        // Outside tutorial, gauge changes are ignored when the match rule has skill energy off.
        if (!isTutoial && !BaseMode.m_Rule.rule_skill_energy) return;

        SkillEnergy = _energe;
        m_PowBar.Value = Utility.IntToFloatDivision(m_SkillEnergy, m_MaxSkillEnergy);
    }

    // 전체 쿠키에게 스킬이 발동 가능한지 체크한다.
    public SimpleQue<SendStartTurnSkillInfo> CheckSkill(SkillStartCondition startCondition, BaseObject bo = null)
    {
        if ((!isDead || isSelfRevival || startCondition == SkillStartCondition.die) &&
            !IsChangeBall &&
            m_SkillController != null)
            return m_SkillController.CheckStart(startCondition, bo);
        return null;
    }

    // 강제 스킬 종료
    public void MustEndSkill()
    {
        if (m_SkillController == null) return;

        m_SkillController.EndSkill(null);
    }

    // 버프 디버프를 퍼센트로 계산해서 추가한다.
    public void SetBuffPercentDefence(float percent)
    {
        foreach (var kv in m_DefenceDic)
        {
            var map = kv.Value;
            map[(int)enumParameter.Add] = map[(int)enumParameter.Base] + (int)(map[(int)enumParameter.Base] * percent);
        }
    }

    // 버프 디버프를 퍼센트로 계산해서 추가한다.
    public void SetBuffPercentAttack(float percent)
    {
        var add_atk = m_Attack + (int)(m_Attack * percent);
        m_AddAttack = add_atk;
        m_AddBallAttack = add_atk;
    }

    // 버프 디버프(공격력) 초기화
    public void ResetAddAttackBuff()
    {
        m_AddAttack = 0;
        m_AddBallAttack = 0;
    }

    // 버프 디버프 초기화
    public void ResetDefenceBuff()
    {
        foreach (var kv in m_DefenceDic)
        {
            var map = kv.Value;
            map[(int)enumParameter.Add] = 0;
        }
    }

    // 부활하는 경우
    public void Resurrection(float value = 1.0f)
    {
        SetActive(true);
        m_State = Player.State.LIVE;  // 상태 Live로 변경
        SetStamina((int)(m_MaxStamina * value), eSkillHit.none);
    }

    //  데미지 값 초기화(연출에서 쓰임)
    public void ClearDamageValue()
    {
        m_BeforeDamage = 0;

    }
    /// <summary>
    /// Order: play the hit effect, stop if invincible, spend a counted invincibility hit, subtract
    /// the defence for the collision type, apply damage, then grant the gauge once per turn.
    /// </summary>
    public void SubStamina(int _value, BaseObject bo, eSkillHit skill_type, float percent = 1.0f, CollisionObjectType coll_type = CollisionObjectType.pine_tree, bool ignoreDefence = false)
    {
        EffectEvent("hit");

        if (m_isInvincibility)
            return;

        // Each absorbed hit spends one count and calls the hit callback; the end callback runs on
        // the hit that brings the count to 0. No damage or gauge gain happens here.
        if (m_CountInvincibility > 0)
        {
            --m_CountInvincibility;
            if (m_HitCountInvincibilityAction != null)
                m_HitCountInvincibilityAction(this);
            if (m_CountInvincibility <= 0)
            {
                if (m_EndCountInvincibilityAction != null)
                    m_EndCountInvincibilityAction(this);
            }
            return;
        }

        int defence = 0;
        bool isPlayer = false;
        // Anything that is neither ball nor wall is treated as a cookie hit and uses cookie
        // defence.
        if (coll_type.CheckEnum(CollisionObjectType.Ball))
            defence = GetDefence(DefenceType.ball);
        else if (coll_type.CheckEnum(CollisionObjectType.Wall))
            defence = GetDefence(DefenceType.wall);
        else
        {
            isPlayer = true;
            defence = GetDefence(DefenceType.cookie);
        }
        if (!ignoreDefence)
            _value -= defence;

        // Damage at or below the defence is dropped: 30 against a defence of 8 deals 22, while 8
        // deals nothing.
        if (_value <= 0)
            return;

        bool isBeforeAliveState = false;
        // Despite its name, isBeforeAliveState is true when stamina was already 0 before this hit.
        if (Stamina <= 0)
            isBeforeAliveState = true;

        SingletonObject<GameManager>.Instance.SendDamageEvent(this, bo, _value);

        SetStamina(Stamina - _value, skill_type);

        // The last hitter is only recorded for cookie hits on a cookie that still had stamina.
        if (!isBeforeAliveState && isPlayer)
            m_LastHitPlayer = bo;

        // 이미 게이지를 획득했거나 벽에 닿은 경우
        if (m_isChargeSkillEnergy || coll_type == CollisionObjectType.Wall)
            return;

        // Ball hits scale the gain by a config factor; an m_EnergyUP of 10 with percent 1 gives 10
        // points before that factor.
        if (coll_type == CollisionObjectType.Ball)
            percent *= StaticData.ingame_config_ball_press_energy_up;

        m_isChargeSkillEnergy = true;

        AddSkillEnergy(Mathf.FloorToInt(m_EnergyUP * percent));
    }

    /// <summary>
    /// A positive amount shows the HP-up text; the result is clamped to the max by the setter.
    /// </summary>
    public void AddStamina(int stamina)
    {
        SetStamina(Stamina + stamina);
    }

    public void SetStamina(int stamina, eSkillHit _type = eSkillHit.none)
    {
        // For a loss the drop is shown, kept in m_BeforeDamage and the damage condition queued; a
        // gain only shows the up text. The clamp comes afterwards, so the shown number is the
        // requested change.
        if (m_Stamina == stamina)
            return;
        if (m_Stamina > stamina)
        {
            var hp_point = m_Stamina - stamina;
            ShowStaminaFx(hp_point, false);
            m_BeforeDamage = hp_point;
            Show_Effect_Type = _type;
            AddCondition(PlayerConditon.CheckDamageCondition);
        }
        else if (m_Stamina < stamina)
        {
            var hp_point = stamina - m_Stamina;
            ShowStaminaFx(hp_point, true);
        }
        Stamina = stamina;
        m_HpBar.Value = Utility.IntToFloatDivision(m_Stamina, m_MaxStamina);
    }

    //위치 강제설정 : 튜토리얼
    public void SetPosition(float x, float y)
    {
        transform.localPosition = new UnityEngine.Vector3(x, y);
    }

    /// <summary>
    /// Despite the float type, stamina is an absolute value truncated to int, not a fraction.
    /// </summary>
    public void SetTutorialStamina(float stamina = 1.0f)
    {
        SetActive(true);
        m_State = Player.State.LIVE;
        SetStamina((int)stamina, eSkillHit.none);
    }

    /// <summary>
    /// Clears aiming before applying velocity so end-of-animation handling does not treat the
    /// cookie as still aiming, then starts shoot-triggered skills.
    /// </summary>
    public void Shoot(Vector2 indicate)
    {
        m_IsIndicate = false;
        rigidbody2D.velocity = indicate;
        AddCondition(PlayerConditon.CheckShootCondition);
        CheckSkill(SkillStartCondition.shoot, null);
    }

    public SkeletonAnimation Other_Animation
    {
        get { return m_Other_Animation; }
    }

    public bool isActiveSkill
    {
        get { return m_isActiveSkill; }
    }

    private void SkillActiveEffect(bool isActive)
    {
        if (isActive)
            ShowSkillActiveEffect();
        else
            HideSkillActiveEffect();
    }

    private void ShowSkillActiveEffect()
    {
        // The effect name is built from the team color, parented to this transform and scaled to
        // the body.
        m_SkillActiveEffect = SingletonObject<EffectManager>.Instance.ShowEffect(string.Format("sp_idle_{0}", m_MyColor), Position, m_CookieInfo.ef_sound, transform, null);

        m_SkillActiveEffect.SetScale(GetBodyScale().x);
    }

    private void HideSkillActiveEffect()
    {
        if (m_SkillActiveEffect == null)
            return;
        SingletonObject<EffectManager>.Instance.EffectPush(m_SkillActiveEffect);
        m_SkillActiveEffect = null;
    }

    // 선택된 쿠키 표시
    public void ActiveCircle(bool isActive)
    {
        // Dead cookies never show the selection circle.
        m_SelectionCircle.SetActive(isActive && !isDead);
    }

    /// <summary>
    /// Swaps the main Spine animator for the secondary one and sets the collider radius. Skeleton
    /// data, and the skin if given, are reloaded only when the asset changes.
    /// </summary>
    public void SetOtherAnimation(SkeletonDataAsset data_asset, string animation_name, float radius, string skin_name = null)
    {
        SingletonObject<GameManager>.Instance.ResetPlayerAniCount(this);

        m_SpineAnimator.SetActive(false);
        m_Other_Animation.SetActive(true);

        if (m_Other_Animation.skeletonDataAsset != data_asset)
        {
            m_Other_Animation.skeletonDataAsset = data_asset;
            if (!string.IsNullOrEmpty(skin_name))
                m_Other_Animation.initialSkinName = skin_name;
            m_Other_Animation.Reset();
        }

        // Cleared first so the next assignment counts as a change even when the same animation
        // name is given again.
        m_Other_Animation.AnimationName = null;
        m_Other_Animation.AnimationName = animation_name;
        collider2D.radius = radius;
    }

    /// <summary>
    /// Undoes SetOtherAnimation: main animator back, secondary hidden, idle queued and the radius
    /// reset to the value from Awake.
    /// </summary>
    public void ResetOtherAnimation()
    {
        SingletonObject<GameManager>.Instance.ResetPlayerAniCount(this);

        m_SpineAnimator.SetActive(true);
        m_Other_Animation.SetActive(false);
        m_SpineAnimator.Reset();
        ChangeConditionIdle();

        m_Other_Animation.AnimationName = null;
        collider2D.radius = m_fBaseRadius;
    }

    // 쿠키가 공을 점유했을 때
    public override void SetBallAnimation(BallAniamtion ani_name)
    {
        // Only acts while this cookie is in the match's ball list.
        if (!BaseMode.m_BallList.Contains(this)) return;

        base.SetBallAnimation(ani_name);

        var list = BaseMode.m_Ball.BallAniLoopDic;

        // The loop flag comes from the ball's loop table; when CheckDictionary returns true for
        // the name, false is used.
        Utility.PlayAnimation(m_Other_Animation,
                                ani_name.ToString(),
                                Utility.CheckDictionary(ani_name, list) ? false : list[ani_name]);
    }

    // 플레이어 정보 초기화
    public void ClearPlayerInfo()
    {
        name = "PlayerUnit";
        m_SpineAnimator.initialSkinName = "default";
        m_SpineAnimator.AnimationName = null;
        m_SpineAnimator.skeletonDataAsset = null;
    }

    // 최대 기술 게이지에 돌입해 있는가?
    public void ChangeSkine(bool is_max_skill_enery)
    {
        // Does nothing when the state is already the requested one, or when the cookie is dead and
        // not self-reviving.
        if (is_max_skill_enery == m_isActiveSkill)
            return;

        if (isDead && !isSelfRevival)
            return;
        m_isActiveSkill = is_max_skill_enery;

        if (!is_max_skill_enery)
            Utility.ChangeSpineSkin(m_SpineAnimator, string.Format("{0}{1}", m_MyColor, string.Empty));

        if (m_isActiveSkill)
        {
            m_Manager.m_waitPlayerFlag = true;
            AddCondition(PlayerConditon.CheckActiveSkillCondition);
        }
    }

    public void ChangeSkineOtherTurn(bool is_max_skill_enery)
    {
        // Only acts when the skill is already active, so it re-queues the condition without
        // changing state; the parameter is not read.
        if (!m_isActiveSkill) return;
        if (isDead && !isSelfRevival)
            return;

        if (m_isActiveSkill)
        {
            m_Manager.m_waitPlayerFlag = true;
            AddCondition(PlayerConditon.CheckActiveSkillCondition);
        }
    }

    public void ChangeConditionIdle()
    {
        AddCondition(PlayerConditon.CheckIdleCondition);
    }

    /// <summary>
    /// When not aiming, a living cookie goes idle and one with no stamina plays emotion, unless
    /// control is locked, and then triggers die skills. When aiming, aiming is cleared and the
    /// shoot cancel is queued.
    /// </summary>
    public void ChangeEndAnimation()
    {
        if (!m_IsIndicate)
        {
            var isAlive = (m_Stamina > 0);
            if (!m_isControlLock)
                AddCondition(isAlive ? PlayerConditon.CheckIdleCondition : PlayerConditon.CheckEmotionCondition);
            if (!isAlive)
                SendCheckSkillDie();
        }
        else
        {
            m_IsIndicate = false;
            AddCondition(PlayerConditon.CheckShootCancelConditon);
        }
    }

    /// <summary>
    /// Checks die-triggered skills on this cookie first, then on every other cookie in the team
    /// from GetTeam(true), passing this as the one that died.
    /// </summary>
    public void SendCheckSkillDie()
    {
        CheckSkill(SkillStartCondition.die, this);
        var _team = BaseMode.GetTeam(true);
        if (_team == null) return;

        foreach (var kv in _team)
        {
            var _bo = kv.Value;
            if (_bo.Compare(this))
                continue;
            _bo.CheckSkill(SkillStartCondition.die, this);
        }
    }

    public void EffectEvent(string key)
    {
        // Passes the key to every EffectBehaviour under this object.
        var _tarray = base.GetComponentsInChildren<EffectBehaviour>();
        if (_tarray == null) return;

        for (int i = 0; i < _tarray.Length; i++)
        {
            _tarray[i].EffectEvent(key);
        }
    }

    public Team_Color m_MyColor { get; set; }


    // 거리당 계산 - totalPower / distance
    // sum = 터치한 위치(현재 좌표)에서의 길이 - 쿠키의 collider 크기(스케일 반영)
    // return sum * 파워
    public float PowDistance(float? cur_distance = null)
    {
        // The aim length minus the unscaled collider radius, times power and the extra-game
        // factor: a length of 3, radius 0.5 and power 2 give 5. Null uses the full arrow length.
        var pow_coe = 1.0f;
        if (BaseMode.m_isExtraGame)
            pow_coe = StaticData.ingame_config_extra_add_c_power;

        return (((cur_distance == null) ?
            StaticData.MaxArrow100Len :
            cur_distance.Value) - collider2D.radius) * m_Power * pow_coe;
    }

    //셀렉션 down
    public void _OnMouseDown()
    {
        // 자신의 턴이 아닌경우 또는 채팅창이 떠 있는 경우 스킬 연출만 출력
        if (!m_Manager.isEnableAttack(this, LayerNum) ||
            PopupChat.isIngameChat)
        {
            // With no control, the only response is the active effect for cookies whose shown
            // effect has the ex_skill flag.
            if (Show_Effect_Type.CheckEnum(eSkillHit.ex_skill))
                EffectEvent("active");
            return;
        }

        var isActive = false;
        // 최대 스킬 게이지 상태에서는 패시브에 활성화 표시
        if (m_SkillController != null && isMaxSkillEnergy())
        {
            var isShoot = m_SkillController.isShootSkill();
            isActive = m_SkillController.isActiveSkill() || isShoot;
        }
        // Reset so IndicatorAni plays the shoot sound once for this new aim.
        BaseMode.m_isShootSound = false;
        GameManager.OnEventArrow(this, isActive);
    }

    /// <summary>
    /// Same as _OnMouseDown without the turn and chat checks, for the AI driver.
    /// </summary>
    public void OnMouseDown_ForAi()
    {
        var isActive = false;
        // 최대 스킬 게이지 상태에서는 패시브에 활성화 표시
        if (m_SkillController != null && isMaxSkillEnergy())
        {
            var isShoot = m_SkillController.isShootSkill();
            isActive = m_SkillController.isActiveSkill() || isShoot;
        }
        BaseMode.m_isShootSound = false;

        GameManager.OnEventArrow(this, isActive);
    }

    // 셀렉션 Drag
    public void _OnMouseDrag()
    {
        if (!m_Manager.isEnableAttack(this, LayerNum)) return;
        // Radius is scaled by the body so the arrow starts at the visible edge.
        var radius = collider2D.radius * GetBodyScale().x;
        var len = GameManager.OnStayArrow(this, radius);

        IndicatorAni(len);
    }

    public void OnMouseDrag_ForAi(Vector3 dir, Vector3 touch_pos, float delta_angle)
    {
        var radius = collider2D.radius * GetBodyScale().x;        
        var len = GameManager.OnStayArrow_ForAi(this, radius, dir, touch_pos, delta_angle);

        IndicatorAni(len);
    }

    public void OnMouseRotate_ForAi(Vector3 dir, Vector3 touch_pos, float delta_angle)
    {
        var radius = collider2D.radius * GetBodyScale().x;
        var len = GameManager.OnStayArrow_ForAi(this, radius, dir, touch_pos, delta_angle);

        IndicatorAni(len);
    }

    public void IndicatorAni(float len)
    {
        PlayerConditon _condition;
        // A cancel-length pull or a hidden arrow plane returns to idle; otherwise a pull longer
        // than MaxArrow050Len picks the stronger shoot pose.
        if (isShootCancel(len) ||
            !BaseMode.m_ArrowPlane.isActive)
        {
            m_IsIndicate = false;
            _condition = PlayerConditon.CheckIdleCondition;
        }
        else
        {
            m_IsIndicate = true;

            // 밀기가 시작될 준비가 되면 시작 사운드 출력
            if (!BaseMode.m_isShootSound)
                SingletonObject<SoundManager>.Instance.PlayFX(string.Format("fx_game_shoot_{0}", m_CookieInfo.gender));
            BaseMode.m_isShootSound = true;

            if (len > StaticData.MaxArrow050Len)
                _condition = PlayerConditon.CheckShoot2Condition;
            else
                _condition = PlayerConditon.CheckShoot1Condition;
        }

        // preCondition prevents queuing the same condition on every drag frame.
        if (_condition != preCondition)
        {
            AddCondition(_condition);
            preCondition = _condition;
        }
    }

    private PlayerConditon preCondition;

    [HideInInspector]
    public PlayerFSM m_fsm;

    //셀렉션 up
    public void _OnMouseUp()
    {
        // Ignored when it is not this cookie's turn to attack.
        if (!m_Manager.isEnableAttack(this, LayerNum)) return;

        GameManager.OnEndArrow(this, m_MyColor);

    }

    public void OnMouseUp_ForAi()
    {
        GameManager.OnEndArrow(this, m_MyColor);
    }

    // 충돌 통보(_type : 충돌한 Object의 타입)
    public override void CollisonEvent(CollisionObjectType _type)
    {
        // Ball and goal-post contacts show the plain contact effect only for cookies not owned by
        // the local account; walls and team cookies always show it, walls passing their own type.
        switch (_type)
        {
            case CollisionObjectType.Ball:
                // 볼에 닿은 쿠키가 상대 쿠키라면 충돌 이펙트를 재생
                if (AccountManager.user_idx != UserIdx)
                    BaseMode.Cookie_Not_Damage_Collision_Effect(this, CollisionObjectType.None);
                break;
            case CollisionObjectType.Wall:
                BaseMode.Cookie_Not_Damage_Collision_Effect(this, _type);
                break;
            case CollisionObjectType.My_team_Cookie:
                // 아군 쿠키에게 닿은 경우
                BaseMode.Cookie_Not_Damage_Collision_Effect(this, CollisionObjectType.None);

                break;
            case CollisionObjectType.GoalPost1:
            case CollisionObjectType.GoalPost2:
                // 골대에 닿은 경우
                if (AccountManager.user_idx != UserIdx)
                    BaseMode.Cookie_Not_Damage_Collision_Effect(this, CollisionObjectType.None);
                break;
        }
    }

    // 스킬 조건 날릴때 어떤 효과 출력?
    public override void CollisonSkillHit(Player p, eSkillHit enHit, bool isNone = true)
    {
        switch (enHit)
        {
            // Web shots become web damage and skip base handling; Ice is stored and still passes
            // to the base.
            case eSkillHit.cookie_web_shoot:
                Show_Effect_Type = eSkillHit.cookie_web_damage;
                return;
            case eSkillHit.Ice:
                Show_Effect_Type = enHit;
                break;
        }
        base.CollisonSkillHit(p, enHit, isNone);
    }

    // 임펙트 차감 퍼센트
    public override float DamagePercent(Player p)
    {
        // The cookie allowed to attack now takes no damage percent; others pass the base distance
        // value and whether they are the shooter to the damage table.
        if (m_Manager.isEnableAttack(this, LayerNum)) return 0;

        var distance = base.DamagePercent(p);

        return Singleton<DataManager>.Instance.GetDamageInfo(distance, BaseMode.m_ShooterID == ObjectID);
    }

    protected override float GetMaxPow(Player p)
    {
        // Ignores p and uses this cookie's own values.
        return base.GetMaxPow(this);
    }

    /// <summary>
    /// Hides the bars while the cookie is a ball and shows them again when it stops being one.
    /// </summary>
    public override void SetBallEvent()
    {
        m_Bar.SetActive(false);
        base.SetBallEvent();
    }

    public override void RemoveBallEvent()
    {
        m_Bar.SetActive(true);
        base.RemoveBallEvent();
    }

    public void ShowGuage(bool is_show) { m_Bar.SetActive(is_show); }

    private void FSM_Init()
    {
        // The FSM is fetched and initialized once; every call then returns it to its default
        // state.
        if (m_fsm == null)
        {
            m_fsm = GetComponent<PlayerFSM>();
            m_fsm.Initialize();
        }
        m_fsm.SetDefaultState();
    }

    /// <summary>
    /// 조건에 의해 사망 처리
    /// </summary>
    public void CallDeadEnter()
    {
        // Marks the cookie dead, stops it, plays the death sound, doubles animation speed, removes
        // the skill effect, ends any skill and hides the gauge.
        m_State = State.DEAD;
        rigidbody2D.velocity = Vector2.zero;
        SingletonObject<SoundManager>.Instance.PlayFX(string.Format("fx_game_dead_{0}", m_CookieInfo.gender));
        SetSpineAnimationTimeScale(2f);
        HideSkillActiveEffect();
        MustEndSkill();
        ShowGuage(false);
    }

    public void AddCondition(PlayerConditon condition)
    {
        m_fsm.AddCondition(condition);
    }

    public void ChangeState(System.Type _type)
    {
        if (_type == null) return;

        m_fsm.ChangeState(_type);
    }

    #region Bar 설정

    /// <summary>
    /// Shown stamina, which can lag behind m_Stamina until the bar animation copies it across.
    /// </summary>
    public int NextStamina { get { return m_NextStamina; } }

    [SerializeField]
    private GameObject m_Bar;               // 플레이어 바 전부
    [SerializeField]
    private tk2dUIProgressBar m_HpBar;      // 체력
    [SerializeField]
    private tk2dUIProgressBar m_PowBar;     // 기술 게이지
    [SerializeField]
    private tk2dUIProgressBar m_HpShadowBar;    // 그림자용 바
    [SerializeField]
    private tk2dUIProgressBar m_PowShadowBar;   // 그림자용 바
    [SerializeField]
    private Animator m_BarAnimator;
    [SerializeField]
    private tk2dSprite m_WhiteSprite;           // HP 변화시 점멸로 생색낼 Sprite
    [SerializeField]
    private tk2dSprite m_TypeSprite;            // 쿠키 타입
    [SerializeField]
    private tk2dSprite m_LevelSprite;           // 쿠키 레벨
    [SerializeField]
    private tk2dBaseSprite m_HpBarSprite;
    [SerializeField]
    private tk2dBaseSprite m_HpShadowBarSprite;
    [SerializeField]
    private float m_WhiteAlpha = 0.65f;

    private int m_NextStamina;      // 계산된 최종 stamina
    private int m_NextSkillEnergy;  // 계산된 최종 SkillEnergy

    /// <summary>
    /// Color is a struct, so the copy must be written back for the alpha change to apply.
    /// </summary>
    private float BarWhiteAlpha
    {
        get { return m_WhiteSprite.color.a; }
        set
        {
            var _c = m_WhiteSprite.color;
            _c.a = value;
            m_WhiteSprite.color = _c;
        }
    }

    public float StaminaPercent
    {
        get { return Utility.IntToFloatDivision(Stamina, m_MaxStamina); }
    }

    /// <summary>
    /// Runs the HP and gauge bar updates at once through a local action.
    /// </summary>
    public void RunBarAfterAnimation(int event_frame = 30)
    {
        Action _action = () =>
        {
            RunHpBarAfterAnimation(event_frame);
            RunPowBarAfterAnimation(event_frame);
        };
        _action();
    }

    private void RunBarAnimation(string ani_name, Action _action = null)
    {
        // Plays the bar animation and flashes the white sprite up to m_WhiteAlpha, then fades it
        // back once the flash finishes.
        StartCoroutine(Utility.CheckStopAnimationEnumerator(m_BarAnimator,
                ani_name, _action));

        StartCoroutine(Utility.FlashSprite(m_WhiteSprite, 1f / StaticData.HpWhiteOnTime,
            new Action(() =>
            {
                StartCoroutine(Utility.ReverseFlashSprite(m_WhiteSprite, 1f / StaticData.HpWhiteOffTime,
                    max_alpha: m_WhiteAlpha));
            }), m_WhiteAlpha));
    }

    private void RunHpBarAfterAnimation(int event_frame)
    {
        // Computed before the enumerator copies the current value over the shown one.
        var isUP = (m_Stamina > m_NextStamina);

        var bar = m_HpBar;
        Utility.StartCoroutineWithGameManager(BarAnimationEnumerator(bar, "Stamina", isUP, event_frame));
    }

    private void RunPowBarAfterAnimation(int event_frame)
    {
        var isUP = (m_SkillEnergy > m_NextSkillEnergy);

        var bar = m_PowBar;
        Utility.StartCoroutineWithGameManager(BarAnimationEnumerator(bar, "SkillEnergy", isUP, event_frame));
    }

    private System.Collections.IEnumerator BarAnimationEnumerator(tk2dUIProgressBar bar,
        string string_key, bool isUP, int event_frame)
    {
        // Fields are found by name, so the key "Stamina" needs m_Stamina, m_MaxStamina and
        // m_NextStamina; renaming any of them breaks this lookup.
        var cur_field = (GetType().GetField(string.Format("m_{0}", string_key),
            CustomBindingFlags.private_instance));
        var max_field = (GetType().GetField(string.Format("m_Max{0}", string_key),
            CustomBindingFlags.private_instance));
        var next_field = (GetType().GetField(string.Format("m_Next{0}", string_key),
            CustomBindingFlags.private_instance));

        // Copies the real value into the shown one and sets the bar to the ratio, then ends on its
        // first step.
        next_field.SetValue(this, cur_field.GetintValue(this));
        bar.Value = Utility.IntToFloatDivision(next_field.GetintValue(this), max_field.GetintValue(this));

        yield break;
    }

    public void ShowStaminaFx(int value, bool isUp, float font_size = 1.0f)
    {
        var _f = isUp ? "fx_hp_up_text" : "fx_hp_down_text";
        SingletonObject<EffectManager>.Instance.ShowEffect(_f, Position, transform, value, font_size);
    }

    public void ShowEnergyFx(int value, float font_size = 1.0f)
    {
        SingletonObject<EffectManager>.Instance.ShowEffect("fx_sp_up_text", Position, transform, value, font_size);
    }

    #endregion

    /// <summary>
    /// Values are the outer keys of m_DefenceDic.
    /// </summary>
    private enum DefenceType
    {
        cookie,
        ball,
        wall
    }

    public enum State : byte
    {
        LIVE,
        DEAD
    }

    /// <summary>
    /// Keys of the inner defence maps and also the start indexes into the decoded comma string.
    /// </summary>
    private enum enumParameter
    {
        Base,
        Add
    }
}
