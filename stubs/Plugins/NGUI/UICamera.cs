// Stand-in for NGUI's UICamera: the event camera of the UI.
using UnityEngine;

public class UICamera : BaseMonoBehaviour
{
    public Camera cachedCamera
    {
        get { return GetComponent<Camera>(); }
    }

    /// <summary>Hover highlight comes from a mouse pointer; the phone's touch screen has none.</summary>
    public static bool IsHighlighted(GameObject go)
    {
        return false;
    }
}
