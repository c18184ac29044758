/*
 * Holds one ball's numbers, read once from a JSON row: the constructor copies each key into the
 * property of the same name. The protected setters mean only this class or a subclass can change
 * them afterwards.
 */
using SimpleJSON;

public class BallInfo {
	/// <summary>
	/// A ball's physics and hit values (ballinfo rows). A null node leaves every field at 0.
	/// </summary>
	public BallInfo( JSONNode node ) {
		if( node == null ) {
			return;
		}

		id	= node["id"].AsInt;
		attack	= node["attack"].AsInt;
		energy_up	= node["energy_up"].AsInt;
		// From here on the values are read as floats, unlike the int values above.
		mass	= node["mass"].AsFloat;
		drag	= node["drag"].AsFloat;
		angular_drag	= node["angular_drag"].AsFloat;
		scale	= node["scale"].AsFloat;
		friction	= node["friction"].AsFloat;
		bounciness	= node["bounciness"].AsFloat;
	}

	public int id {
		get;
		protected set;
	}

	public int attack {
		get;
		protected set;
	}

	public int energy_up {
		get;
		protected set;
	}

	public float mass {
		get;
		protected set;
	}

	public float drag {
		get;
		protected set;
	}

	public float angular_drag {
		get;
		protected set;
	}

	public float scale {
		get;
		protected set;
	}

	public float friction {
		get;
		protected set;
	}

	public float bounciness {
		get;
		protected set;
	}
}
