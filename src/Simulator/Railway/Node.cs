/*
 * Stores a graph node's non-negative id and its grid position, and turns that position into screen
 * coordinates at two scales: the detail grid size and the overview grid size. Screen lookups, hit
 * tests and text placement all start from the single GridPoint, with an optional scroll offset.
 * Concrete subclasses supply Draw and DrawOverview; the base class gives them rectangle and
 * distance hit-testing and helpers that draw centred labels at the node.
 */
namespace Simulator.Railway
{
	using System;
	using System.Drawing;

	using Simulator.Configuration;
    using Simulator.Drawing;
    using Simulator.Fonts;

	/// <summary>
	/// Abstract class Node representing a node in the graph.
	/// </summary>
    [System.Serializable]
    public abstract class Node : IDrawable
    {
        /// <summary>
        /// Grid coordinates of the node; every screen position below is computed from this on
        /// demand, so nothing else needs updating when the grid sizes change.
        /// </summary>
        private GridPoint gridPoint;
        private int id;

        /// <summary>
        /// Pixel size of one grid cell in the detail view. It is static, so it is shared by every
        /// node and a change rescales all of them.
        /// </summary>
        public static SizeF GridSizeDetails = Config.SizeGridDetails;
        public static SizeF GridSizeOverview = Config.SizeGridOverview;
        public string Direction;
        private static Font myFont = null;

        /// <summary>
        /// Default fill color for a node, used when there is no signal present (OBS only for entnings/exit signals!).
        /// </summary>
        public static Brush DefaultFillColor = Brushes.Gray;

		#region Abstract functions
		public abstract void Draw(Graphics g, Point offs);
		public abstract void DrawOverview(Graphics g, Point offs);
		#endregion

		#region Constructors

        /// <summary>
        /// Runs once, before the first Node is used, so the bold 11-point font exists before any
        /// instance.
        /// </summary>
        static Node()
        {
            myFont = FontManager.CreateFont(11, FontStyle.Bold);
        }
            
		/// <summary>
		/// The coordinates are truncated toward zero by the int casts, e.g. 3.7 becomes 3 and -1.5
		/// becomes -1; a negative id throws before any field is set.
		/// </summary>
		public Node(double x, double y, int id)
		{
			if ( id < 0 )
				throw new System.Exception("Felaktigt id för nod");

			this.gridPoint = new GridPoint((int)x, (int)y);
			this.id = id;
		}

		public GridPoint GetGridPoint()
		{
			return gridPoint;
		}

		/// <summary>
		/// Unlike the coordinate constructor, this one does not check the id and does set
		/// Direction, which otherwise stays null.
		/// </summary>
		public Node(NodeData data)
		{
			this.id = data.Id;
			gridPoint = new GridPoint(data.X, data.Y);
		    this.Direction = data.Direction;
		}
		#endregion

        #region Information functions
        public int X
        {
            get { return gridPoint.X; }
        }

        public int Y
        {
            get { return gridPoint.Y; }
        }

        /// <summary>
        /// Builds a hit box around the detail-view screen point: one grid cell widened by 30 px and
        /// heightened by 12 px, then centred. With a 20x20 cell centred at (100,50), the size is
        /// 50x32 and the top-left corner is (75,34).
        /// </summary>
        public Rectangle GetRectangle(Point offs)
        {
            Point pnt = GetScreenPoint(offs);
            SizeF size = GridSizeDetails;

            int dx = 30;    // extra width from centre to sides
            int dy = 12;    // extra height from centre to sides

            size.Width += dx;
            size.Height += dy;

            return new Rectangle(new Point((int)(pnt.X - size.Width / 2), (int)(pnt.Y - size.Height / 2)), new Size((int)size.Width, (int)size.Height));
        }

        /// <summary>
        /// Straight-line pixel distance from the detail-view centre (shifted by offs) to p.
        /// </summary>
        public double GetDistToCenter(Point offs, Point p)
        {
            Point pnt = GetScreenPoint(offs);
            return Math.Sqrt(Math.Pow(pnt.X - p.X, 2) + Math.Pow(pnt.Y - p.Y, 2));
        }

        /// <summary>
        /// Uses a zero offset, so scrPoint must be in unscrolled detail coordinates; any exception
        /// is logged and counted as a miss.
        /// </summary>
        public virtual bool OnMe(Point scrPoint)
        {
            try
            {
                Rectangle rect = GetRectangle(new Point(0, 0));
                return rect.Contains(scrPoint);
            }
            catch (Exception e)
            {
                Log.AddMessage(e);
                return false;
            }
        }

        public int Id
        {
            get { return id; }
        }

        /// <summary>
        /// Detail-view position with no scroll offset; GetScreenPoint adds the offset.
        /// </summary>
        public virtual Point ScreenPoint
        {
            get { return gridPoint.GetScreenPosition(GridSizeDetails); }
        }

        public virtual Point ScreenPointOverview
        {
            get { return gridPoint.GetScreenPosition(GridSizeOverview); }
        }

        public virtual Point GetScreenPointOverview(Point offs)
        {
            return gridPoint.GetScreenPosition(offs, GridSizeOverview);
        }

        public Point GridPos
        {
            get { return gridPoint.GetPosition(); }
        }

        public virtual Point GetScreenPoint(Point offs)
        {
            return gridPoint.GetScreenPosition(offs, GridSizeDetails);
        }

        /// <summary>
        /// Same value as ScreenPoint, but it is not virtual and reads gridPoint directly, so
        /// subclass overrides of ScreenPoint do not change it.
        /// </summary>
        public Point GetCenter()
        {
            return gridPoint.GetScreenPosition(GridSizeDetails);
        }

        /// <summary>
        /// Compares grid coordinates, not pixels, so p must be a grid position.
        /// </summary>
        public virtual bool IsAt(Point p)
		{
			return (p.X == gridPoint.X && p.Y == gridPoint.Y);
		}

		/// <summary>
		/// Also tested in grid units; TrackNode.InRectangle tests the screen point instead.
		/// </summary>
		public virtual bool IsInRectangle(Rectangle r)
		{
			return r.Contains(gridPoint.GetPosition());
		}

		public override string ToString()
		{
			return "Nod: " + id;
		}
        #endregion

        /// <summary>
        /// Centres the string horizontally on the node and raises it 7 px; DrawTextAbove does the
        /// same but raises it 15 px.
        /// </summary>
        public virtual void DrawText(Graphics g, Point offs, Brush b, string s)
        {
            StringFormat my_string_format = new StringFormat();
            my_string_format.Alignment = StringAlignment.Center;

            Font font = Simulator.Fonts.FontManager.CreateFont(11, FontStyle.Bold);

            Point pos = GetScreenPoint(offs);
            pos.Y -= 7;
           
            g.DrawString(s, font, b, pos, my_string_format);
        }

        public virtual void DrawTextAbove(Graphics g, Point offs, Brush b, string s)
        {
            StringFormat my_string_format = new StringFormat();
            my_string_format.Alignment = StringAlignment.Center;

            Font font = Simulator.Fonts.FontManager.CreateFont(11, FontStyle.Bold);

            Point pos = GetScreenPoint(offs);
            pos.Y -= 15;

            g.DrawString(s, font, b, pos, my_string_format);
        }
    }
}
