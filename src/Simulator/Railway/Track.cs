using System;
using System.Drawing;
using Simulator.Configuration;
using Simulator.Signals;
using Simulator.Trains;
using Simulator.Geometry;
using Simulator.Fonts;
using Simulator.Drawing;


namespace Simulator.Railway
{
	/// <summary>
	/// A track
	/// </summary>
	[Serializable]
	public class Track : Link
	{
		private bool normalWidth, narrowWidth;
		protected int sth; // Track speed limit

		private bool electrified;

		private string alias = "";

		private bool isJunction; // Is it a viaduct? Needed for drawing.

		private bool isOccupied; // Track held by physical train?
		private bool isClosed;	// Closed for arbitrary reasons


		private Train trainObject;
		public bool RouteNorth=true; // In route from north or from south? Route dir...
		
		#region Constructor
		public Track(TrackNode south, TrackNode north) : base(south, north)
		{
			// These are the defaults for tracks built without data: length 100, normal gauge,
			// speed limit 160, electrified.
			Length = 100;
			normalWidth = true;
			narrowWidth = false;
			sth = 160;
			electrified = true;
			isJunction = false;
		}

		/// <summary>
		/// Create a track between two links
		/// </summary>
		/// <param name="data"></param>
		public Track(TrackData data, TrackNode south, TrackNode north) : base(data, south, north)
		{
			normalWidth = data.NormalWidth;
			narrowWidth = data.NarrowWidth;
			sth = data.MaxSpeed;
			electrified = data.Electrified;
			isJunction = data.IsViaduct;
			Length = data.Length;
			alias = data.Alias;
			south.AddLink(this);
			north.AddLink(this);
			// A track must have at least one gauge. If the data gives neither, it falls back to
			// normal gauge.
			if (!normalWidth && !narrowWidth)
			{
				Log.AddMessage("Track must be normal and/or narrowwidth!", true);
				normalWidth = true;
			}
			
		}
		#endregion

		public TrainRoute GetTrainRoute()
		{
			return trainObject==null? null : trainObject.Route;
		}

		// If the two links point to the same train...
		public Train GetTrainObjectInRoute()
		{
			if (South.TrainObject != null && (South.TrainObject == North.TrainObject) &&
				!South.TrainObject.EmptyRoute)
				return South.TrainObject;
			return null;
		}

		/// <summary>
		/// Returns number of grids passed, not pixels.
		/// </summary>
		public double ScreenLengthInGrid
		{
			get
			{
				int dx = North.X - South.X;
				int dy = North.Y - South.Y;
				return Math.Sqrt(Math.Pow(dx,2) + Math.Pow(dy, 2));
			}
		}

		/// <summary>
		/// Dummy property. Needs for information on subclasses.
		/// </summary>
		public virtual string Number
		{
			get { return "";}
		}

		public string Alias
		{
			get { return alias; }
		}

		
		/// <summary>
		/// Get screen length
		/// </summary>
		public double ScreenLength
		{
			get 
			{
				
				int dx = North.X - South.X;
				int dy = North.Y - South.Y;
				int newdx = (int)(dx * Node.GridSizeDetails.Width);
				int newdy = (int)(dy * Node.GridSizeDetails.Height);
				return Math.Sqrt(Math.Pow(newdx,2) + Math.Pow(newdy, 2));
			}
		}

		

		/// <summary>
		/// Remove train owner flag for track.
		/// </summary>
		/// <param name="train"></param>
		public void ClearRoute(Train train)
		{
			try
			{
				if (train==null)
					throw new ArgumentNullException();
				// A reservation held by another train throws, the error is logged, and nothing is
				// cleared. An occupied track keeps its train.
				if (trainObject != train && trainObject != null)
					throw new Exception("Tåg överensstämmer ej");
				if (isOccupied)
					return;
				trainObject = null; // Free for route
			}
			catch(Exception ex)
			{
				Log.AddMessage(ex);
			}
		}

		public bool MayStopHere
		{
			get 
			{
				if (this is LineTrack)
					return true;
				if (this is StationTrack)
					return ((StationTrack)this).StopTrack;
				return false;
			}
		}

		public bool NormalWidth
		{
			get { return normalWidth; }
		}

		public bool NarrowWidth
		{
			get { return narrowWidth; }
		}

		public bool Electrified
		{
			get { return electrified; }
		}

		public bool IsJunction
		{
			get { return isJunction; }
		}


		
		/// <summary>
		/// Check if track is free. Take into account if in route.
		/// </summary>
		/// <returns></returns>
		public bool IsFree()
		{
			return (!isOccupied && !IsInRoute());
		}

		public int Sth
		{
			get { return sth; }
		}

		/// <summary>
		/// The angle is in radians, in the range 0 to 2π, measured from node a toward the other
		/// end. For example, dx -1 and dy 1 gives 3π/4.
		/// </summary>
		public double GetAngleFrom(Node a)
		{
			double pi = Math.PI;
			Node other;
			if (a == this.North)
				other = this.South;
			else if (a == this.South)
				other = this.North;
			else
				throw new ArgumentException();
			int dx = other.X - a.X;
			int dy = other.Y - a.Y;
			
			if (dx==0)
				return (dy>=0 ? pi/2 : 3* pi / 2);
			double alpha = Math.Abs(Math.Atan((double)dy/(double)dx));
			if (dx>=0)
				return (dy>=0 ? alpha : 2*pi - alpha);
			// dx < 0
			return (dy>=0 ? pi - alpha : pi + alpha);
		}

		/// <summary>
		/// Give track to train for exclusive movement in route. Cannot be paired with
		/// mutex function LetEnter or LetLeave.
		/// </summary>
		/// <param name="train"></param>
		public bool SetRoute(Train train)
		{
			try
			{
				if (train != null)
				{
					trainObject = train;
					return true;
				}
			}
			catch(Exception ex)
			{
				Log.AddMessage(ex);
			}
			return false;
		}

		#region Statics
		public static Node GetCommonNode(Track a, Track b)
		{
			if (a == null || b == null)
				return null;
			else if (a.North == b.North || a.North == b.South)
				return a.North;
			else if (a.South == b.South || a.South == b.North)
				return a.South;
			else
				return null;
		}
		#endregion
		
		public bool RestrictedSpeed
		{
			get { return false; }
		}

		/// <summary>
		/// Each separate graphical item can override the draw method. The draw method here
		/// is merely a straight line.
		/// </summary>
		/// <param name="g"></param>
		/// <param name="offs"></param>
		/// <param name="pen"></param>
		public void DrawOverview(Graphics g, Point offs, Pen pen)
		{
			if (South == null || North == null)
				return;
			Point a = South.GetScreenPointOverview(offs);
			Point b = North.GetScreenPointOverview(offs);

			g.DrawLine(pen, a, b);
		}

		/// <summary>
		/// Override this function to define specific way of drawing.
		/// </summary>
		/// <param name="g"></param>
		/// <param name="offs"></param>
		public override void DrawOverview(Graphics g, Point offs)
		{
			Pen pen = new Pen(Config.TrackColorDefault, 1);

			// Check specifics
			if (this is LineTrack) // Who is what...
				pen.Color = Config.TrackColorLine;
			else if (IsSignalled())
				pen.Color = Config.TrackColorSignalled;
			// Later checks override earlier colours: closed beats occupied, and occupied beats in
			// route.
			if (IsInRoute())
			{
				pen.Color = Config.TrackColorInRoute;
				pen.Width = 2;
			}
			if (IsOccupied() && trainObject != null)
			{
  				pen.Color = Config.TrackColorOccupied;
				pen.Width = 2;
			}
			if (IsClosed())
				pen.Color = Color.OrangeRed;
			DrawOverview(g, offs, pen);
			pen.Dispose();
		}

		public override string ToString()
		{
			return "Spår";
		}

		/// <summary>
		/// Exclusive-or route
		/// </summary>
		/// <returns></returns>
		public bool IsInRoute()
		{
			// A track is in route only if both end nodes are in route and the south node's route
			// actually lists this track.
			return South.InRoute && North.InRoute && South.Route!=null 
				&& South.Route.GetTracks().Contains(this);
		}

		public bool IsOccupied()
		{
			return isOccupied;
		}

		public bool IsSignalled()
		{
			return (South.MySignal is MiddleSignal && North.MySignal is MiddleSignal);
		}
		/// <summary>
		/// Lock track access from environment.
		/// </summary>
		/// <param name="train"></param>
		public void LetEnter(Train train)
		{
			try
			{
				if (train==null)
					throw new ArgumentNullException();
				this.trainObject = train;
				isOccupied = true;
			}
			catch(Exception ex)
			{
				Log.AddMessage(ex);
			}
		}

		public string IdString
		{
			get { return "(" + South.Id + "->" + this.North.Id + " " 
					+ this.ToString() + ")";}
		}
		

		/// <summary>
		/// In a step-by-step system we cannot allow simultaneous occupation. Train must respect
		/// signal and speed limit. Beware of screensize.
		/// </summary>
		/// <param name="train"></param>
		public void LetLeave(Train train)
		{
			try
			{
				if (train==null)
					throw new ArgumentNullException();
				// We should not have no train... This indicates something serious bad.
				if (!isOccupied)
					Log.AddMessage("Bad state. Track not occupied! " + train.NumberStr);
				if (this.trainObject == null)
					Log.AddMessage("Train already null");
				else if (this.trainObject != train)
					Log.AddMessage("Different trains");
				// The occupied flag is cleared before ClearRoute is called, otherwise ClearRoute
				// would return early and keep the train.
				trainObject = null;
				// Get out
				isOccupied = false;
				// Both end nodes are unlocked when the train leaves.
				South.Unlock();
				North.Unlock();
				ClearRoute(train);
			}
			catch(Exception ex)
			{
				Log.AddMessage(ex);
			}
		}

		public bool IsClosed()
		{
			return isClosed;
		}

		public void SetClosed(bool val)
		{
			isClosed = val;
		}

		/// <summary>
		/// Based on occupation 'physically' or logically. If train should be in route, it can
		/// get the exclusive access as well.
		/// </summary>
		/// <returns></returns>
		public Train GetTrain()
		{
			// Without a direct owner, the track falls back to the route's train, but only when
			// both nodes share the same route.
			try
			{
				if (trainObject != null)
					return trainObject;
				else if (North.Route != null)
				{
					// Both links must lie in the same route
					if (North.Route == South.Route)
						return North.Route.TrainObject;
				}
			}
			catch(Exception ex)
			{
				Log.AddMessage(ex);
			}
			return null;
		}

	}
}
