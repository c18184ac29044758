// Stand-in for NGUI's UIDragScrollView: names the scroll view that dragging this object would move.
public class UIDragScrollView : BaseMonoBehaviour
{
    // A property, not a serialized field: a prefab description must not fill it with a new child.
    UIScrollView mScrollView;

    public UIScrollView scrollView
    {
        get { return mScrollView; }
        set { mScrollView = value; }
    }
}
