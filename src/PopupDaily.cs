/*
 * Attendance popup. When shown, it prints the data manager's attendance date range and fills its
 * item slots from the attendance dictionary, hiding the slots left over. Closing it requests the
 * attendance reward over the network only on the first close since startup, and only while the
 * data manager's pending flag is set.
 */
using System.Collections.Generic;
using UnityEngine;

public class PopupDaily : PopupBase
{
    /// <summary>
    /// Static, so once the first close has set it to false, every later instance sees false; it is
    /// also passed to each item's Init.
    /// </summary>
    public static bool m_isFirst = true;

    [SerializeField]
    private DailyItem[] m_items;

    [SerializeField]
    private UILabel m_Term;

    private void Start()
    {
        UIEventListener.OnClickEvent(m_CloseBtn, PressCloseBtn);
    }

    public override void ShowPanel(System.Action action)
    {
        base.ShowPanel(action);
        DataManager instance = Singleton<DataManager>.Instance;
        m_Term.text = string.Format("{0} ~ {1}", instance.m_AttendStartDate, instance.m_AttendEndDate);
        int num = 0;
        using (Dictionary<int, AttendEvent>.Enumerator enumerator = instance.m_DicAttendEvent.GetEnumerator())
        {
            // Slots fill in enumeration order, and an entry whose Init returns false takes no
            // slot: for example, five entries with one rejected fill slots 0 to 3. The loop also
            // stops when the slots run out.
            while (enumerator.MoveNext() && num < m_items.Length)
            {
                if (m_items[num].Init(enumerator.Current.Value, m_isFirst))
                {
                    m_items[num].gameObject.SetActive(true);
                    num++;
                }
            }
        }

        // Slots past the last accepted entry are hidden, since an earlier show may have activated
        // them.
        for (int i = num; i < m_items.Length; i++)
        {
            m_items[i].gameObject.SetActive(false);
        }
    }

    protected override void PressCloseBtn(GameObject go)
    {
        if (m_isFirst && Singleton<DataManager>.Instance.m_IsGetAttendEvent)
        {
            Singleton<NetworkManager>.Instance.GetAttendReward();
        }

        if (m_isFirst)
        {
            m_isFirst = false;
        }

        // The pending flag is cleared on every close, even when no reward was requested.
        Singleton<DataManager>.Instance.m_IsGetAttendEvent = false;
        EndPanel();
    }
}
