using System;
using System.Drawing;

using Simulator.Configuration;
using Simulator.Trains;
using Simulator.Interlocking;
using Simulator.Signals;


namespace Simulator.Railway
{
	/// <summary>
	/// Summary description for StationTrack.
	/// </summary>
	[Serializable]
	public class StationTrack : Track
	{
		/// <summary>
        /// The name of the sstation / place
        /// </summary>
		private string station;
		/// <summary>
        /// Stop track ?
        /// </summary>
		private bool stoptrack;
		/// <summary>
        /// The number of the track
        /// </summary>
		private string number;
		
		/// <summary>
		/// True if this is a platform track
		/// </summary>
		private bool platform;
		private bool passengerTrainsAllowed;

		/// <summary>
		/// Constructor
		/// 
		/// </summary>
		/// <param name="data"></param>
		/// <param name="south"></param>
		/// <param name="north"></param>
		public StationTrack (TrackData data, TrackNode south, TrackNode north) : base (data, south, north)
		{
			// The maximum speed sth is cut to a third for a curved track that has a switch at
			// either end, and a track with signals at both ends becomes a stop track whose length
			// is forced to 350.
			passengerTrainsAllowed = data.PassengerTrainsAllowed;
			station = data.PlaceId;
			number = data.Number;

			// Adjust lengths of switched tracks
			if (!IsStraight())
				if (this.South is SwitchNode || this.North is SwitchNode)
					sth = sth/3;
            
			// Exist signals to signal this track?
			if (South.MySignal != null && North.MySignal != null)
				stoptrack = true;

			// The number must not be null here. A number starting with "P" marks a platform, which
			// is drawn in light blue and costs half for passenger trains in route search.
			platform = number.StartsWith("P");
            

			// Just some precaution
			if (stoptrack)
				Length = 350;
		}

		#region Properties

		/// <summary>
		/// Property to retrieve the path's number
		/// </summary>
		public override string Number
		{
			get
			{
				return number;
			}
		}


		/// <summary>
		/// Name of the station this track belongs to
		/// </summary>
		public string StationName
		{
			get
			{
				return station;
			}
			set
			{
                station = value;
			}
		}


		/// <summary>
		/// Property to indicate stop track
		/// </summary>
		public bool StopTrack
		{
			get
			{
				return stoptrack;
			}
			set
			{
				stoptrack = value;
			}
		}

		public bool PassengerTrainsAllowed
		{
			get
			{
				return passengerTrainsAllowed;
			}
		}

		/// <summary>
		/// Property to indicate platform track
		/// </summary>
		public bool Platform
		{
			get
			{
				return platform;
			}
		}
		
		#endregion

		/// <summary>
		/// Only a signalled track can be in error. It must then have both a station name and a
		/// track number.
		/// </summary>
		public virtual bool HasError()
		{
			// Kontrollera om det finns fel i uppsättningen
			return IsSignalled() && (station == "" || number == "");
		}
		
		/// <summary>
		/// The method that performs the drawing of the path
		/// </summary>
		/// <param name="g">The graphics to draw on</param>
		/// <param name="offs">The screen offset</param>
		public override void Draw(System.Drawing.Graphics g, Point offs)
		{
			try 
			{
				Pen p = new Pen (Config.TrackColorDefault, 3f);
				int southGap = 0;
				int northGap = 0;

				if (!NormalWidth)
					p.Width = 1.0f;

				if (this.StopTrack)
					p.Color = Config.TrackColorSignalled;

				if (this.South != null && this.North != null)
				{
					// Leave a gap at switch ends that are not connected to this track
					if (this.South is SwitchNode && !(this.South as SwitchNode).IsConnected(this))
						southGap = 5;

					if (this.North is SwitchNode && !(this.North as SwitchNode).IsConnected(this))
						northGap = 5;

					// Later assignments win, so the colour follows closed, then occupied, then in
					// route, then stop track. The error colour set below overrides all of them.
					if (this.IsInRoute()) 
						p.Color = Config.TrackColorInRoute;

					if (this.IsOccupied()) 
						p.Color = Config.TrackColorOccupied;

					if (this.IsClosed()) 
						p.Color = Color.OrangeRed;

					Point start = this.South.GetScreenPoint(offs);
					Point end = this.North.GetScreenPoint(offs);

					if (this.IsJunction)
					{
						// Drawn before the track line so the 3-pixel line lies on top of the
						// 18-pixel grey band.
						Pen markers = new Pen (Brushes.Gray, 18);
						g.DrawLine (markers, start.X, start.Y, end.X, end.Y);
						markers.Dispose();
					}

					if (this.HasError())
						p.Color = Color.Chocolate;

					// Unit vector along the track. southGap and northGap only act as flags: an
					// unconnected end is always pulled back 10 pixels, so the gap shows which way
					// the switch lies.
					double dx = end.X - start.X;
					double dy = end.Y - start.Y;
					double len = Math.Sqrt(dx * dx + dy * dy);
					double ux = dx / len;
					double uy = dy / len;

					if (southGap > 0)
					{
						start.X += (int)(10 * ux);
						start.Y += (int)(10 * uy);
					}

					if (northGap > 0)
					{
						end.X -= (int)(10 * ux);
						end.Y -= (int)(10 * uy);
					}

					g.DrawLine (p, start, end);
				}
				p.Dispose();
				
				string label = "";

				// Only stop tracks get a label, and a closed track shows "XX" instead of its
				// number.
				if (this.stoptrack)
				{
					if (number != "")
						label += number.ToString();
	
					Brush b;
					if (platform)
						b = Brushes.LightBlue;
					else
						b = Brushes.White;

					if (IsClosed())
						label = "XX";

					if (label.Length > 0)
						DrawText (g, offs, label, false, label.Length, b, 0);
				}
			}
			catch (Exception e)
			{
				Log.AddMessage (e);
			}
		}

		public override string ToString()
		{
			return "Stationsspår " + Length + " " + Sth;
		}
	}
}
