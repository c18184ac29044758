/*
 * Collects the end-of-shot state for a replay. ReplayEndInfo keeps a fixed pool of eight
 * ShootEndCookieInfo slots, and SendData fills them from the ball position and from every player
 * in a user-to-player dictionary. It then hands itself to ClientMGR.ReplayEnd and resets all
 * fields, so the same instance is reused for the next shot. SendData does not set is_goal or
 * goal_user_idx, so they must be assigned before it is called.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 리플레이용, 슛팅 보낼때 정보
/// </summary>
public class ShootEndCookieInfo
{
    public ShootEndCookieInfo()
    {
        user_idx = 0;
        c_id = 0;
        c_stamina = 0;
        c_skill_guage = 0;
        c_x = 0f;
        c_y = 0f;
    }

    /// <summary>
    /// Clears every field back to zero so that a pooled slot SendData leaves unfilled carries no
    /// data from an earlier shot.
    /// </summary>
    public void Reset()
    {
        user_idx = 0;
        c_id = 0;
        c_level = 0;
        c_stamina = 0;
        c_skill_guage = 0;
        c_x = 0f;
        c_y = 0f;
    }

    /// <summary>
    /// 사용자
    /// </summary>
    public ulong user_idx
    {
        get;
        set;
    }
    /// <summary>
    /// 쿠키 셋팅 아이디
    /// </summary>
    public ushort c_id
    {
        get;
        set;
    }
    /// <summary>
    /// 쿠키 레벨
    /// </summary>
    public int c_level
    {
        get;
        set;
    }
    /// <summary>
    /// 스테미나
    /// </summary>
    public ushort c_stamina
    {
        get;
        set;
    }
    /// <summary>
    /// 스킬 에너지
    /// </summary>
    public ushort c_skill_guage
    {
        get;
        set;
    }
    /// <summary>
    /// x 위치
    /// </summary>
    public float c_x
    {
        get;
        set;
    }
    /// <summary>
    /// y 위치
    /// </summary>
    public float c_y
    {
        get;
        set;
    }
}

/// <summary>
/// 리플레이용, 슛팅이 끝날때 정보들
/// </summary>
public class ReplayEndInfo
{
	private byte m_is_goal;
	public ReplayEndInfo()
    {
        cookie_info = new List<ShootEndCookieInfo>();
        // Preallocates eight slots. SendData writes into them by position and never adds any, so
        // this count caps how many players one shot can report.
        for(int i=0; i<8; ++i)
        {
            cookie_info.Add(new ShootEndCookieInfo());
        }

        Reset();
    }

    public void Reset()
    {
        is_goal = 0;
        goal_user_idx = 0;
        ball_x = ball_y = 0;

        for(int i=0; i<cookie_info.Count; i++)
        {
            cookie_info[i].Reset();
        }
    }

    /// <summary>
    /// Walks the users and then each user's players in dictionary enumeration order, giving each
    /// player the next slot. With more than eight players in total the list indexer throws
    /// ArgumentOutOfRangeException, and with fewer the remaining slots keep their reset values.
    /// </summary>
    public void SendData(Ball ball, Dictionary<ulong, Dictionary<ushort, Player>> dic)
    { 
        ball_x = ball.localPositionX;
        ball_y = ball.localPositionY;

        var dicEnumerator = dic.GetEnumerator();
        int i=0;
        while(dicEnumerator.MoveNext())
        {
            var item = dicEnumerator.Current;
            var user_idx = item.Key;
            var childDicEnumerator = item.Value.GetEnumerator();
            while(childDicEnumerator.MoveNext())
            {
                var item2 = childDicEnumerator.Current;
                var cookie = item2.Value;

                var info = cookie_info[i++];
                info.user_idx = user_idx;
                info.c_id = cookie.ObjectID;
                info.c_level = cookie.m_CookieInfo.level;
                info.c_x = cookie.localPositionX;
                info.c_y = cookie.localPositionY;
                // Stamina and SkillEnergy are narrowed to ushort by an explicit cast.
                info.c_stamina = (ushort)cookie.Stamina;
                info.c_skill_guage = (ushort)cookie.SkillEnergy;
            }
        }

        Singleton<ClientMGR>.Instance.ReplayEnd(this);

        // Runs after ReplayEnd returns, so any code still holding this object afterwards sees
        // zeros, including is_goal and goal_user_idx.
        Reset();
    }

    /// <summary>
    /// 골 인가
    /// </summary>
    public byte is_goal
    {
        get
        {
            return m_is_goal;
        }
        set
        {
            m_is_goal = value;
        }
    }
    /// <summary>
    /// 골 넣은 사용자
    /// </summary>
    public ulong goal_user_idx
    {
        get;
        set;
    }
    /// <summary>
    /// 공 x 위치
    /// </summary>
    public float ball_x
    {
        get;
        set;
    }
    /// <summary>
    /// 공 y 위치
    /// </summary>
    public float ball_y
    {
        get;
        set;
    }
    /// <summary>
    /// 플레이어에 대한 정보
    /// </summary>
    public List<ShootEndCookieInfo> cookie_info
    {
        get;
        set;
    }
}
