/*
 * Holds a pending club invitation: the club's name, mark, member count and points, plus the
 * inviter's name, authority, profile and medal. A new instance starts with IsActive false. SetInfo
 * sets it to true only when it is given a non-null node, so callers can test IsActive to learn
 * whether an invite was loaded.
 */
using SimpleJSON;


public class InviteClubInfo {

    public InviteClubInfo() {
        this.IsActive = false;
    }

    public void SetInfo( JSONNode node ) {
        // A null node leaves every value, IsActive included, exactly as it was.
        if( node == null ) {
            return;
        }
        this.IsActive = true;
        this.club_idx = node["club_idx"].Asulong;
        this.clubName = node["name"].Value;
        this.clubMark = node["mark"].AsInt;
        this.clubCount = node["count"].AsInt;
        this.clubPoint = node["point"].AsInt;
        this.name = node["inviter_name"].Value;
        this.Authority = node["inviter_authority"].AsInt;
        this.profile = node["inviter_profile_id"].Asushort;
        this.season_medal = node["inviter_medal"].Asuint;
    }
    public bool IsActive {
        get;
        set;
    }
    public string name {
        get;
        set;
    }

    public ushort profile {
        get;
        set;
    }

    public ulong club_idx {
        get;
        set;
    }

    public uint season_medal {
        get;
        set;
    }

    public string clubName {
        get;
        set;
    }

    public int clubMark {
        get;
        set;
    }

    public int clubCount {
        get;
        set;
    }

    public int clubPoint {
        get;
        set;
    }

    public int Authority {
        get;
        set;
    }
}
