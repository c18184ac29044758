using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// 스킬 노드 , 실제 생성되는 '몬스터 오브젝트'가 참조할 데이터.
/// </summary>
public class skillinfo {
	/// <summary>
	/// A null node leaves every list null, so callers need to check before indexing.
	/// </summary>
	public skillinfo( JSONNode node ) {
		if( node == null ) {
			return;
		}
		id				= node["s_id"].AsInt;
		name			= node["s_name"].Value;
		description		= node["s_description"].Value;
		use_type		= node["s_use_type"].AsInt;
		duration		= node["s_duration"].AsInt;
		efficacy_main	= Utility.GetSplit<int>( node["s_efficacy_main"].Value , ',' );
		efficacy_sub	= Utility.GetSplit<int>( node["s_efficacy_sub"].Value , ',' );
		sprite_name		= node["s_sprite_name"].Value;
		// The effect_* lists are separate comma lists, matched by position. They need equal
		// lengths for an index to hold one whole effect.
		effect_skill_id = Utility.GetSplit<int>( node["s_effect_skill_id"].Value , ',' );
		effect_skill_type = Utility.GetSplit<int>( node["s_effect_skill_type"].Value , ',' );
		effect_point = Utility.GetSplit<SkillEffectPoint>(node["s_effect_point"].Value , ',' );
		effect_name = Utility.GetSplit<string>( node["s_effect_name"].Value , ',' );
	}
	/// <summary>
	/// skill Group ID 
	/// </summary>

	public int id {
		get;
		protected set;
	}

	public string name {
		get;
		protected set;
	}

	public string description {
		get;
		protected set;
	}

	public int use_type { // default or passive or active
		get;
		protected set;
	}

	public int duration {
		get;
		protected set;
	}

	public List<int> efficacy_main {
		get;
		protected set;
	}

	public List<int> efficacy_sub {
		get;
		protected set;
	}

	public string sprite_name {
		get;
		protected set;
	}


	// 아래는 스킬효과( skillefficacyFuncinfo )에 쓰인다.
	public List<int> effect_skill_id {
		get;
		protected set;
	}

	public List<int> effect_skill_type {
		get;
		protected set;
	}

	public List<SkillEffectPoint> effect_point {
		get;
		protected set;
	}

	public List<string> effect_name {
		get;
		protected set;
	}
}

/// <summary>
/// 스킬 개시 데이터 테이블
/// 시전자 <-> 시전 스킬 <-> ( 효과 : SkillEfficacy ) <-> 대상
/// 시전자와 대상은 선별조건과 선별을 통해 관리한다.
/// </summary>
// 그냥 시작한다. 'skillstartinfo' or 특정값에 반응 'skilltargetinfo'
public class skillstartinfo {


	/// <summary>
	/// A null node leaves the id at 0. Start ids begin at 1, so 0 means none.
	/// </summary>
	public skillstartinfo( JSONNode node ) {
		if( node == null ) {
			return;
		}
		id = node["s_start_id"].AsInt;
		turn = (SkillStartTurn)(node["s_start_turn"].AsInt);
		start_target = (SkillTarget)( node["s_start_target"].AsInt );
		start_condition = (SkillStartCondition)( node["s_start_condition"].AsInt );
	}
	/// <summary>
	/// skilltable의 존재할 StartID
	/// </summary>
	public int id {
		get;
		protected set;
	}

	/// <summary>
	/// 스킬 적용 / 해제 타이밍 데이터
	/// -1 : 해제 0 : 즉시 1~ : 지속시간
	/// </summary>
	public SkillStartTurn turn {
		get;
		protected set;
	}

	/// <summary>
	/// 스킬에 적용되는 오브젝트 종류를 정의한다.
	/// 0 : 시전자 ~ 4: 상대팀 포지션된 오브젝트
	/// </summary>
	public SkillTarget start_target {
		get;
		protected set;
	}

	/// <summary>
	/// 스킬 발동 조건을 정의한다.
	/// 0 : 즉시 1 : 바운드 시  2 : 골대 충돌 3: 오브젝트 충돌 4:		에너지(특정값 >= {소모량} , {소모량} >= 특정값 ) 5 : 스테미나( 5크기에 따라 ) 6 : 턴종료
	/// 턴시작
	/// </summary>
	public SkillStartCondition start_condition {
		get;
		protected set;
	}
}



/// <summary>
/// 시전 대상을 판별한다.
/// </summary>
public class skilltargetinfo {
	public skilltargetinfo( JSONNode node ) {
		if( node == null ) {
			return;
		}
		id = node["s_target_id"].AsInt;
		target_condition = (SkillTargetCondition)(node["s_target_condition"].AsInt);
		target = (SkillTarget)(node["s_target"].AsInt);
		// Read as a float so thresholds such as distance can be fractional.
		target_value = node["s_target_var"].AsFloat;
	}

	/// <summary>
	/// skilltable의 존재할 TargetID
	/// </summary>
	public int id {
		get;
		protected set;
	}

	/// <summary>
	/// 시전 대상 선별 조건.( 계산이 불가능한 데이터는 예외처리한다. )
	/// 0 : 없음 1 : 거리 2: 에너지 3 : 스테미나
	/// </summary>
	public SkillTargetCondition target_condition  {
		get;
		protected set;
	}

	/// <summary>
	/// 시전 대상 ( start_target과 유사하다 , 차감연산시 음수가 나오는 경우 절대값 처리하고 방향성을 부여한다.적대적과 우호적 )
	/// 0 : 전체  TT_self | TT_in_3 | TT_in_2 | TT_in_1 | TT_out_1 | TT_out_2 | TT_out_3
	/// </summary>
	public SkillTarget target  {
		get;
		protected set;
	}

	/// <summary>
	/// skilltargetcondition에 의해 정밀타겟 설정시 사용됨
	/// </summary>
	public float target_value  {
		get;
		protected set;
	}
}


/// <summary>
/// 스킬 발동시에 호출되는 함수의 인덱스 정보만 가지고 있다.
/// </summary>
public class skillefficacyFuncinfo {
	public skillefficacyFuncinfo( JSONNode node ) {
		if( node == null ) {
			return;
		}
		id = node["s_efficacy_id"].AsInt;
		func_name = node["s_efficacy_func_name"].Value;
	}

	/// <summary>
	/// 하단의 skillefficacyinfo의 효과(efficacy) id와 동일하다.
	/// </summary>
	public int id {
		get;
		protected set;
	}

	/// <summary>
	/// 해당 효과를 구현한 함수 인덱스
	/// </summary>
	public string func_name {
		get;
		protected set;
	}
}

/// <summary>
/// 실질적인 스킬 효과를 알려줄 데이터. skilltable의 효과( effect ) id와 같다.
/// </summary>
public class skillefficacyinfo {
	/// <summary>
	/// Links a start row, a target row and a function row by id. Each id must exist in its own
	/// table.
	/// </summary>
	public skillefficacyinfo( JSONNode node ) {
		if( node == null ) {
			return;
		}
		id						= node["s_efficacy_id"].AsInt;
		start_condition_id		= node["s_start_conditions"].AsInt;
		efficacy_target_id		= node["s_efficacy_targets"].AsInt;
		efficacy_id				= node["s_efficacy_func"].AsInt;
		// Only one float argument is read per efficacy row.
		efficacy_variables		= node["s_efficacy_var"].AsFloat;
	}


	public int id {
		get;
		protected set;
	}

	/// <summary>
	/// 스킬 개시 조건 id( skillstartinfo의 start id와 같다 ) 그래서 start id는 1부터 시작한다. 0은 사용시 업음
	/// </summary>
	public int start_condition_id {
		get;
		protected set;
	}

	/// <summary>
	/// 대상 id( skilltargetinfo의 target id와 같다 )
	/// </summary>
	public int efficacy_target_id {
		get;
		protected set;
	}

	/// <summary>
	/// 스킬 함수 id( skillefficacyinfo에 참조하지 않으므로 별도로 관리 )
	/// </summary>
	public int efficacy_id {
		get;
		protected set;
	}

	/// <summary>
	/// 스킬 효과 함수로 넘길 인자값들
	/// </summary>
	public float efficacy_variables {
		get;
		protected set;
	}
}
