/*
 * Holds a match result byte and a reward oven type with a list of reward entries, each an item
 * type, id and signed quantity; Add appends without checking for duplicates.
 */
using System.Collections.Generic;

public class GameResultInfo
{
    public byte result;
    public byte reward_oven_type;
    public List<RewardInfo> m_RewardList;

    public GameResultInfo(byte _result, byte oven_type)
    {
        result = _result;
        reward_oven_type = oven_type;
        m_RewardList = new List<RewardInfo>();
    }

    public void Add(RewardInfo info)
    {
        m_RewardList.Add(info);
    }
}

public class RewardInfo
{
    public ushort reward_item_type;
    public ushort reward_item_id;
    public short reward_item_num;
}
