using SimpleJSON;

/// <summary>
/// Built once per league grade from one table row. Every field is read with SimpleJSON
/// AsInt/AsFloat, so a missing key gives 0 (or false) instead of an error.
/// </summary>
public class league_rule {
	public league_rule( JSONNode node ) {
		//GM Multiplayer - League-Grade
		league_grade = node["gm_multiplayer_league_grade"].AsInt;

		//GM Multiplayer - Game Time
		game_time = node["gm_multiplayer_game_time"].AsInt;

		//GM Multiplayer -Turn Time
		turn_time = node["gm_multiplayer_turn_time"].AsInt;

		//GM Multiplayer - Deck C NUM
		deck_c_num = node["gm_multiplayer_deck_c_num"].AsInt;

		//GM Multiplayer - Ball-ID
		ball_id = node["gm_multiplayer_ball_id"].AsInt;

		//GM Multiplayer - Wall-ID
		wall_id = node["gm_multiplayer_wall_id"].AsInt;

		//GM Multiplayer - Goal Width
		goal_width = node["gm_multiplayer_goal_width"].AsFloat;

		//GM Multiplayer - Goal Stamina
		goal_stamina = node["gm_multiplayer_goal_stamina"].AsInt;


		//GM Multiplayer - Rule Damage
		rule_damage = node["gm_multiplayer_rule_damage"].AsInt == 1;

		//GM Multiplayer - Rule Skill Energy
		rule_skill_energy = node["gm_multiplayer_rule_skill_energy"].AsInt == 1;

		//GM Multiplayer - Rule Match Score
		rule_match_score	= node["gm_mutliplayer_rule_match_score"].AsInt;

		//GM Multiplayer - Rule-Stamina_penalty
		rule_stamina_penalty= node["gm_multiplayer_rule_stamina_penalty"].AsInt;

		//GM Multiplayer - Rule Extra Time
		rule_extra_time = node["gm_multiplayer_rule_extra_time"].AsInt;

		//GM Multiplayer - Rule Extra Turn-Time
		rule_extra_turn_time = node["gm_multiplayer_rule_extra_turn_time"].AsInt;

		//GM Multiplayer - Rule Extra Sudden-Death
		rule_extra_sudden_death = node["gm_multiplayer_rule_extra_sudden_death"].AsInt == 1;

		//GM Multiplayer - Rule Extra Skill Energy
		rule_extra_skill_energy = node["gm_multiplayer_rule_extra_skill_energy"].AsInt;

		//GM Multiplayer - Rule extra Stamina-Panalty
		rule_extra_stamina_penalty = node["gm_multiplayer_rule_extra_stamina_penalty"].AsInt;
	}

	public int league_grade  { // 리그 단계
		get;
		protected set;
	}

	public int game_time { // 전체게임시간
		get;
		protected set;
	}

	public int turn_time { // 턴 시간
		get;
		protected set;
	}

	public int deck_c_num { // 덱 C 장수
		get;
		protected set;
	}

	public int ball_id { // 반사체
		get;
		protected set;
	}

	public int wall_id { // 벽	
		get;
		protected set;
	}

	public float goal_width { // 골대 가로 크기
		get;
		protected set;
	}

	public int goal_stamina { // 골 쿠키 스테미나
		get;
		protected set;
	}

	public bool rule_damage { // 데미지 시스템
		get;
		protected set;
	}

	public bool rule_skill_energy { // 기력 시스템
		get;
		protected set;
	}

	public int rule_match_score { // 목표 득점
		get;
		protected set;
	}

	public int rule_stamina_penalty { // 페널티 데미지
		get;
		protected set;
	}

	public int rule_extra_time { // 추가 시간
		get;
		protected set;
	}

	public int rule_extra_turn_time { // 추가 턴 시간
		get;
		protected set;
	}

	public bool rule_extra_sudden_death { // 서든 데스 ( 테스트 )
		get;
		protected set;
	}

	public int rule_extra_skill_energy { // 기력 회복 ( 연장 )
		get;
		protected set;
	}

	public int rule_extra_stamina_penalty { // 스테미나 페널티 ( 연장 )
		get;
		protected set;
	}
}
