// Stand-in for NGUI's NGUITools: finding the camera that draws a layer, and adding a child object.
using UnityEngine;

public static class NGUITools
{
    /// <summary>The first camera (UI cameras first) whose culling mask includes the layer.</summary>
    public static Camera FindCameraForLayer(int layer)
    {
        int layerMask = 1 << layer;
        UICamera[] uiCameras = Object.FindObjectsOfType<UICamera>();
        for (int i = 0; i < uiCameras.Length; ++i)
        {
            Camera cam = uiCameras[i].cachedCamera;
            if (cam != null && (cam.cullingMask & layerMask) != 0)
            {
                return cam;
            }
        }
        Camera main = Camera.main;
        if (main != null && (main.cullingMask & layerMask) != 0)
        {
            return main;
        }
        Camera[] cameras = Object.FindObjectsOfType<Camera>();
        for (int i = 0; i < cameras.Length; ++i)
        {
            if ((cameras[i].cullingMask & layerMask) != 0)
            {
                return cameras[i];
            }
        }
        return null;
    }

    /// <summary>A new empty object under parent, at its origin, on its layer.</summary>
    public static GameObject AddChild(GameObject parent)
    {
        GameObject go = new GameObject();
        if (parent != null)
        {
            Transform t = go.transform;
            t.parent = parent.transform;
            t.localPosition = Vector3.zero;
            t.localRotation = Quaternion.identity;
            t.localScale = Vector3.one;
            go.layer = parent.layer;
        }
        return go;
    }
}
