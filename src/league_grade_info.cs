using System.Collections.Generic;
using SimpleJSON;

public class league_grade_info {
	/// <summary>
	/// A league (leagueinfo rows): its point range [point_min, point_max) and the cookies
	/// that can be met in it. A null node leaves available_cookie null.
	/// </summary>
	public league_grade_info( JSONNode node ) {
		if( node == null ) {
			return;
		}

		grade				= node["grade"].Asbyte;
		name				= node["name"].Value;
		point_min			= node["point_min"].AsInt;
		point_max			= node["point_max"].AsInt;
		// Comma list of cookie ids, e.g. "1,2,3".
		available_cookie	= Utility.GetSplit<int>( node["available_cookie"].Value , ',' );
	}

	public byte grade {
		get;
		protected set;
	}

	public string name {
		get;
		protected set;
	}

	public int point_min {
		get;
		protected set;
	}

	public int point_max {
		get;
		protected set;
	}

	public List<int> available_cookie {
		get;
		protected set;
	}
}
