// Stand-in for 2D Toolkit's tk2dTiledSprite: a sprite tiled over its dimensions.
using UnityEngine;

public class tk2dTiledSprite : tk2dBaseSprite
{
    [SerializeField] Vector2 _dimensions = new Vector2(50f, 50f);

    public Vector2 dimensions
    {
        get { return _dimensions; }
        set { _dimensions = value; }
    }
}
