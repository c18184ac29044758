/*
 * Defines the records a replay is built from. A Replay_Info holds a queue of Replay_Object_Info,
 * each of those holds a queue of Replay_Skill_info, and each of those holds Target_info entries.
 * Every record derives from BaseReplay, so records of one type can be chained through m_Prev and
 * m_Next. SetInfo methods append incoming queues rather than replacing them. SendWaitReplay.Clear
 * hands its skill records to ReplayController, and Replay_Object_Info.Decoding applies a stored
 * snapshot to the matching live object.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// m_Cur starts out as the record itself, while m_Prev and m_Next stay null until the record is
/// linked to neighbours of the same type.
/// </summary>
public class BaseReplay<T> : Node<T> {
    public BaseReplay() {
        m_Cur = this;
    }
    public Node<T> m_Prev { get; set; }
    public Node<T> m_Next { get; set; }
    public Node<T> m_Cur { get; set; }
}

/// <summary>
/// 리플레이ㅔ 보낼 턴스킬 정보 저장 해놓음 두건다날려
/// </summary>
public class SendStartTurnSkillInfo : BaseReplay<SendStartTurnSkillInfo> {

    public ulong m_user_idx;
    public ushort m_ObjectID;
    public ushort m_SkillID;

    public SendStartTurnSkillInfo() { }
    public SendStartTurnSkillInfo( ulong user_idx, ushort id, ushort skill ) {
        SetInfo( user_idx, id, skill );
    }

    public void SetInfo( ulong user_idx, ushort id, ushort skill ) {
        m_user_idx = user_idx;
        m_ObjectID = id;
        m_SkillID = skill;
    }
    /// <summary>
    /// Zeros all three fields so the same instance can be filled again through SetInfo.
    /// </summary>
    public void Clear() {
        m_user_idx = 0;
        m_ObjectID = 0;
        m_SkillID = 0;
    }
}
/// <summary>
/// 리플레이 보낼 수신시간 정보 저장
/// </summary>
public class SendWaitReplay : BaseReplay<SendWaitReplay> {
    public SendWaitReplay() {
    }
    public SendWaitReplay( byte frame, CollisionObjectType _type, SimpleQue<Replay_Skill_info> queue ) {
        SetInfo( frame, _type, queue );
    }
    /// <summary>
    /// Creates the queue on first use only and then appends the given entries, so a second call
    /// without Clear adds to the entries already held.
    /// </summary>
    public void SetInfo( byte frame, CollisionObjectType _type, SimpleQue<Replay_Skill_info> queue ) {
        if( m_queue == null ) {
            m_queue = new SimpleQue<Replay_Skill_info>();
        }
        m_queue.AddRange( queue );
        coll_type = _type;
        send_frame = frame;
    }
    /// <summary>
    /// Pops entries one by one and passes each to ReplayController.DELETE_ReplaySkillInfo until the
    /// queue is empty. It needs m_queue to exist, and only SetInfo creates it.
    /// </summary>
    public void Clear() {
        send_frame = 0;
        coll_type = CollisionObjectType.None;
        while( m_queue.Count > 0 ) {
            Singleton<ReplayController>.Instance.DELETE_ReplaySkillInfo( m_queue.Pop() );
        }
    }
    /// <summary>
    /// The private setters mean only SetInfo and Clear change these values.
    /// </summary>
    public byte send_frame {
        get;
        private set;
    }
    public CollisionObjectType coll_type {
        get;
        private set;
    }
    public SimpleQue<Replay_Skill_info> m_queue {
        get;
        private set;
    }
}

/// <summary>
/// 스킬 대상 정보 ( 캡슐 노드구조 )
/// </summary>
public class Target_info : BaseReplay<Target_info> {
    public ulong user_idx;
    public ushort ID;

    public Target_info() {
    }
    public Target_info( ulong _user_idx, ushort _id ) {
        SetInfo( _user_idx, _id );
    }
    public void SetInfo( ulong _user_idx, ushort _id ) {
        user_idx = _user_idx;
        ID = _id;
    }
}


/// <summary>
/// 한 프레임의 스킬 정보를 담아놓은 캡슐 ( 캡슐 노드구조 )
/// </summary>
public class Replay_Skill_info : BaseReplay<Replay_Skill_info> {
    public ushort active_skill_id;

    public SimpleQue<Target_info> m_TargetQue;

    public Replay_Skill_info() {
    }
    /// <summary>
    /// Only this constructor creates m_TargetQue, and SetInfo needs it in place because it appends
    /// to it.
    /// </summary>
    public Replay_Skill_info( ushort _id, SimpleQue<Target_info> queue ) {
        if( m_TargetQue == null ) {
            m_TargetQue = new SimpleQue<Target_info>();
        }
        SetInfo( _id, queue );
    }
    public void SetInfo( ushort _id, SimpleQue<Target_info> queue ) {
        active_skill_id = _id;
        m_TargetQue.AddRange( queue );
    }
}

/// <summary>
/// engine모드에서 보낸 신호 데이터
/// </summary>
public class Replay_Object_Info : BaseReplay<Replay_Object_Info> {
    public ulong user_idx;
    public ushort ID;

    public Vector3 Position;
    public Vector2 velocity;
    public int Stamina;
    public int SkilEnergy;

    public SimpleQue<Replay_Skill_info> active_skill;

    public CollisionObjectType coll_type;
    public eSkillHit effect_type;
    public Replay_Object_Info() {

    }

    /// <summary>
    /// Both full constructors create active_skill before calling SetInfo, which appends to it; the
    /// parameterless constructor leaves it null.
    /// </summary>
    public Replay_Object_Info( ulong _user_idx, ushort _id, float pos_x, float pos_y, float vel_x, float vel_y, int _stamina, int _skill_energe, SimpleQue<Replay_Skill_info> skill, CollisionObjectType obj_type, eSkillHit _type ) {
        active_skill = new SimpleQue<Replay_Skill_info>();
        SetInfo( _user_idx, _id, pos_x, pos_y, vel_x, vel_y, _stamina, _skill_energe, skill, obj_type, _type );
    }

    public Replay_Object_Info( ulong _user_idx, ushort _id, Vector3 pos, Vector2 vel, int _stamina, int _skill_energe, SimpleQue<Replay_Skill_info> skill, CollisionObjectType obj_type, eSkillHit _type ) {
        active_skill = new SimpleQue<Replay_Skill_info>();
        SetInfo( _user_idx, _id, pos, vel, _stamina, _skill_energe, skill, obj_type, _type );
    }

    /// <summary>
    /// Packs the floats into vectors and delegates. For example, pos_x 2 and pos_y 3 become
    /// Position (2, 3, 0), and vel_x 1 and vel_y -4 become velocity (1, -4).
    /// </summary>
    public void SetInfo( ulong _user_idx, ushort _id, float pos_x, float pos_y, float vel_x, float vel_y, int _stamina, int _skill_energe, SimpleQue<Replay_Skill_info> skill, CollisionObjectType obj_type, eSkillHit _type ) {
        SetInfo( _user_idx, _id, Vector3.right * pos_x + Vector3.up * pos_y, (Vector2)( Vector3.right * vel_x + Vector3.up * vel_y ), _stamina, _skill_energe, skill, obj_type, _type );
    }

    public void SetInfo( ulong _user_idx, ushort _id, Vector3 pos, Vector2 vel, int _stamina, int _skill_energe, SimpleQue<Replay_Skill_info> skill, CollisionObjectType obj_type, eSkillHit _type ) {
        user_idx = _user_idx;
        ID = _id;
        Position = pos;
        velocity = vel;
        Stamina = _stamina;
        SkilEnergy = _skill_energe;
        active_skill.AddRange( skill );
        coll_type = obj_type;
        effect_type = _type;
    }


    /// <summary>
    /// 캡슐 정보로 실제 화면에 그리기 위한 동작
    /// </summary>
    public void Decoding() {
        // Looks up the live object by ID and owner; when nothing matches, no part of the snapshot
        // is applied.
        CookieBallBase me = BaseMode.FindObject( ID, user_idx );

        if( me == null ) {
            return;
        }

        // Stamina and skill energy are restored only on Player objects. The remaining steps apply
        // to any object: start the stored skills, overwrite position and velocity, then replay the
        // recorded collision type and hit effect.
        if( me is Player ) {
            Player player = me as Player;
            player.SetStamina( Stamina, eSkillHit.none );
            player.SetSkillEnergy( SkilEnergy , false);
        }

        me.DecodingStartSkill( active_skill );

        me.localPosition = Position;
        me.rigidbody2D.velocity = velocity;
        me.CollisonEvent( coll_type );
        me.CollisonSkillHit( null, effect_type , true );
    }
}

/// <summary>
/// 리플레이 스택 데이터, 
/// </summary>
public class Replay_Info : BaseReplay<Replay_Info> {
    public float game_time;     //비교하는 이유는 실제 한 턴의 간격은 다르다. 또한 보상받는 스킬때문에 스택수 = 턴수가 보장되지 않는다.
    /// <summary>
    /// 스크린 애니메이션 타입
    /// </summary>
    public ScreenAni ani_type;
    public SimpleQue<Replay_Object_Info> object_list;

    public Replay_Info() { }
    /// <summary>
    /// Only this constructor creates object_list. SetInfo changes just the time and the screen
    /// animation and leaves the list alone.
    /// </summary>
    public Replay_Info( float _game_time, ScreenAni ani = ScreenAni.none ) {
        object_list = new SimpleQue<Replay_Object_Info>();
        SetInfo( _game_time, ani );
    }

    public void SetInfo( float _game_time, ScreenAni ani ) {
        game_time = _game_time;
        ani_type = ani;
    }
}
