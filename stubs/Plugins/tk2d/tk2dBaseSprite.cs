// Stand-in for 2D Toolkit's tk2dBaseSprite: a sprite that keeps its sprite name, colour and sorting order.
using UnityEngine;

public class tk2dBaseSprite : BaseMonoBehaviour
{
    [SerializeField] protected Color _color = Color.white;
    [SerializeField] protected int renderLayer = 0;
    [SerializeField] protected string _spriteName;

    public Color color
    {
        get { return _color; }
        set { _color = value; }
    }

    public int SortingOrder
    {
        get { return renderLayer; }
        set { renderLayer = value; }
    }

    public bool SetSprite(string spriteName)
    {
        _spriteName = spriteName;
        return true;
    }
}
