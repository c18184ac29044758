/*
 * Holds one wall's stats read from a SimpleJSON node: id, name, bounciness, attack and energy
 * gain. A null node leaves every property at its default.
 */
using SimpleJSON;

public class wallinfo {
	public wallinfo( JSONNode node ) {
		if( node == null ) {
			return;
		}

		id				 = node["w_id"].AsInt;
		name			 = node["w_name"].Value;
		bounciness		 = node["w_bounciness"].AsFloat;
		attack			 = node["w_attack"].AsInt;
		energy_up		 = node["w_energy_up"].AsInt;
	}

	public int id {
		get;
		protected set;
	}

	public string name{
		get;
		protected set;
	}
	
	public float bounciness {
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
}
