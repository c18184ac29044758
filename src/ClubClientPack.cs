public enum ClubChat
{
    Agreement = 1,  // 가입
    Withdrawal,     // 탈퇴
    Chat = 4,       // 채팅
    request,        // 쿠키요청
    kick = 9,       // 추방
    authority,      // 권한 변경
    breakup,        // 해체

    /// <summary>
    /// Counts the members above it, so new chat types go before Max.
    /// </summary>
    Max,            //크기용
    // Names the code uses for the same types (history items, PushClubMessage); my_* are the
    // sender's own entries, shifted by 10000 (ClubPanel.TransformType). The numbers follow the
    // types ClubJoin reads (1 join, 2 leave, 9 kick) and the 3 ClubHistoryView never lists.
    sign = Agreement,
    Join = Agreement,
    leave = Withdrawal,
    chat = Chat,
    grade = authority,
    destory = breakup,
    my_chat = chat + 10000,
    my_request = request + 10000,
};


/// <summary>
/// Common base so the different club messages can be passed around as one type.
/// </summary>
public class baseClubChat
{
}

public class ClubChatData : baseClubChat
{
    public ClubChat type;
    public string content;
    public ushort cookie_id;
    
    public ClubChatData(ClubChat _type, string _content, ushort _cookie_id)
    {
        type = _type;
        content = _content;
        cookie_id = _cookie_id;
    }
}

public class ClubSupportChat : baseClubChat
{
    public ulong historyIdx;
    public ushort cookie_id;

    public ClubSupportChat(ulong _historyIdx, ushort _cookieid)
    {
        historyIdx = _historyIdx;
        cookie_id = _cookieid;
    }
}

public class ClubMarkChangePacket : baseClubChat
{
    public byte mark;

    public ClubMarkChangePacket(byte _mark)
    {
        mark = _mark;
    }
}

public class ClubUpdatePacket : baseClubChat
{
    public int ClubPoint;
    public int GoalPoint;

    public ClubUpdatePacket(int clubpoint, int goalpoint)
    {
        ClubPoint = clubpoint;
        GoalPoint = goalpoint;
    }
}
