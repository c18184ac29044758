using SimpleJSON;

public class cookie_levelupinfo {
	/// <summary>
	/// Cards (count) and price needed to raise a cookie of this rarity from this level.
	/// A null node leaves every field at 0.
	/// </summary>
	public cookie_levelupinfo( JSONNode node ) {
		if( node == null ) {
			return;
		}

		rarity	= node["rarity"].AsInt;
		level	= node["level"].AsInt;
		count	= node["count"].AsInt;
		price	= node["price"].AsInt;
	}

	public int rarity {
		get;
		protected set;
	}

	public int level {
		get;
		protected set;
	}

	public int count {
		get;
		protected set;
	}

	public int price {
		get;
		protected set;
	}
}
