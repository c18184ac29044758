/*
 * Holds one player level and the experience tied to it, read from a SimpleJSON node; a null node
 * leaves both at 0.
 */
using SimpleJSON;

public class player_levelupinfo {

	public player_levelupinfo( JSONNode node ) {
		if( node == null ) {
			return;
		}

		level = node["p_level"].AsInt;
		exp = node["p_level_exp"].AsInt;
	}
	
	public int level {
		get;
		protected set;
	}

	public int exp {
		get;
		protected set;
	}
}
