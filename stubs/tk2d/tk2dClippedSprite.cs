// Stand-in for tk2d's tk2dClippedSprite: a sprite that keeps the part of it shown (ClipRect, 0 to 1 of its width and height); nothing is drawn.
using UnityEngine;

public class tk2dClippedSprite : tk2dBaseSprite
{
	public Rect ClipRect = new Rect(0f, 0f, 1f, 1f);
}
