// Stand-in for NGUI's UIAtlas: the list of sprite names an atlas holds.
using System.Collections.Generic;

public class UIAtlas : BaseMonoBehaviour
{
    public List<UISpriteData> spriteList = new List<UISpriteData>();
}
