// Stand-in for 2D Toolkit's tk2dUIProgressBar: keeps a value from 0 to 1.
using UnityEngine;

public class tk2dUIProgressBar : BaseMonoBehaviour
{
    [SerializeField] float percent = 0f;

    public float Value
    {
        get { return percent; }
        set { percent = Mathf.Clamp01(value); }
    }
}
