/*
 * Holds the ordered nodes of a train's reserved path, from the next node ahead to the destination
 * signal. Append adds a section between two signals, locking switches and marking each node as in
 * route. The controller consumes the route node by node through MoveToNext and reads it through
 * the enumerator for look-ahead. Clear, CancelAll and ClearFrom release the whole route or its
 * tail. isCancelling makes Append return without changes while a cancel is running.
 */
using System;
using System.Collections;
using Simulator.Signals;
using Simulator.Railway;
using System.Diagnostics;
using System.Windows.Forms;
namespace Simulator.Trains
{
	/// <summary>
	/// Summary description for TrainRoute.
	/// </summary>
    [Serializable]
	public class TrainRoute
	{
		private Train train;
		/// <summary>
		/// Start signal of the first section appended to an empty route.
		/// </summary>
		private ISignal start;
		private ISignal dest;
        private ArrayList nodeList=new ArrayList();
		private bool isCancelling;

		public TrainRoute(Train train)
		{
			
			this.train=train;
		}
		public bool Contains(Node n)
		{
			return nodeList.Contains(n);
		}
		public int NodeCount
		{
			get
			{
				return nodeList.Count;
			}
		}
        /// <summary>
        /// Adds a section. Its nodes may overlap the existing route only at the start signal's
        /// node, where the section joins on. For example, [A,B,C] plus [C,D,E] gives [A,B,C,D,E].
        /// Any other overlap, too few nodes or a lock failure is logged and clears the whole route.
        /// A null dest throws before any of this.
        /// </summary>
        public void Append(ArrayList nodes, ISignal start, ISignal dest)
        {
            if (dest == null)
                throw new ArgumentNullException();
            if (isCancelling)
                return;
            try
            {                
                if (nodes.Count < 2)
                    throw new Exception("It must be at least 2 nodes in a route");
                if (isCancelling == true)
                {
                    Log.AddMessage("Route is cancelling");
                    return;
                }
                ArrayList newNodes = new ArrayList();            
                bool startNodeIsNew = true;
                foreach (Node node in nodes)
                {
                    if (nodeList.Contains(node))
                    {
                        if (node != start.Node)
                            throw new Exception("Node inside route");
                        startNodeIsNew = false;
                    }
                    if (node != null)
                        newNodes.Add(node);
                    else
                        Log.AddMessage("node null");
                }
                if (newNodes.Count <= 0)
                    return;
                // The first section's start signal is the start of the whole route.
                if (nodeList.Count == 0)
                    this.start = start;
                this.dest = dest;
                // The join node is still in newNodes while locking, so a switch there gets both
                // its tracks. It is then removed so the node is not listed twice.
                this.lockObjects(newNodes);
                if (!startNodeIsNew)
                    newNodes.RemoveAt(0);
                foreach (Node node in newNodes)
                {
                    if (node != null)
                        nodeList.Add(node);
                }
            }
            catch (Exception err)
            {
                Log.AddMessage(err.Message + " - " + err.StackTrace);
                this.Clear();
            }
        }
        
		/// <summary>
		/// First node, in route order, that carries a signal, or null if no node has one.
		/// </summary>
		public ISignal NextSignal
		{
			get
			{
                ISignal sig = null;
                foreach (TrackNode extN in nodeList)
                {
                    sig = extN.MySignal;				
					if(sig!=null)
                        break;					
				}
                return sig;
			}
		}
        /// <summary>
        /// Looks only as far as the second signalled node. A border signal among those is returned;
        /// otherwise the result is null. For example, block then border returns the border signal,
        /// while block, block, border returns null.
        /// </summary>
        public BorderSignal NextBorderSignal
        {
            get
            {
                BorderSignal returnSignal = null;
                try
                {
                    int signalCount = 0;
                    foreach (TrackNode extN in nodeList)
                    {

                        if (extN.MySignal != null)
                            signalCount++;

                        if (extN.MySignal is BorderSignal)
                        {
                            returnSignal = (BorderSignal)extN.MySignal;
                            break;
                        }
                        else if (signalCount == 2)
                        {
                            break;
                        }
                    }
                }
                catch (Exception err)
                {
                    Log.AddMessage(err);
                }
                    return returnSignal;
            }
        }
        public bool ContainsStationBorder()
        {
            foreach (TrackNode extN in nodeList)
            {
                if (extN.MySignal is BorderSignal)
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Tracks between consecutive nodes in route order. Pairs without a connecting track are
        /// skipped.
        /// </summary>
        public ArrayList GetTracks()
        {
            ArrayList tracks = new ArrayList();
            try
            {
                TrackNode prevExt = null;
                for (int i = 0; i < nodeList.Count; i++)
                {
                    TrackNode ext = (TrackNode)nodeList[i];
                    if (prevExt != null)
                    {
                        Track tk = prevExt.GetTrackTo(ext);
                        if (tk != null)
                            tracks.Add(tk);
                    }
                    prevExt = ext;
                }
            }
            catch (Exception err)
            {
                Log.AddMessage(err);
            }
            return tracks;
        }
        /// <summary>
        /// Walks the route's tracks, skipping cur. The first non-station track gives true. A
        /// non-stop station track with a border signal at either end gives true. A stop track gives
        /// false. Other station tracks are passed over, and an empty route gives false.
        /// </summary>
        public bool IsLastStopTrackBeforeExit(Track cur)
        {
            ArrayList list = this.GetTracks();
            bool returnvalue = false;
            try
            {

                foreach (Track tk in list)
                {
                    if (tk is StationTrack)
                    {
                        if (tk == cur)
                            continue;
                        StationTrack curStation = tk as StationTrack;
                        if (!curStation.StopTrack)
                        {
                            if ((curStation.South.MySignal is BorderSignal) || (curStation.North.MySignal is BorderSignal))
                            {
                                returnvalue = true;
                                break;
                            }
                        }
                        else
                        {
                            break;
                        }
                    }
                    else
                    {
                        returnvalue = true;
                        break;
                    }
                }
            }
            catch (Exception err)
            {
                Log.AddMessage(err);
            }
            return returnvalue;
        }
        public ArrayList GetPlatformTracksInRoute(string station)
        {
            ArrayList list = this.GetTracks();
            ArrayList stationTracks = new ArrayList();
            try
            {

                foreach (Track tk in list)
                {
                    if (tk is StationTrack)
                    {
                        StationTrack curStation = tk as StationTrack;
                        if (curStation.StopTrack && curStation.Platform)
                        {
                            // The station name is compared case-insensitively.
                            if(String.Compare(curStation.StationName, station, true)==0)
                                stationTracks.Add(curStation);
                        }
                    }
                }
            }
            catch (Exception err)
            {
                Log.AddMessage(err);
            }
            return stationTracks;
        }
        /// <summary>
        /// Extends the route from the current destination to s as a two-node section. With no
        /// destination, nothing happens.
        /// </summary>
        public void Append(ISignal s)
        {
            try
            {
                if (this.isCancelling)
                    return;
                if (this.dest == null)
                    return;
                this.Append(new ArrayList(new Node[] { this.dest.Node, s.Node }), this.dest, s);
            }
            catch (Exception err)
            {
                Log.AddMessage(err);
            }
        }
        public Track GetFirstTrack()
        {
            try
            {
                if (nodeList.Count < 2)
                    return null;
                return ((TrackNode)nodeList[0]).GetTrackTo((Node)nodeList[1]);
            }
            catch (Exception err)
            {
                Log.AddMessage(err);
                return null;
            }
        }

		/// <summary>
		/// Throws on an empty list, a switch as first node or fewer than two nodes. For each switch
		/// node it connects the track it is reached by to the track it leaves by and locks it.
		/// Every element must be a TrackNode because of the cast.
		/// </summary>
		private void lockObjects(ArrayList nodes)
		{
			TrackNode prevExtent=null;
			if(nodes.Count==0)
				throw new Exception("No nodes");
			if(nodes[0] is SwitchNode)
				throw new Exception("Can't begin in switch");
			if(nodes.Count<2)
				throw new Exception("It must be at least two nodes in an added route part");
			
			for(int i=0; i<nodes.Count; i++)
			{
				TrackNode currentExtent=(TrackNode)nodes[i];
				Node nextExtent=null;
				Track currentTrack=null;
                Track prevTrack = null;
				if(prevExtent!=null)
                    prevTrack = currentExtent.GetTrackTo(prevExtent);
				if(i+1<nodes.Count)
					nextExtent=(Node)nodes[i+1];
				if(nextExtent!=null)
                    currentTrack = currentExtent.GetTrackTo(nextExtent);

				if(currentExtent==null)
					throw new Exception("Current node is null");

                if(currentExtent is SwitchNode)
                {
					if(prevTrack==null)
						throw new Exception("Last track is unknown. Index: "+i);
                    SwitchNode current = (SwitchNode)currentExtent;
                    current.SetConnected(prevTrack, currentTrack);
					current.Lock();
				}
				// dir is true when the route leaves the node through a track's South end. At the
				// last node it is true when the route arrives at the previous track's North end.
				// In both cases the train is heading north.
				bool dir=true;
				if(currentTrack!=null) 
					dir=currentTrack.South==currentExtent;
				else if(prevTrack!=null)
					dir=prevTrack.North==currentExtent;
                else
                    Log.AddMessage("Unkown route direction");
				currentExtent.SetRoute(this, dir);
                

                prevExtent = currentExtent;

			}
		}
        public Train TrainObject
        {
            get
            {
                return train;
            }
        }
		public bool Empty
		{
			get
			{
				return nodeList.Count==0;
			}
		}
		public ISignal Dest
		{
			get
			{
				return dest;
			}
		}
			

		/// <summary>
		/// Drops the front node and clears its route mark. The controller calls this each time the
		/// train crosses onto a new track.
		/// </summary>
		public void MoveToNext()
		{
			try
			{
				if(!Empty)
				{
					((TrackNode)nodeList[0]).ClearRoute(train);
					nodeList.RemoveAt(0);
				}
				else
					Log.AddMessage("Route is empty");
			}
			catch(Exception err)
			{
				Log.AddMessage(err);
			}
		}
		/// <summary>
		/// Clears route marks, unlocks every node and drops dest and the cancelling flag. start is
		/// kept until the next Append on the now empty list overwrites it.
		/// </summary>
		public void Clear()
		{
			try
			{
				Log.AddMessage("Clear all route "+TrainObject.TypeAndNumberStr);
				foreach(TrackNode extI in nodeList)
				{
					if(extI.InRoute)
						extI.ClearRoute(train);
					extI.Unlock();
				}
				nodeList.Clear();
				dest=null;
				isCancelling=false;
			}
			catch(Exception err)
			{
				Log.AddMessage(err);
			}
		}
		public bool IsCancelling
		{
			get
			{
				return isCancelling;
			}
		}
		public void ClearFrom(ISignal s)
		{
			try
			{
				if(s==null)
					Log.AddMessage("s is null");					
				else if(start==s)
				{
					Log.AddMessage("Start == s");
					if(s is BlockSignal)
						return;
					else
					{
						Log.AddMessage("Clear all route");
						Clear();					
					}
				}
				else if(s==dest)
					Log.AddMessage("No action");
				else if(!s.IsInRoute())
					Log.AddMessage("s not in route");
				else if(!nodeList.Contains(s.Node))
				{
					Log.AddMessage("s not in list");
				}					
				else
				{
					ArrayList nodesToLock=new ArrayList();
                    int index = nodeList.IndexOf(s.Node);
                    //Checks if this is the first border signal
                    if (s is BorderSignal && index == 0)
                        index = 1;

					if(index>0&&index<nodeList.Count)
					{
						TrackNode prev=(TrackNode)nodeList[index-1];
						TrackNode next=(TrackNode) nodeList[index];
						Track ti=prev.GetTrackTo(next);
						// Taking the route back is refused when the track leading into s is a
						// non-stop station track. A message box reports this.
						if(ti is StationTrack && !(ti as StationTrack).StopTrack)
                        {
                            MessageBox.Show("Kan inte återta tågväg här");
							return;
						}

						Log.AddMessage("Begin cancel");
						this.isCancelling=true;
						// If s accepts ending there for that track's direction, every node and
						// track after s is cleared and s becomes the destination. For example,
						// [A,B,S,D,E] becomes [A,B,S].
						if(s.AllowedRouteEnd(ti.RouteNorth))
						{
							for(int i=index+1; i<nodeList.Count; i++)
							{
								TrackNode prev2=next;
								next=(TrackNode)nodeList[i];
								Track ti2=prev2.GetTrackTo(next);            
								next.ClearRoute(train);
								next.Unlock();
								ti2.ClearRoute(train); 
							}
							dest=s;
							nodeList.RemoveRange(index+1, nodeList.Count-index-1);				
						}
						this.isCancelling=false;
                        Log.AddMessage("End cancel");
                    }
					else if(index==0)
						Clear();
					this.isCancelling=false;
				}
			}
			catch(Exception err)
			{
                Log.AddMessage(err);
			}
		}
		public void CancelAll()
		{
			this.isCancelling=true;
			this.Clear();
			this.isCancelling=false;
		}
		public bool Cancelling
		{
			get 
			{
				return isCancelling;
			}
		}
		public IEnumerator GetEnumerator()
		{
			return nodeList.GetEnumerator();
		}
		/// <summary>
		/// Sums track lengths along the route up to and including the track that reaches the first
		/// node whose signal does not let this direction proceed. With no such signal, the sum
		/// covers the whole route.
		/// </summary>
		public double GetDistanceToStop(Train.TrainDirection trainDirection)
		{
			int dist=0;
			try
			{
				TrackNode nodePrev=null;
				foreach(TrackNode ext in nodeList)
				{
										
					Track tk=null;
					if(nodePrev!=null)
						tk=nodePrev.GetTrackTo(ext);
					if(tk!=null)
						dist+=tk.Length;
					if(ext.MySignal!=null)
					{
						if(!ext.MySignal.Proceed(trainDirection))
						{
							break;							
						}
					}
					nodePrev=ext;
				}
			}
			catch(Exception err)
			{
				Log.AddMessage(err);
			}
			return dist;
		}
	}
}
