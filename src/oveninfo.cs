/*
 * Reads one oven's settings from a SimpleJSON node: its identity, open grade, a gold range, how
 * many cookies it gives and how many of those are fixed per grade. The per-grade counts live in
 * decide_cookie_count, with one key per Grade value from 1 up to but not including NONE, and
 * sum_min_count adds them up.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SimpleJSON;

public class oveninfo {


	public oveninfo( JSONNode node ) {
		if( node == null ) {
			return;
		}

		id				= node["oven_id"].AsInt;
		name			= node["oven_name"].Value;
		type			= (OvenType)( node["oven_type"].AsInt );
		league_grade	= node["open_grade"].AsInt;
		provide_cookie_count	= node["oven_goods_count"].AsInt;

		//gold
		var gold_node	= Utility.GetSplit<int>( node["provide_gold"].Value , '~' );
		// The first two values split from provide_gold on '~' become the bounds; either bound is 0
		// when the split yields too few values.
		gold_min		= ( 0 < gold_node.Count ) ? gold_node[0] : 0;
		gold_max		= ( 1 < gold_node.Count ) ? gold_node[1] : 0;


		//cookie
		provide_cookie_count	= node["provide_cookie_count"].AsInt;

		decide_cookie_count	= new Dictionary<int, int>();
		// Every grade key starts at 0 so the += lines below always find their entry.
		for(int i = 1 ; i < (int)Grade.NONE ; ++i ) {
			decide_cookie_count.Add( i , 0 );
		}

		int legend = node["legend_decide"].AsInt;
		decide_cookie_count[(int)Grade.LEGEND] += legend;
		int hero = node["hero_decide"].AsInt;
		decide_cookie_count[(int)Grade.HERO] += hero;
		int rare = node["rare_decide"].AsInt;
		decide_cookie_count[(int)Grade.RARE] += rare;
		// NORMAL takes the remainder. With 10 cookies and 1 legend, 2 hero and 3 rare fixed,
		// NORMAL gets 4, so sum_min_count equals provide_cookie_count.
		int normal = provide_cookie_count - legend - hero - rare;
		decide_cookie_count[(int)Grade.NORMAL] += normal;

		//player
		goal_count			= node["oven_goal_count"].AsInt;

		open_limit_time		= node["oven_open_limit_time"].AsInt;
	}

	public int id {// 오븐ID
		get;
		protected set;
	}

	public string name {// 이름
		get;
		protected set;
	}

	public OvenType type {// 오븐타입 {초단급, 아기곰, 올스타, 홈런왕, 우정}
		get;
		set;
	}

	public int league_grade {// 개방단계 (리그 단계 광부터 오픈)
		get;
		protected set;
	}

	public int provide_cookie_count { // 오븐 쿠키 제공 수
		get;
		protected set;
	}

	public int gold_min { // 골드 최소 제공량
		get;
		protected set;
	}

	public int gold_max { // 골드 최대 제공량
		get;
		protected set;
	}

	public int goal_count {// 골(획득) 카운트
		get;
		protected set;
	}

	public Dictionary<int , int> decide_cookie_count {// 등급 확정
		get;
		protected set;
	}

	public int sum_min_count {
		get {
			return decide_cookie_count.Values.Sum();
		}
	}

	public int open_limit_time {
		get;
		protected set;
	}
}
