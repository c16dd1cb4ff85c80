/*
 * Extends Node with the track links that meet at a point, an optional signal, a route reservation
 * and per-node fields for route searches. Neighbours are found through each Track's North and
 * South ends, and occupancy is read from the linked tracks rather than stored. Routes come in
 * through SetRoute and go out through ClearRoute, and both pass the change on to the node's
 * signal. Update, Draw and DrawOverview also delegate to that signal. Most members cast the links
 * to Track, so they expect every link to be a Track.
 */
namespace Simulator.Railway
{
	using System;
	using System.Collections;
	using System.Drawing;

	using Simulator.Configuration;
    using Simulator.Drawing;
    using Simulator.Signals;
    using Simulator.Trains;

    /// <summary>
    /// Abstract class representing a track node in a track graph.
    /// </summary>
    [System.Serializable]
    public abstract class TrackNode : Node
    {
        #region Member variables
        /// <summary>
        /// Public scratch state for route searches; nothing in this class reads or resets these
        /// three fields.
        /// </summary>
        public bool RouteControlVisited; // used by routing controller
        public double DijkstraDist;
        public TrackNode DijkstraPath;
        private string alias = "";
        private string place = "";
        private bool openForTraffic = true;

        /// <summary>
        /// Filled through AddLink; its order matters, because several lookups return the first
        /// match.
        /// </summary>
        protected ArrayList links = new ArrayList();
        protected ISignal mySignal;
        #endregion

        #region Constructors
        public TrackNode(NodeData data):base(data)
		{
			this.alias = data.Alias;
            this.place = data.PlaceId;
		}

        public TrackNode(int x, int y, int id) : base(x, y, id)
        {
        }
		#endregion
		
		#region Node functions
		/// <summary>
		/// A link already in the list (by Equals) is ignored, so repeated calls cannot add
		/// duplicates.
		/// </summary>
		public virtual void AddLink(Link link)
		{
			if (links.Contains(link))
				return;

			links.Add(link);
		}

        /// <summary>
        /// Train Station alias for this track node (can be only a part of the full alias, i.e. *.AREA in Trafikverket terms).
        /// </summary>
        public string Alias
        {
            get { return alias; }
        }

        public string Place
        {
            get { return place; }
        }

        public ArrayList Links
        {
            get { return links; }
        }

		// Returns next link *to this node* 
		//
		public virtual Link GetNext(Link curLink)
		{
			Link next = null;

			try
			{
				// The list is cloned so that removing curLink leaves links unchanged. With links
				// [A,B], passing A returns B; passing a link that is not in the list returns A;
				// with only one link equal to curLink it returns null.
				ArrayList possible = (ArrayList)links.Clone();
				possible.Remove(curLink);	

				if (possible.Count > 0)
					next = (Link)possible[0];
			}
			catch(Exception e)
			{
				Log.AddMessage(e);
			}
			return next;
		}

        /// <summary>
        /// Turns on or off traffic at this node.
        /// </summary>
        /// <param name="state"></param>
        public void SetOpenForTraffic(bool state)
		{
            openForTraffic=state;
		}

        /// <summary>
        /// Returns true if this node is open for traffic and false if not.
        /// </summary>
        /// <returns></returns>
        public bool IsOpenForTraffic()
        {
            return openForTraffic;
        }

        /// <summary>
        /// Returns the first connected linetrack (or null)
        /// </summary>
        /// <returns></returns>
		public LineTrack GetLineTrackToMe()
		{
			foreach(Link l in links)
			{
				if (l is LineTrack)
					return (LineTrack)l;
			}
			return null;
		}

		/// <summary>
		/// True only for a node with exactly two tracks that both end here at the same side, both
		/// South or both North. In that case travel through the node enters and leaves at the same
		/// end label. Any other link count gives false.
		/// </summary>
		public bool SwitchDirection()
		{
			try
			{
				if ( links.Count == 2 )
				{
					Track t1 = (Track)links[0];
					Track t2 = (Track)links[1];

					if ( (t1.South == this && t2.South == this) ||
						(t1.North == this && t2.North == this) )
						return true;
				}
			}
			catch(Exception e)
			{
				Log.AddMessage(e);
			}
			return false;
		}

        public bool InRoute
        {
            get { return this.trainRoute != null; }
        }

        /// <summary>
        /// Free means that no route is reserved here and none of the linked tracks is occupied.
        /// </summary>
        public bool IsFree
        {
            get { return !InRoute && !IsBlocked; }
        }

        protected bool IsBlocked
		{
			get
			{
				bool blocked = false;
				foreach(Track t in this.Links)
				{
                    if (t.IsOccupied())
                    {
						blocked = true;
						break;
					}
				}

                return blocked;
			}
		}
        /// <summary>
        /// Gives one entry per track: the track's far end, chosen by whether this node is its North
        /// end.
        /// </summary>
        public virtual ArrayList AdjacentNodes
		{
			get
			{
				ArrayList list = new ArrayList();

				foreach(Track t in links)
				{
					if ( t.North == this )
						list.Add(t.South);
					else
						list.Add(t.North);
				}

                return list;
			}
		}
        #endregion

		public virtual void Update()
		{
            if (mySignal == null)
                return;

            mySignal.Update();
		}

		public bool InRectangle(Rectangle rect)
		{
			return rect.Contains(this.ScreenPoint);
		}

		/// <summary>
		/// With three or more links, the first one in list order that is not cur wins.
		/// </summary>
		public virtual Track GetNextTrack(Track cur)
		{
			foreach(Track t in links)
				if (t != cur) return t;

			return null;
		}

		public virtual ArrayList PossibleConnections(Track cur)
		{
			ArrayList list = new ArrayList();
			foreach(Track t in links)
				if (t != cur) list.Add(t);

			return list;
		}

		/// <summary>
		/// Maps each track from PossibleConnections to the node at its far end.
		/// </summary>
		public virtual ArrayList PossibleNeighbours(Track cur)
		{
			ArrayList list = new ArrayList();
			foreach(Track t in PossibleConnections(cur))
				list.Add(t.GetOtherNode(this));

			return list;
		}

		/// <summary>
		/// Only one or two links count as valid; zero or more than two makes Draw add a coral error
		/// circle.
		/// </summary>
		public virtual bool HasError()
		{
            return (this.links.Count < 1 || this.links.Count > 2);
		}

		/// <summary>
		/// The track whose South end is this node leads north, so its North end is the north
		/// neighbour; the first such track in list order is used.
		/// </summary>
		public virtual Node NodeNorth
		{
			get
			{
				foreach(Track t in links)
				{
					if (t.South == this )
						return t.North;
				}
				return null;
			}
		}

		public bool AllTracksStraight()
		{
			for(int i=0; i < links.Count; i++)
			{
				if(((Link)links[i]).IsStraight()==false)
					return false;
			}
			return true;
		}

        /// <summary>
        /// Casts the stored ISignal to Signal, so a signal of another ISignal type makes this throw
        /// InvalidCastException.
        /// </summary>
        public Signal MySignal
        {
            get { return (Signal)this.mySignal; }
        }

        public void SetSignal(ISignal si)
        {
            this.mySignal = si;
        }

		public virtual void Lock()
		{
		}

		public virtual void Unlock()
		{
		}
        /// <summary>
        /// Looks for a train in this order: the train of the reserved route, then the signal's
        /// associated train, then the train on the first occupied linked track.
        /// </summary>
        public virtual Train GetAssociatedTrain()
        {
            // om tåg har rutt hit
            if (trainRoute != null)
                return trainRoute.TrainObject;

            if (this.MySignal != null && this.MySignal.AssociatedTrain != null)
                return this.MySignal.AssociatedTrain;
            else
            {
                foreach( Track t in this.links )
                {
                    if (t.IsOccupied())
                        return t.GetTrain();
                }
            }

            return null;
        }

        protected TrainRoute trainRoute;
        /// <summary>
        /// A null route throws and is logged, and any existing route is kept. Otherwise the route
        /// is stored first and then passed to the signal along with its direction.
        /// </summary>
        public virtual void SetRoute(TrainRoute route, bool routeNorth)
		{
			try
			{
                if (route == null)
                    throw new ArgumentNullException("ClearRoute ska användas för att rensa");

                this.trainRoute = route;

                if (mySignal != null)
                    mySignal.SetRoute(route, routeNorth);
			}
			catch(Exception e)
			{
				Log.AddMessage(e);
			}
		}

		/// <summary>
		/// Among the tracks that have this node as their South end, a straight one is preferred; if
		/// none is straight, the last match in list order is returned.
		/// </summary>
		public virtual Track GetNorthTrack()
		{
			Track t = null;
			foreach (Track tmp in links)
			{
				if ( tmp.South == this )
				{
					t = tmp;
					if ( tmp.IsStraight() )
						break;
				}
			}
			return t;
		}

		public virtual Track GetSouthTrack()
		{
			Track t = null;

			foreach (Track tmp in links)
			{
				if ( tmp.North == this )
				{
					t = tmp;
					if ( tmp.IsStraight() )
						break;
				}
			}
			return t;
		}

        public TrainRoute Route
        {
            get { return this.trainRoute; }
        }

		/// <summary>
		/// The route is dropped only if it belongs to the given train, but the signal's route is
		/// cleared either way.
		/// </summary>
		public virtual void ClearRoute(Train train)
		{
			try
			{
				if ( trainRoute != null && trainRoute.TrainObject == train)
                    trainRoute = null;

                if (mySignal != null)
                    mySignal.ClearRoute();
			}
			catch(Exception e)
			{
				Log.AddMessage(e);
			}
		}

        /// <summary>
        /// Get train located / incoming to this node ?
        /// </summary>
        public virtual Train TrainObject
        {
            get
            {
                // A reserved route takes priority. At an EnterSignal only the queued departing
                // train is consulted and the tracks are never scanned; other nodes fall back to
                // the first occupied track.
                if (this.trainRoute != null)
                    return this.trainRoute.TrainObject;
				
                if (this.MySignal is EnterSignal)
                {
                    EnterSignal es = this.MySignal as EnterSignal;
                    if (es.TrainToLeave != null)
                        return es.TrainToLeave.TrainObject;
                }
                else
                {
                    foreach (Track track in links)
                    {
                        if (track.IsOccupied())
                            return track.GetTrain(); // can not return dir..
                    }
                }

                return null;
            }
        }

        public virtual Node NodeSouth
		{
			get
			{
				foreach(Track t in links)
				{
					if (t.North == this )
						return t.South;
				}
				return null;
			}
		}


		/// <summary>
		/// Returns the first linked track that has n as one of its ends, or null if none does.
		/// </summary>
		public virtual Track GetTrackTo(Node n)
		{
			foreach(Track t in Links)
			{
				if (t.Contains(n)) return t;
			}
			return null;
		}
        /// <summary>
        /// Draws the signal first, then overlays a 30x30 coral circle centred on the node when the
        /// link count is invalid.
        /// </summary>
        public override void Draw(Graphics g, Point offs)
        {
            if (mySignal != null)
                mySignal.Draw(g, offs);

            if (HasError())
            {
                Point p1 = GetScreenPoint(offs);
                p1.X -= 15;
                p1.Y -= 15;
                g.DrawEllipse(Pens.Coral, new Rectangle(p1, new Size(30, 30)));
            }
        }
        /// <summary>
        /// The overview shows nothing for a node without a signal.
        /// </summary>
        public override void DrawOverview(Graphics g, Point offs)
        {
            if (mySignal == null)
                return;

            mySignal.DrawOverview(g, offs);
        }
	}
}
