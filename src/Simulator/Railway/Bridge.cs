/*
 * Models a bridge node that can be opened for boats and closed again, drawing two rails and, while
 * open, a crossing mast. Open stores a deadline, ShouldClose reports true only while open and
 * after that deadline has passed, and Close just clears the flag, so a caller must poll
 * ShouldClose and then call Close itself.
 */
using System;
using System.Drawing;
using Simulator.Configuration;


namespace Simulator.Railway
{
	/// <summary>
	/// Summary description for Bridge.
	/// </summary>
	[Serializable]
	public class Bridge : TrackNode
	{
		private bool open;
		/// <summary>
		/// Only read by ShouldClose while open, so its value before the first Open has no effect.
		/// </summary>
		private DateTime closeTime = new DateTime(0);

		public Bridge(NodeData data)
			: base(data)
		{
		}

		public override void Draw(Graphics g, Point offs)
		{
			Point p = GetScreenPoint(offs);
			Pen pen = new Pen(Config.TrackColorDefault, 3);


			// The mast is drawn before the rails so the rails are painted over it.
			if (open)
			{
				// Draw masts for boat.
				using (Pen mast = new Pen(Config.BackColorPen.Color, 4))
					g.DrawLine(mast, p.X-5, p.Y, p.X+4, p.Y);
				using (Pen mast = new Pen(Config.TrackColorOccupied, 4))
					g.DrawLine(mast, p.X, p.Y-4, p.X, p.Y+5);
			}

			// Draw bridge
			g.DrawLine(pen, p.X-9, p.Y-8, p.X-7, p.Y-7);
			g.DrawLine(pen, p.X-7, p.Y-7, p.X+7, p.Y-7);
			g.DrawLine(pen, p.X+7, p.Y-7, p.X+9, p.Y-8);

			g.DrawLine(pen, p.X-9, p.Y+8, p.X-7, p.Y+7);
			g.DrawLine(pen, p.X-7, p.Y+7, p.X+7, p.Y+7);
			g.DrawLine(pen, p.X+7, p.Y+7, p.X+9, p.Y+8);
			pen.Dispose();
		}

		public bool IsOpen
		{
			get { return open; }
		}
		public bool ShouldClose(DateTime time)
		{
			// Strict comparison: at a time exactly equal to the deadline the bridge stays open.
			return (open && time > closeTime);

		}
		public void Open(DateTime closeAt)
		{
			this.closeTime = closeAt;
			open = true;
		}

		public void Close()
		{
			open = false;
		}

		public override void Update()
		{
			base.Update ();
		}
	}
}
