// UI, sound and resource enums.

public enum RESOURCETYPE {
	FX,
	PREFAB,
	SOUND_BGM,
	SOUND_EFFECT,
	SPINE,
	TEXTURE,
	FONT,
	ATLAS,
	UI_PANEL,
	UI_ITEM,
	UI_EVENTITEM,
	TEXT,
}

/// <summary>
/// helveticardblk is HelveticaRdBlk; num_gold and num_jewel have no font table entry.
/// </summary>
public enum FontType {
	Normal,
	Global,
	HelveticaRdBlk,
	Gold,
	Jewel,
	Score,
	num_gold,
	num_jewel,
	helveticardblk = HelveticaRdBlk,
}

/// <summary>
/// ToString is the atlas name.
/// </summary>
public enum AtlasType {
	cha_UI,
}

/// <summary>
/// ToString is the clip name.
/// </summary>
public enum BGMType {
	bgm_lobby,
	bgm_oven,
}

/// <summary>
/// Row of DataManager.m_NewCountList: 4 is the social row (2 badges).
/// </summary>
public enum UITYPE {
	SOCIAL = 4,
}

/// <summary>
/// GameManager.ReopenUI option; 3 goes back to the lobby.
/// </summary>
public enum UIType {
	TOUR_MAIN_UI = 3,
}

/// <summary>
/// Event tab types passed to DataManager.GetEventType(int); 2 is the connect event.
/// </summary>
public static class EventID {
	public const int connectEvent = 2;
}

/// <summary>
/// Lobby badge index (new-count row 2): 0 cookie, 1 social (friends, club invites), 2 shop.
/// </summary>
public enum FUNCTION_MARK {
	Club_invite = 1,
}

public enum goodsEventType {
}

/// <summary>
/// Engine layer numbers; 5 is the built-in UI layer.
/// </summary>
public enum Layers {
	UI = 5,
}
