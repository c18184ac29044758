using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

public class deck_formationinfo {
	/// <summary>
	/// A deck formation (deck_formationinfo rows): the four cookie positions, the user level
	/// that unlocks it and the shop row that sells it. A null node leaves setting null.
	/// </summary>
	public deck_formationinfo( JSONNode node ) {
		if( node == null ) {
			return;
		}

		id			= node["id"].AsInt;
		user_level	= node["user_level"].AsInt;
		shop_id		= node["shop_id"].AsInt;

		// Four positions, "x,y|x,y|x,y|x,y" (formation units; 70 is one preview step).
		setting		= new List<Vector2>();
		var points	= Utility.GetSplit<string>( node["setting"].Value , '|' );
		for( int i = 0 ; i < points.Count ; ++i ) {
			var xy = Utility.GetSplit<float>( points[i] , ',' );
			setting.Add( new Vector2( ( 0 < xy.Count ) ? xy[0] : 0f , ( 1 < xy.Count ) ? xy[1] : 0f ) );
		}
	}

	public int id {
		get;
		protected set;
	}

	public int user_level {
		get;
		protected set;
	}

	public int shop_id {
		get;
		protected set;
	}

	public List<Vector2> setting {
		get;
		protected set;
	}
}
