// Stand-in for NGUI's NGUIMath: bounds of the active widgets under a transform (widgets are centred on their position).
using UnityEngine;

public static class NGUIMath
{
    /// <summary>World-space bounds of the active widgets under trans, leaving out widgets named removeWidget.</summary>
    public static Bounds CalculateAbsoluteWidgetBounds(Transform trans, string removeWidget)
    {
        if (trans == null)
        {
            return new Bounds(Vector3.zero, Vector3.zero);
        }
        Bounds bounds;
        if (!Calculate(trans, removeWidget, null, out bounds))
        {
            return new Bounds(trans.position, Vector3.zero);
        }
        return bounds;
    }

    /// <summary>Bounds of the active widgets under trans, in trans's local space.</summary>
    public static Bounds CalculateRelativeWidgetBounds(Transform trans)
    {
        Bounds bounds;
        if (trans == null || !Calculate(trans, null, trans, out bounds))
        {
            return new Bounds(Vector3.zero, Vector3.zero);
        }
        return bounds;
    }

    static bool Calculate(Transform trans, string removeWidget, Transform relativeTo, out Bounds bounds)
    {
        UIWidget[] widgets = trans.GetComponentsInChildren<UIWidget>();
        Vector3 min = Vector3.zero;
        Vector3 max = Vector3.zero;
        bool found = false;
        for (int i = 0; i < widgets.Length; ++i)
        {
            UIWidget w = widgets[i];
            if (!w.enabled || (!string.IsNullOrEmpty(removeWidget) && w.name == removeWidget))
            {
                continue;
            }
            float hx = w.width * 0.5f;
            float hy = w.height * 0.5f;
            Transform wt = w.transform;
            for (int c = 0; c < 4; ++c)
            {
                Vector3 local = new Vector3((c & 1) == 0 ? -hx : hx, (c & 2) == 0 ? -hy : hy, 0f);
                Vector3 p = wt.TransformPoint(local);
                if (relativeTo != null)
                {
                    p = relativeTo.InverseTransformPoint(p);
                }
                if (!found)
                {
                    min = max = p;
                    found = true;
                }
                else
                {
                    min = new Vector3(Mathf.Min(min.x, p.x), Mathf.Min(min.y, p.y), Mathf.Min(min.z, p.z));
                    max = new Vector3(Mathf.Max(max.x, p.x), Mathf.Max(max.y, p.y), Mathf.Max(max.z, p.z));
                }
            }
        }
        bounds = new Bounds((min + max) * 0.5f, max - min);
        return found;
    }
}
