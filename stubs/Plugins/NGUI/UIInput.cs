// Stand-in for NGUI's UIInput: a text field that keeps its value and its placeholder text.
using UnityEngine;

public class UIInput : BaseMonoBehaviour
{
    [SerializeField] string mValue = "";
    [SerializeField] string mDefaultText = "";

    public string value
    {
        get { return mValue; }
        set { mValue = value ?? ""; }
    }

    public string defaultText
    {
        get { return mDefaultText; }
        set { mDefaultText = value ?? ""; }
    }
}
