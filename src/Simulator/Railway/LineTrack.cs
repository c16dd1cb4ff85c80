using System;
using System.Drawing;
using Simulator.Fonts;
using Simulator.Configuration;
using Simulator.Trains;

namespace Simulator.Railway
{
	/// <summary>
	/// Section of normal track.
	/// </summary>
	[Serializable]
	public class LineTrack : Track 
	{
		public enum TrafficDirection {Single, Up, Down};
		private TrafficDirection trafficDir; // Is the traffic occurring only one way?

		// Divide tracks in line...
		private Line myLine;

		#region Constructor
		public LineTrack(Line line, TrackData data, TrackNode south, TrackNode north) : 
			base(data, south, north)
		{
			// Indirect up or down - default is single.
			if (data.Traffic.ToUpper() == "U")
				trafficDir = TrafficDirection.Up;
			else if (data.Traffic.ToUpper() == "N")
				trafficDir = TrafficDirection.Down;

			this.myLine = line;
			line.AddTrack(this);
		}
		#endregion

		/// <summary>
		/// Get preferred travel direction for track.
		/// </summary>
		public TrafficDirection PreferedDirection
		{
			get { return trafficDir; }
		}

		/// <summary>
		/// Override drawing function from link.
		/// </summary>
		/// <param name="g"></param>
		/// <param name="offs"></param>
		public override void Draw(System.Drawing.Graphics g, System.Drawing.Point offs)
		{
			try
			{
				Pen pen = new Pen(Config.TrackColorLine, 3);
				// A track that is only narrow gauge is drawn 1 pixel wide.
				if (NarrowWidth && !NormalWidth)
					pen.Width = 1;
				if (South != null && North != null)
				{
					Point p1 = South.GetScreenPoint(offs);
					Point p2 = North.GetScreenPoint(offs); 
	
					// The wide background stroke is drawn first, so lines passing under the
					// viaduct are masked.
					if (IsJunction)	// Special pen for viaducts
					{
						Pen bgPen = new Pen(Config.BackColorPen.Brush, 19);
						g.DrawLine(bgPen, p1.X, p1.Y, p2.X, p2.Y);
						bgPen.Dispose();
					}


					// In route yellow
					if (IsInRoute())
						pen.Color = Config.TrackColorInRoute;
					// Occupied red
					if (IsOccupied())
						pen.Color = Config.TrackColorOccupied;					

					 g.DrawLine(pen, p1, p2);
				}
				pen.Dispose();

				// Text ruler
				Train t = GetTrainObjectInRoute();
                if (t == null)
                    return;
				// The box is sized for at most 4 characters, even for longer numbers.
				DrawText(g, offs, t.Number.ToString(), false, Math.Min(t.Number.ToString().Length, 4), 
					Config.SignalGreen.Brush, 0);
			}
			catch(Exception ex)
			{
				Log.AddMessage(ex);
			}
		}

		public override string ToString()
		{
			return "Linjespår" + Length + " " + Sth + " " + trafficDir.ToString();
		}

		/// <summary>
		/// Return the line, so trains may easily pass an entity.
		/// </summary>
		public Line MyLine
		{
			get { return myLine; }
		}
	}

	/// <summary>
	/// A line is a group of tracks. They will always be considered together, even if some
	/// switches separate them. Two trains can never be in the same line at the same time.
	/// </summary>
	[Serializable]
	public class Line
	{
		private System.Collections.ArrayList tracks = new System.Collections.ArrayList();

		public void AddTrack(LineTrack ltk)
		{
			tracks.Add(ltk);
		}

		/// <summary>
		/// A line counts as occupied if any of its tracks is occupied.
		/// </summary>
		public bool IsOccupied()
		{
			foreach (Track t in tracks)
			{
				if (t.IsOccupied())
					return true;
			}
			return false;
		}
	}
}
