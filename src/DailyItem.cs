/*
 * Draws one day of an attendance reward list from an AttendEvent. It sets the reward icon and its
 * size, the day number and the amount, and decides whether the day is shown as checked or plays
 * the check animation.
 */
using UnityEngine;

public class DailyItem : MonoBehaviour
{
    [SerializeField]
    private UISprite m_ItemSprite;
    [SerializeField]
    private UILabel m_Order;
    [SerializeField]
    private UILabel m_Value;
    [SerializeField]
    private Animator m_Animation;

    private void Start()
    {
    }

    /// <summary>
    /// Returns false, leaving the labels untouched, when the reward type is not gold, jewel or
    /// oven, because no sprite name is chosen then.
    /// </summary>
    public bool Init(AttendEvent data, bool playAnimation)
    {
        string spriteName = string.Empty;
        switch ((RewardType)data.reward_type)
        {
            case RewardType.GOLD:
                {
                    spriteName = SpriteName.coin;
                    m_ItemSprite.width = m_ItemSprite.height = 64;
                }
                break;
            case RewardType.JEWEL:
                {
                    spriteName = SpriteName.dia;
                    m_ItemSprite.width = m_ItemSprite.height = 64;
                }
                break;
            case RewardType.OVEN:
                {
                    spriteName = SpriteName.Oven((OvenType)(byte)data.oven_id);
                    m_ItemSprite.width = 96;
                    m_ItemSprite.height = 104;
                }
                break;
        }
        if (string.IsNullOrEmpty(spriteName))
            return false;
        m_Order.text = data.order.ToString();
        m_Value.text = string.Format("x{0}", data.value.ToString());
        m_ItemSprite.spriteName = spriteName;
        // Days up to the attend count, plus one when DataManager's m_IsAttendEvent is set, show as
        // checked. Example: a count of 3 with the flag set gives 4, so days 1 to 4 are checked and
        // only day 4 can play the animation below.
        if (data.order <= AccountManager.m_AttendCount +
            (Singleton<DataManager>.Instance.m_IsAttendEvent ? 1 : 0))
        {
            m_Animation.gameObject.SetActive(true);
        }
        if (data.order == AccountManager.m_AttendCount + (Singleton<DataManager>.Instance.m_IsAttendEvent ? 1 : 0) && playAnimation && 
            Singleton<DataManager>.Instance.m_IsGetAttendEvent)
        {
            m_Animation.Play("daily_check");
        }
        return true;
    }

	public void SetCheck(){
	}
}
