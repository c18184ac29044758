using SimpleJSON;

public class matchingInfo {
    /// <summary>
    /// The opponent index comes from the caller, not from the node.
    /// </summary>
    public matchingInfo( JSONNode node , ulong friend_idx ) {
	    if( node == null ) {
		    return;
	    }
        idx         = friend_idx;
        name        = node["nickName"].Value;
        profile     = node["profile"].Value;
        clubName    = node["clubName"].Value; ;
        // An empty club name sets the mark to -1, which is used here to mean no club. 0 can be a
        // real mark.
        if( string.IsNullOrEmpty( clubName ) ) {
            clubMark = -1;
        } else {
            clubMark    = node["mark"].AsInt;
        }
        type        = node["type"].AsInt;
        medal_id    = node["medal_id"].Asuint;
    }
    /// <summary>
    /// Blank constructor for manual filling; every field stays at its default.
    /// </summary>
    public matchingInfo() {

    }
    /// <summary>
    /// 상대방의 유저 INDEX
    /// </summary>
    public ulong idx { get; set; }
    /// <summary>
    /// 상대 닉네임
    /// </summary>
    public string name { get; set; }
    /// <summary>
    /// 쿠키 sprite Name
    /// </summary>
    public string profile { get; set; }
    /// <summary>
    /// 상대 클럽 이름
    /// </summary>
    public string clubName { get; set; }
    /// <summary>
    /// 상대 클럽 마크버젼
    /// </summary>
    public int clubMark { get; set; }
    /// <summary>
    /// 매치 타입 ( matchingResponse에서 NetDefinition.MATCH_TYPE_RANDOMMATCH )
    /// </summary>
    public int type { get; set; }
    /// <summary>
    /// 상대의 시즌 메달
    /// </summary>
    public uint medal_id { get; set; }
}
