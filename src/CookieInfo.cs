/*
 * Turns one cookie row of JSON into a read-only record. The constructor copies each key straight
 * into the property of the same name, converting numbers to int, float or ushort, the type number
 * to CookieType, and text keys to strings. Nothing is checked or derived, so the values are
 * exactly what the row holds, and the protected setters keep later changes to this class and its
 * subclasses.
 */
using SimpleJSON;

public class CookieInfo {
	/// <summary>
	/// One cookie at one level (cookieinfo rows, keyed by id then level). A null node leaves
	/// every field at its default.
	/// </summary>
	public CookieInfo( JSONNode node ) {
		// Returning here skips every read, so the string properties stay null rather than empty,
		// and the numbers stay 0. Code reading name, description or the sound names must allow for
		// null.
		if( node == null ) {
			return;
		}

		id	= node["id"].Asushort;
		level	= node["level"].AsInt;
		// The cast does not check the number: a type with no matching CookieType member is kept as
		// that raw value instead of raising an error.
		type	= (CookieType)node["type"].AsInt;
		name	= node["name"].Value;
		char_Name	= node["char_Name"].Value;
		description	= node["description"].Value;
		rarity	= node["rarity"].AsInt;
		rarity_Name	= node["rarity_Name"].Value;
		type_Name	= node["type_Name"].Value;
		gender	= node["gender"].Value;
		league_grade	= node["league_grade"].AsInt;
		skill01	= node["skill01"].AsInt;
		attack	= node["attack"].AsInt;
		stamina	= node["stamina"].AsInt;
		add_ball_attack	= node["add_ball_attack"].AsInt;
		cookie_defense	= node["cookie_defense"].AsInt;
		ball_defense	= node["ball_defense"].AsInt;
		wall_defense	= node["wall_defense"].AsInt;
		energy_up_base	= node["energy_up_base"].AsInt;
		energy_up_attacked	= node["energy_up_attacked"].AsInt;
		max_skill_energy	= node["max_skill_energy"].AsInt;
		power	= node["power"].AsFloat;
		power_coe	= node["power_coe"].AsFloat;
		mass	= node["mass"].AsFloat;
		scale	= node["scale"].AsFloat;
		friction	= node["friction"].AsFloat;
		bounciness	= node["bounciness"].AsFloat;
		drag	= node["drag"].AsFloat;
		angular_drag	= node["angular_drag"].AsFloat;
		// The two sound entries are kept as the row's text, and no check is made that such a sound
		// exists.
		ef_sound	= node["ef_sound"].Value;
		ef_shoot_sound	= node["ef_shoot_sound"].Value;
	}

	public ushort id {
		get;
		protected set;
	}

	public int level {
		get;
		protected set;
	}

	public CookieType type {
		get;
		protected set;
	}

	public string name {
		get;
		protected set;
	}

	public string char_Name {
		get;
		protected set;
	}

	public string description {
		get;
		protected set;
	}

	public int rarity {
		get;
		protected set;
	}

	public string rarity_Name {
		get;
		protected set;
	}

	public string type_Name {
		get;
		protected set;
	}

	public string gender {
		get;
		protected set;
	}

	public int league_grade {
		get;
		protected set;
	}

	public int skill01 {
		get;
		protected set;
	}

	public int attack {
		get;
		protected set;
	}

	public int stamina {
		get;
		protected set;
	}

	public int add_ball_attack {
		get;
		protected set;
	}

	public int cookie_defense {
		get;
		protected set;
	}

	public int ball_defense {
		get;
		protected set;
	}

	public int wall_defense {
		get;
		protected set;
	}

	public int energy_up_base {
		get;
		protected set;
	}

	public int energy_up_attacked {
		get;
		protected set;
	}

	public int max_skill_energy {
		get;
		protected set;
	}

	public float power {
		get;
		protected set;
	}

	public float power_coe {
		get;
		protected set;
	}

	public float mass {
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

	public float drag {
		get;
		protected set;
	}

	public float angular_drag {
		get;
		protected set;
	}

	public string ef_sound {
		get;
		protected set;
	}

	public string ef_shoot_sound {
		get;
		protected set;
	}
}
