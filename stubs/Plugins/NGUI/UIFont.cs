// Stand-in for NGUI's UIFont: a bitmap font asset; nothing is drawn, so it holds nothing.
public class UIFont : BaseMonoBehaviour
{
}
