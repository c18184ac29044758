using SimpleJSON;

public class CookieDamageInfo {
	/// <summary>
	/// Damage percent range [min, max) kept as it is; outside it return_percent is used
	/// (DataManager.GetDamageInfo). A null node leaves every field at 0.
	/// </summary>
	public CookieDamageInfo( JSONNode node ) {
		if( node == null ) {
			return;
		}

		min	= node["min"].AsFloat;
		max	= node["max"].AsFloat;
		return_percent	= node["return_percent"].AsFloat;
	}

	public float min {
		get;
		protected set;
	}

	public float max {
		get;
		protected set;
	}

	public float return_percent {
		get;
		protected set;
	}
}
