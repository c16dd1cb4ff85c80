/*
 * Gives a sprite its bitmap, then its grid location, then its alignment, all fixed when it is
 * constructed.
 */
using System;
using System.Drawing;

namespace Simulator.Drawing
{
	[Serializable()]
	public class SimpleSprite : Sprite
	{
		public SimpleSprite(GridPoint location, Bitmap bmp, SpriteAlign align)
		{
			SetBitmap(bmp);
			SetLocation(location);
			Align(align);
		}
	}
}
