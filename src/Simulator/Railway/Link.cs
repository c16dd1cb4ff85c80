/*
 * Connects a south and a north track node and supplies the geometry used to draw, hit-test and
 * place things along that connection. The node-pair constructor throws on a self-link or a
 * reversed link, while the data constructor makes the same checks but only logs failures, and
 * registers itself with both nodes through AddLink only when both exist and pass. A link may
 * therefore end up with a null end, which is why most drawing helpers check both ends first.
 * Coordinates come in grid units (X, Y, GridPos), screen points with a scroll offset, and overview
 * points.
 */
using System;
using System.Drawing;
using Simulator.Geometry;
using Simulator.Fonts;
using Simulator.Configuration;

namespace Simulator.Railway
{
	/// <summary>
	/// Summary description for Link.
	/// </summary>
	[Serializable]
	public class Link
	{
		private TrackNode south, north;
		
		private int length;


		/// <summary>
		/// Init link between two nodes.
		/// </summary>
		public Link(TrackNode south, TrackNode north)
		{
			// A self-link is refused before the direction check.
			if (south==north)
			{
				Log.AddMessage("Error");
				throw new Exception("Felaktig länk");
			}
			// Invariant: north never lies left of south; equal X, a vertical link, is allowed.
			if (north.X<south.X)
			{
				Log.AddMessage("Wrong direction");
				throw new Exception("Fel riktning");
			}
			this.south = south;
			this.north = north;
			// Default length of 1; subclasses may overwrite it after this base constructor runs.
			length = 1;
		}

		public Link(TrackData data, TrackNode south, TrackNode north)
		{
			try
			{
				if (data==null)
					throw new Exception("Data null");
				// Length is set before the node checks, so it is kept even when a node is missing.
				Length = data.Length;
				this.south = south;
				this.north = north;
				// Do the double link
				if (south == null)
					Log.AddMessage("Node is null "+data.NodeSouth.ToString() + this.GetType().ToString());
				else if (north == null)
					Log.AddMessage("Node is null "+data.NodeNorth.ToString() + this.GetType().ToString());
				else
				{
				if (south==north)
				{
					Log.AddMessage("Error");
					throw new Exception("Bad link");
				}
				if (north.X<south.X)
				{
					Log.AddMessage("Bad direction");
					throw new Exception("Fel riktning");
				}
				// Reached only when both nodes exist and both checks pass; a failed check throws
				// into the catch below, leaving south and north assigned but not registered with
				// either node.
				south.AddLink(this);
				north.AddLink(this);
				}
			}
			catch(Exception ex)
			{
				// Exceptions are logged and swallowed, so construction never fails for the caller.
				Log.AddMessage(ex);
			}
		}

		/// <summary>
		/// Rectangle
		/// </summary>
		/// <param name="rect"></param>
		/// <returns></returns>
		public bool InRectangle(Rectangle rect)
		{
			return North.InRectangle(rect) || South.InRectangle(rect);
		}

		/// <summary>
		/// Returns null when n is neither end of this link.
		/// </summary>
		public Node GetOtherNode(Node n)
		{
			if(n == north)
				return south;
			else if (n == south)
				return north;
			else
				return null;
		}

		/// <summary>
		/// Does not use this instance; true when a and b share any end node, in either orientation.
		/// </summary>
		public bool IsConnected(Link a, Link b)
		{
			return (a.south==b.south || a.north==b.north ||
				a.south==b.north || a.north==b.south);
		}

		#region Properties
		public TrackNode South
		{
			get { return south; }
		}

		public TrackNode North
		{
			get { return north; }
		}

		public int Length
		{
			get { return length; }
			set { length = value; }
		}
		#endregion

		public double GetScreenLength()
		{
			// Measured in grid units, not pixels: ends at (0,0) and (3,4) give 5.
			return Math.Sqrt(Math.Pow(north.X - south.X, 2) + Math.Pow(north.Y - south.Y,2));
		}

		public bool Contains(Node n)
		{
			return (this.south==n || this.north==n);
		}

		public bool Connects(Node a, Node b)
		{
			return Contains(a) && Contains(b);
		}

		public bool IsSouth(Node n)
		{
			return (south == n);
		}

		/// <summary>
		/// True when b contains either end of a, i.e. the two tracks touch.
		/// </summary>
		public static bool Connected(Track a, Track b)
		{
			return (b.Contains(a.North) || b.Contains(a.South));
		}

		public bool IsNorth(Node n)
		{
			return (north == n);
		}

		/// <summary>
		/// Returns the south-to-north angle in degrees. A vertical link gives 90 for dy &gt;= 0,
		/// else 270. Otherwise the arctangent is converted to degrees and shifted into 0..360:
		/// dx=1, dy=-1 gives -45, returned as 315. A negative dx falls through to 0, which the
		/// constructors' direction check keeps from arising for a well-formed link.
		/// </summary>
		public double GetVectorAngle()
		{
			try
			{
				int dx = north.X - south.X;
				int dy = north.Y - south.Y;

				if (dx==0) // track is vertical
				{
					return ((dy>=0)?90:270);
				}

				// Get the angle in degrees
				double alpha = Math.Atan((double)dy/(double)dx) * 360 / (2 * Math.PI);

				if (dx>0)
					return ((dy>=0)?alpha:alpha + 360);
			}
			catch(Exception ex)
			{
				Log.AddMessage(ex);
			}
			return 0;
		}

		/// <summary>
		/// Straight means axis-aligned; a link with a missing end counts as straight.
		/// </summary>
		public bool IsStraight()
		{
            if (north == null || south == null)
                return true;

            int dx = north.X - south.X;
			int dy = north.Y - south.Y;
			return (dx==0 || dy==0);
		}

		public bool IsHorizontal()
		{
            if (north != null && south != null)
			    return (north.Y - south.Y==0);
            else
                return true;
        }

        /// <summary>
        /// Base drawing is a thin line, yellow when the instance is a LineTrack and white smoke
        /// otherwise; nothing is drawn when an end is missing.
        /// </summary>
        public virtual void Draw(Graphics g, Point offs)
        {
            using (Pen pen = new Pen(Brushes.WhiteSmoke))
            {
                if (this is LineTrack)
                    pen.Brush = Brushes.Yellow;
                if (south == null || north == null)
                    return;
                Point a = south.GetScreenPoint(offs);
                Point b = north.GetScreenPoint(offs);

                g.DrawLine(pen, a, b);
            }
        }

        /// <summary>
        /// Works in grid coordinates: p0 counts as on the link when its perpendicular distance to
        /// the link line is under 2, its projection is no longer than the link, and the
        /// projection's normalized direction compares equal to the link's.
        /// </summary>
        public bool OnMe(Point p0)
		{
            bool b = false;
            Vector2d a = new Vector2d(south.GridPos, p0);
            Vector2d b2 = new Vector2d(south.GridPos, north.GridPos);
			
			// Get ortoongal projection on track line
			Vector2d proj = Vector2d.OrtogonalProjection(a, b2);
			if ((a-proj).Abs < 2 && proj.Abs<=b2.Abs && proj.Normalized==b2.Normalized)
				b = true;
			return b;
		}

		/// <summary>
		/// Uses screen points without scroll offset. Points outside the south-to-north X range get
		/// the sentinel 10000; otherwise the perpendicular distance to the line is returned, e.g.
		/// ends (0,0) and (10,0) with p0 (5,3) give 3.
		/// </summary>
		public double DistanceFrom(Point p0)
		{
			double d = 10000; //
			// These locals shadow the node fields and hold screen points.
			Point south = this.south.ScreenPoint;
			Point north = this.north.ScreenPoint;
			if (p0.X<south.X || p0.X>north.X)
				return d;	// Must act between others

			// Get ortoongal projection on track line
			Vector2d p1 = new Vector2d(south, p0);
			Vector2d p2 = new Vector2d(south, north);

			Vector2d proj = Vector2d.OrtogonalProjection(p1, p2);

			return (p1 - proj).Abs;
		}

		public virtual void DrawOverview(Graphics g, Point offs)
		{
            using (Pen pen = new Pen(Brushes.Gray, 1))
            {
                if (south == null || north == null)
                    return;
                Point a = south.GetScreenPointOverview(offs);
                Point b = north.GetScreenPointOverview(offs);

                g.DrawLine(pen, a, b);
            }
		}

		/// <summary>
		/// Draw track on screen. Do not forget the scroll offset!
		/// </summary>
		/// <param name="g"></param>
		/// <param name="offs"></param>
		public void Draw(Graphics g, Point offs, Color clr)
		{
			using (Pen pen = new Pen(clr))
			{
				if (south == null || north == null)
					return;
				Point a = south.GetScreenPoint(offs);
				Point b = north.GetScreenPoint(offs);

				g.DrawLine(pen, a, b);
			}
		}

		/// <summary>
		/// Midpoint with integer division: (10,5) and (15,8) give (12,6). An empty point is
		/// returned when an end is missing.
		/// </summary>
		public Point GetCenter(Point offs)
		{
			Point p = new Point();
			if (south == null || north == null)
				return p;
			Point a = south.GetScreenPoint(offs);
			Point b = north.GetScreenPoint(offs);
			p.X = (a.X + b.X)/2;
			p.Y = (a.Y + b.Y)/2;
			return p;
		}

		public Point GetCenterOverview(Point offs)
		{
			Point p = new Point();
			if (south == null || north == null)
				return p;
			Point a = south.GetScreenPointOverview(offs);
			Point b = north.GetScreenPointOverview(offs);
			p.X = (a.X + b.X)/2;
			p.Y = (a.Y + b.Y)/2;
			return p;
		}

		/// <summary>
		/// Get screencenter position without offset.
		/// </summary>
		/// <returns></returns>
		public Point GetCenter()
		{
			return GetCenter(new Point(0, 0));
		}

		public Point GetGridCenter()
		{
			Point p = new Point();
			if (south == null || north == null)
				return p;
			Point a = south.GridPos;
			Point b = north.GridPos;
			p.X = (a.X + b.X)/2;
			p.Y = (a.Y + b.Y)/2;
			return p;
		}
		
		/// <summary>
		/// Vector calculus
		/// </summary>
		/// <returns></returns>
		public Point GetScreenPosition(Point offs, double trackOffset)
		{
            Point p = new Point();
			double x = trackOffset / Length;
            if (south == null || north == null)
                return p;
			Point a = south.GetScreenPoint(offs);
			Point b = north.GetScreenPoint(offs);

			double dx = b.X - a.X;
			double dy = b.Y - a.Y;

			p.X = (int)(a.X + x * dx);
			p.Y = (int)(a.Y + x * dy);
			return p;
		}

		/// <summary>
		/// Draw a shadowed text at center.
		/// </summary>
		/// <param name="g"></param>
		/// <param name="offs"></param>
		/// <param name="s"></param>
		public virtual void DrawText(Graphics g, Point offs, string s, bool transparent, int chars, Brush b, int offsY)
		{
			try
			{
				if (south == null || north == null)
					return;
				Font f = FontManager.CreateFont((float)Config.TrackTextFontSize, FontStyle.Bold);
				// The box widens 9 pixels per character plus 5, so 4 characters give 41 pixels; it
				// is 15 pixels high, centred on the link and raised by offsY.
				int width = 9 * chars + 5;
				int height = 15;
				Point p = GetCenter(offs);
				p.Y -= offsY;
				Rectangle rect = new Rectangle(p.X - width / 2, p.Y - height / 2, width, height);

				// In opaque mode the background fill hides the track line behind the text.
				if (!transparent) // Take transparencty into account
					g.FillRectangle(Config.BackColorPen.Brush, rect);
				using (StringFormat format = new StringFormat() {Alignment=StringAlignment.Center})
					g.DrawString(s, f, b, rect, format);
				f.Dispose();
			}
			catch(Exception ex)
			{
				Log.AddMessage(ex);
			}

		}

		public override string ToString()
		{
			return "Länk: " + south.Id.ToString() + " -> " + north.Id.ToString();
		}
	}
}
