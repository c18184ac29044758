using System;

/// <summary>
/// Rank entry filled from either the full or the friend ranking data.
/// </summary>
public class RankInfo{
    public int level;                   // 레벨

    public int l_point;                 // 현시즌 포인트
    public int profileId;               // 대표 캐릭터
    public uint season_medal;    
    public int prev_l_point;            // 이전 시즌 포인트
    public int prevRank;                // 이전 순위
    public int winCount;                // 승수
    public int loseCount;               // 패수
    public int gameCount;               // 게임 수

    public int FriendPrev_l_point;      // 친구 업데이트시 비교하기 위한 저장값
    public int Updown;

    public ulong idx;
    public string nickName;             // 닉네임
    public string identify_Code;   

    public void SetRankInfo(int rank, SimpleJSON.JSONNode node)
    {// 서버 메세지로 받은 데이터를 세팅

        idx = ulong.MaxValue;

        nickName =      node["nick_name"].Value.Replace("\"", string.Empty);
        level =         node["level"].AsInt;
        l_point =       node["l_point"].AsInt;
        identify_Code = node["identify_code"].Value;

        // 친구 랭킹 쪽 밸류
        idx =           node["user_idx"].Asulong;
        // profileId is an int, but it is read as an unsigned 16-bit value.
        profileId =     node["cookie_id"].Asushort;
        season_medal =  node["medal_id"].Asuint;
        Updown =        node["updown"].AsInt;

        // A nonzero rank means the full ranking and is stored as prevRank. Zero means a friend
        // entry, whose previous rank and stats come from the node.
        if (rank != 0)
        {//전체 랭킹
            prevRank = rank;
        }
        else
        {// 친구 랭킹
            prevRank =              node["pre_rank"].AsInt;
            winCount =              node["win_count"].AsInt;
            loseCount =             node["lose_count"].AsInt;
            gameCount =             node["game_count"].AsInt;
            level =                 node["level"].AsInt;
            l_point =               node["l_point"].AsInt;
            FriendPrev_l_point =    node["pre_point"].AsInt;
        }
    }
    
    public void SetPrevRankInfo(int rank, SimpleJSON.JSONNode node)
    {
        nickName =      node["nick_name"].Value.Replace("\"", string.Empty);
        level =         node["level"].AsInt;
        l_point =       node["l_point"].AsInt;
        idx =           node["user_idx"].Asulong;
        profileId =     node["profile_cookie_id"].Asushort;
        season_medal =  node["medal_id"].Asuint;
        prevRank =      node["rank"].AsInt;
        // -1 is stored in Updown, as it is in NotExistPrevRankInfo below.
        Updown =        -1;
    }

    public void NotExistPrevRankInfo()
    {
        nickName =      AccountManager.nick_name;
        level =         1;
        l_point =       0;
        idx =           AccountManager.user_idx;
        profileId =     0;
        season_medal =  0;
        // -1 is the rank used for players who have no previous season entry.
        prevRank =      -1;
        Updown =        -1;
    }

    public bool isChangeRank(int curRank)
    {//이전 랭킹과 비교해 보고 같은지 확인
        return curRank == prevRank ? false : true;
    }

    public bool isChangePoint()
    {//이전 업데이트시 랭크 베이스포인트와 비교해서 랭킹이 바뀌었는지 확인
        return l_point == FriendPrev_l_point ? false : true;
    }

    public void setRank(int rank)
    {
        prevRank = rank;
    }

    public void setUpdown(int updown)
    { // 타이틀 오픈시 릴레이 패킷에서 서버에서 계산한 업다운 수치
        Updown = updown;
    }

    public void ChangePicture(ushort id)
    {
        profileId = id;
    }

    /// <summary>
    /// Computed on the client. A prevRank of 0 gives NONE. A move of 10 or more places gives
    /// HIGH_UP or HIGH_DOWN. Example: prevRank 25 to rank 12 gives -13, which is HIGH_UP.
    /// </summary>
    public void ChangeUpdown(int curRank)
    {// 타이틀 오픈시 복기 형식 (서버가 보내준 데이터 사용 X)
        int updown = (int)RankUID.NONE;
        if (prevRank != 0)
        {
            int resultRank = curRank - prevRank;
            if (resultRank < 0)
            {// 랭크 수치가 낮아짐(등수가 오름)
                if (resultRank <= -10)
                {
                    updown = (int)RankUID.HIGH_UP;
                }
                else
                {
                    updown = (int)RankUID.UP;
                }
            }
            else if (0 < resultRank)
            {// 랭크 수치가 높아짐(등수가 떨어짐)
                if (10 <= resultRank)
                {
                    updown = (int)RankUID.HIGH_DOWN;
                }
                else
                {
                    updown = (int)RankUID.DOWN;
                }
            }
        }
        Updown = updown;
    }
}
