/*
 * Collects shared constants as static readonly fields on structs: key strings, UI colors, physics
 * layer indices, mission result codes and mission ids. Colors are given as 0–255 components and
 * scaled to Unity's 0–1 range. Layer indices are resolved by name when the LayerNumber struct is
 * first used.
 */
using UnityEngine;

public struct DataKey
{
    /// <summary>
    /// Several values differ from their field names (ID is "guest_id", LanguageCode is "Language"),
    /// so code must refer to the field and not retype the string.
    /// </summary>
    public static readonly string ID = "guest_id";
    public static readonly string LoginType = "LoginType";
    public static readonly string LanguageCode = "Language";
    public static readonly string CountryCode = "Country";
    public static readonly string BGM = "bgm";
    public static readonly string SFX = "sfx";
    public static readonly string SoftAlert = "Alert";
    public static readonly string PushAlert = "PushAlert";
    public static readonly string Vibration = "vibration";
    public static readonly string LastHistoryDate = "LastHistory";
    public static readonly string Historyclub = "Historyclub";
    public static readonly string Review = "Review";
    public static readonly string ReviewDateTime = "ReviewDateTime";
}

public struct CustomColor
{
    /// <summary>
    /// The parameters are float, so the division is not truncated: ConvertColor(255, 202, 88) gives
    /// about (1, 0.792, 0.345). Alpha stays at 1 through the three-argument Color constructor.
    /// </summary>
    private static Color ConvertColor(float r, float g, float b)
    {
        return new Color(r / 255, g / 255, b / 255);
    }

    public static readonly Color font_goods_color = ConvertColor(20, 30, 90);
    public static readonly Color font_rarity_normal = ConvertColor(17, 176, 255);
    public static readonly Color font_rarity_rare = ConvertColor(255, 202, 88);
    public static readonly Color font_rarity_hero = ConvertColor(233, 39, 39);
    public static readonly Color font_rarity_legend = ConvertColor(183, 17, 255);

    /// <summary>
    /// Static initializers run in textual order, so the four rarity colors above are already set
    /// here. Moving them below this array would store default (transparent black) entries instead.
    /// The order is normal, rare, hero, legend.
    /// </summary>
    public static readonly Color[] cookie_rarity_colors = new Color[]
    {
        font_rarity_normal,
        font_rarity_rare,
        font_rarity_hero,
        font_rarity_legend
    };

    public static readonly Color activeCookieColor = Color.white;
    public static readonly Color deactiveCookieColor = ConvertColor(116, 93, 85);
    public static readonly Color notLvColor = ConvertColor(0, 35, 83);
    public static readonly Color LvColor = ConvertColor(9, 43, 7);

    public static readonly Color ads_name_top = ConvertColor(0, 100, 199);
    public static readonly Color ads_name_bottom = ConvertColor(0, 74, 195);
    public static readonly Color non_name_top = ConvertColor(105, 54, 0);
    public static readonly Color non_name_bottom = ConvertColor(83, 36, 0);

    public static readonly Color non_target_goal = ConvertColor(0, 82, 0);
    public static readonly Color ex_target_goal = ConvertColor(82, 0, 0);

    public static readonly Color non_goal = ConvertColor(18, 54, 17);
    public static readonly Color ex_goal = ConvertColor(255, 248, 0);

    public static readonly Color non_game_timer = ConvertColor(193, 99, 14);
    public static readonly Color ex_game_timer = ConvertColor(144, 0, 0);
}

//! 별칭을 사용해 코드 가독성을 높이고 오타로 인해 생기는 오류를 사전에 차단 합니다.
public struct LayerNumber
{
    /// <summary>
    /// NameToLayer returns -1 for a name that is not defined in the project's layer settings. Each
    /// value is read once, when the struct's static initializer runs.
    /// </summary>
    public static readonly int BallLayer = LayerMask.NameToLayer("Ball");
    public static readonly int DefaultLayer = LayerMask.NameToLayer("Default");
    public static readonly int WallLayer = LayerMask.NameToLayer("Wall");
    public static readonly int PlayerWallLayer = LayerMask.NameToLayer("PlayerWall");
    public static readonly int Player1GoalPostLayer = LayerMask.NameToLayer("Player1GoalPost");
    public static readonly int Player2GoalPostLayer = LayerMask.NameToLayer("Player2GoalPost");
    public static readonly int Player1GoalLayer = LayerMask.NameToLayer("Player1Goal");
    public static readonly int Player2GoalLayer = LayerMask.NameToLayer("Player2Goal");
    public static readonly int Player1Layer = LayerMask.NameToLayer("Player1");
    public static readonly int Player2Layer = LayerMask.NameToLayer("Player2");
    public static readonly int DimensionPlayerLayer = LayerMask.NameToLayer("other_dimension_player");
    public static readonly int DimensionBallLayer = LayerMask.NameToLayer("other_dimension_ball");
    public static readonly int BallPlayer1Layer = LayerMask.NameToLayer("ball_player1");
    public static readonly int BallPlayer2Layer = LayerMask.NameToLayer("ball_player2");
}

//! 미션 달성여부
public struct MissionResult
{
    /// <summary>
    /// Two distinct codes for a mission: 1 once it is achieved, 2 once its reward is done.
    /// </summary>
    public static readonly int MissionComplete = 1;
    public static readonly int RewardComplete = 2;
}

public struct MissionId
{
    /// <summary>
    /// Mission ids are not contiguous: 1, then 28 to 30.
    /// </summary>
    public static readonly int Whistle_blown = 1;   // 레어 이상 쿠키 소환

    public static readonly int Efforts_wont_be_wasted_1 = 28;   // 쿠키 성장
    public static readonly int Efforts_wont_be_wasted_2 = 29;   // 쿠키 성장
    public static readonly int Efforts_wont_be_wasted_3 = 30;   // 쿠키 성장
}
