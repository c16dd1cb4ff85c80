/*
 * Holds one bitmap at a grid point and turns that point into screen rectangles for drawing, hit
 * testing and clearing. GetTopLeft is the core: it maps the grid point to screen coordinates and
 * shifts it by the bitmap size according to the alignment. GetRectangle, OnMe, Clear and Draw all
 * build on it. DrawOverview places a quarter-size copy using the overview grid size instead. A
 * bitmap must be set with SetBitmap or Load before anything visible happens, because a missing
 * bitmap gives a zero size and Draw does nothing.
 */
using System;
using System.Drawing;
using Simulator.Railway;
using Simulator.Configuration;

namespace Simulator.Drawing
{
	[Serializable()]
	public abstract class Sprite
	{
		private GridPoint location = new GridPoint(0,0);
		private Bitmap bitmap;
		private SpriteAlign align;
		/// <summary>
		/// Pixels of this light grey become transparent in every bitmap passed to SetBitmap or
		/// Load.
		/// </summary>
		private Color transparent = Color.FromArgb(192,192,192);

		public void SetLocation(GridPoint p)
		{
			location = p;
		}

		public Bitmap GetBitmap()
		{
			return bitmap;
		}
		
		protected void SetBitmap(Bitmap b)
		{
			bitmap = b;
			// The bitmap is changed in place, so the caller's Bitmap object also loses its grey
			// pixels and gets a 96 dpi resolution.
			b.MakeTransparent(transparent);
			b.SetResolution(96,96);
		}

		public bool OnMe(Point absPoint)
		{
			// A zero offset gives the rectangle in absolute screen coordinates, so absPoint must
			// not already be scrolled.
			Rectangle rect = new Rectangle(GetTopLeft(new Point(0,0)),GetSize());
			return rect.Contains(absPoint);
		}

		public Rectangle GetRectangle(Point offset)
		{
			Rectangle r = new Rectangle(GetTopLeft(new Point(0,0)),GetSize());
			// Subtracting the scroll offset turns the absolute rectangle into the visible area's
			// coordinates.
			r.Location = new Point(r.Left-offset.X, r.Top-offset.Y);
			return r;
		}

		public void Clear(Graphics g, Point offset, Brush bgColor)
		{
			Rectangle rect = GetRectangle(offset);
			// The outline is drawn as well as the fill, which also covers the rectangle's right
			// and bottom edge lines.
			using (Pen pen = new Pen(bgColor))
				g.DrawRectangle(pen,rect);
			g.FillRectangle(bgColor,rect);
		}

		public void Align(SpriteAlign align)
		{
			this.align = align;
		}

		protected void Load(string bmpFile)
		{
			try
			{
				// If the file cannot be read or is not a bitmap, the error is logged and the
				// previous bitmap, possibly null, stays in place.
				bitmap = (Bitmap)Image.FromFile(bmpFile);
				bitmap.MakeTransparent(transparent);
				bitmap.SetResolution(96,96);
			}
			catch
			{
				Log.AddMessage("Couldn't load "+bmpFile);
			}

		}
	
		public Size GetSize()
		{
			if (bitmap==null)
				return new Size(0,0);
			else
				return bitmap.Size;
		}

		public Point GetTopLeft(Point offset)
		{
			Point r = location.GetScreenPosition(offset, Node.GridSizeDetails);
			Size s = GetSize();

			// Example with a 20x10 bitmap whose grid point maps to (100,50): Center gives (90,45),
			// Top gives (80,40) with the point at the bitmap's bottom-right, CenterLeft gives
			// (80,45), CenterRight gives (100,45), TopRight gives (100,40) and BottomLeft gives
			// (80,50). Any other alignment uses the point itself as the top-left corner.
			switch (align)
			{
				case SpriteAlign.Center:
					r.X -= s.Width/2;
					r.Y -= s.Height/2;
					break;
				case SpriteAlign.Top:
					r.X -= s.Width;
					r.Y -= s.Height;
					break;
				case SpriteAlign.CenterLeft:
					r.X -= s.Width;
					r.Y -= s.Height/2;
					break;
				case SpriteAlign.CenterRight:
					r.Y -= s.Height/2;
					break;
				case SpriteAlign.TopRight:
					r.Y -= s.Height;
					break;
				case SpriteAlign.BottomLeft:
					r.X -= s.Width;
					break;
				default:
					break;
			}

			return r;
		}


		public virtual void Draw(Graphics g, Point offset)
		{

			try
			{
				if (bitmap==null)
					return;

				Point pos = GetTopLeft(offset);
				g.DrawImageUnscaled(bitmap,pos);
			}
			catch (Exception ex)
			{
				Log.AddMessage(ex);
			}
		}

		public virtual void DrawOverview(Graphics g, Point offset)
		{
			try
			{
				if (bitmap==null)
					return;

				// The centre of the grid cell in overview coordinates is column times cell width
				// plus half a cell. The quarter-size rectangle is then centred on it and filled
				// with the background colour before the bitmap is scaled into it.
				PointF pos = new PointF((float)((double)location.X*(double)Node.GridSizeOverview.Width+Node.GridSizeOverview.Width/2.0),(float)((double)location.Y*(double)Node.GridSizeOverview.Height+Node.GridSizeOverview.Height/2.0));
				SizeF size = new SizeF(bitmap.Width*.25f,bitmap.Height*.25f);

				pos.X -= size.Width/2;
				pos.Y -= size.Height/2;

				RectangleF rect = new RectangleF(pos,size);
				g.FillRectangle(Config.BackColorPen.Brush,rect);
				g.DrawImage(bitmap,rect);

			}
			catch (Exception ex)
			{
				Log.AddMessage(ex);
			}

		}
	}
}
