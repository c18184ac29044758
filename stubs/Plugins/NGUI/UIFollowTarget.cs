// Stand-in for the HUD Text add-on's UIFollowTarget: keeps the object over its target's place on the screen.
using UnityEngine;

public class UIFollowTarget : BaseMonoBehaviour
{
    // Properties and plain fields, not serialized ones: a prefab description must not fill them
    // with new children.
    Transform mTarget;
    Camera gameCamera;
    Camera uiCamera;

    public Transform target
    {
        get { return mTarget; }
        set { mTarget = value; }
    }

    void LateUpdate()
    {
        if (mTarget == null)
        {
            return;
        }
        if (gameCamera == null)
        {
            gameCamera = NGUITools.FindCameraForLayer(mTarget.gameObject.layer);
        }
        if (uiCamera == null)
        {
            uiCamera = NGUITools.FindCameraForLayer(gameObject.layer);
        }
        if (gameCamera == null || uiCamera == null)
        {
            return;
        }
        Vector3 pos = uiCamera.ViewportToWorldPoint(gameCamera.WorldToViewportPoint(mTarget.position));
        pos.z = 0f;
        transform.position = pos;
    }
}
