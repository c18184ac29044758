using SimpleJSON;

public class BundleInfo {
	/// <summary>
	/// An asset bundle of getBundleInfo. resource_type and path are filled in later by
	/// ResourceManager from the name's prefix.
	/// </summary>
	public BundleInfo( JSONNode node ) {
		if( node == null ) {
			return;
		}

		id		= node["id"].AsInt;
		name	= node["name"].Value;
		version	= node["version"].AsInt;
	}

	public int id {
		get;
		protected set;
	}

	public string name {
		get;
		protected set;
	}

	public int version {
		get;
		protected set;
	}

	public RESOURCETYPE resource_type {
		get;
		set;
	}

	public string path {
		get;
		set;
	}
}
