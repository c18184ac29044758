// Stand-in for 2D Toolkit's tk2dClippedSprite: a sprite drawn within a clip rectangle.
public class tk2dClippedSprite : tk2dBaseSprite
{
}
