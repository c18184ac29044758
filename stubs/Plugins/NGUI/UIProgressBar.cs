// Stand-in for NGUI's UIProgressBar: keeps a value from 0 to 1; its onChange list runs when the value changes (and once at Start).
using System.Collections.Generic;
using UnityEngine;

public class UIProgressBar : BaseMonoBehaviour
{
    [SerializeField] protected float mValue = 1f;

    public List<EventDelegate> onChange = new List<EventDelegate>();

    public float value
    {
        get { return mValue; }
        set
        {
            float v = Mathf.Clamp01(value);
            if (mValue == v)
            {
                return;
            }
            mValue = v;
            if (enabled && gameObject.activeInHierarchy)
            {
                EventDelegate.Execute(onChange);
            }
        }
    }

    void Start()
    {
        EventDelegate.Execute(onChange);
    }
}
