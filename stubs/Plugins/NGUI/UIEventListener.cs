// Stand-in for NGUI's UIEventListener (with this project's OnClickEvent/OnPressEvent helpers): click and press handlers of an object.
using UnityEngine;

public class UIEventListener : BaseMonoBehaviour
{
    public delegate void VoidDelegate(GameObject go);
    public delegate void BoolDelegate(GameObject go, bool state);

    public VoidDelegate onClick;
    public BoolDelegate onPress;

    /// <summary>Name of the sound effect of a click on this object (empty: none); the name is kept, no sound plays here.</summary>
    public string ClickSoundName = "fx_lobby_button";

    public static UIEventListener Get(GameObject go)
    {
        UIEventListener listener = go.GetComponent<UIEventListener>();
        if (listener == null)
        {
            listener = go.AddComponent<UIEventListener>();
        }
        return listener;
    }

    /// <summary>Sets the click handler of go (replacing the one before) and returns its listener.</summary>
    public static UIEventListener OnClickEvent(GameObject go, VoidDelegate handler)
    {
        if (go == null)
        {
            return null;
        }
        UIEventListener listener = Get(go);
        listener.onClick = handler;
        return listener;
    }

    /// <summary>Sets the press handler of go (replacing the one before) and returns its listener.</summary>
    public static UIEventListener OnPressEvent(GameObject go, BoolDelegate handler)
    {
        if (go == null)
        {
            return null;
        }
        UIEventListener listener = Get(go);
        listener.onPress = handler;
        return listener;
    }

    /// <summary>Sets the same click handler on the object of every element.</summary>
    public static void OnClickEventArray(Component[] array, VoidDelegate handler)
    {
        if (array == null)
        {
            return;
        }
        for (int i = 0; i < array.Length; ++i)
        {
            if (array[i] != null)
            {
                OnClickEvent(array[i].gameObject, handler);
            }
        }
    }

    /// <summary>
    /// Stand-in only (the host and the tests call it): delivers a click to go as the touch screen
    /// would: the tap's press and release (Press), then a UIToggle flips, a slider (a switch here)
    /// moves to its other end, a UIButton runs its onClick list, then the listener's onClick runs.
    /// Returns false when go is missing or inactive (nothing is delivered).
    /// </summary>
    public static bool Click(GameObject go)
    {
        if (go == null || !go.activeInHierarchy)
        {
            return false;
        }
        Press(go, true);
        Press(go, false);
        if (!go.activeInHierarchy)
        {
            return true;
        }
        UIToggle toggle = go.GetComponent<UIToggle>();
        if (toggle != null)
        {
            toggle.OnClick();
        }
        UIProgressBar slider = go.GetComponent<UIProgressBar>();
        if (slider != null && slider.enabled)
        {
            slider.value = slider.value < 0.5f ? 1f : 0f;
        }
        UIButton button = go.GetComponent<UIButton>();
        if (button != null)
        {
            button.OnClick();
        }
        UIEventListener listener = go.GetComponent<UIEventListener>();
        if (listener != null && listener.onClick != null)
        {
            listener.onClick(go);
        }
        return true;
    }

    /// <summary>
    /// Stand-in only (the host and the tests call it): delivers a press (true) or release (false)
    /// to go: the listener's onPress, then the OnPress(bool) message of the object's other scripts.
    /// Returns false when go is missing or inactive (nothing is delivered).
    /// </summary>
    public static bool Press(GameObject go, bool pressed)
    {
        if (go == null || !go.activeInHierarchy)
        {
            return false;
        }
        UIEventListener listener = go.GetComponent<UIEventListener>();
        if (listener != null && listener.onPress != null)
        {
            listener.onPress(go, pressed);
        }
        go.SendMessage("OnPress", pressed, SendMessageOptions.DontRequireReceiver);
        return true;
    }
}
