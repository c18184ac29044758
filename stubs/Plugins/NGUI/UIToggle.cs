// Stand-in for NGUI's UIToggle: an on/off value; toggles sharing a group number (not 0) are exclusive.
using System.Collections.Generic;
using UnityEngine;

public class UIToggle : BaseMonoBehaviour
{
    static readonly List<UIToggle> list = new List<UIToggle>();

    /// <summary>The toggle whose value changed last.</summary>
    public static UIToggle current;

    public int group = 0;

    [SerializeField] bool mIsActive;

    /// <summary>Called when the value changes (UIToggle.current is the toggle).</summary>
    public List<EventDelegate> onChange = new List<EventDelegate>();

    public bool value
    {
        get { return mIsActive; }
        set { Set(value); }
    }

    void OnEnable()
    {
        if (!list.Contains(this))
        {
            list.Add(this);
        }
    }

    void OnDisable()
    {
        list.Remove(this);
    }

    void Set(bool state)
    {
        if (mIsActive == state)
        {
            return;
        }
        mIsActive = state;
        if (state && group != 0)
        {
            for (int i = 0; i < list.Count; ++i)
            {
                UIToggle other = list[i];
                if (other != this && other != null && other.group == group && other.mIsActive)
                {
                    other.Set(false);
                }
            }
        }
        current = this;
        EventDelegate.Execute(onChange);
    }

    /// <summary>A click flips the value; a toggle in a group that is already on stays on.</summary>
    internal void OnClick()
    {
        if (!enabled)
        {
            return;
        }
        if (group != 0 && mIsActive)
        {
            return;
        }
        value = !mIsActive;
    }
}
