using System;
using System.Collections;
using System.Windows.Forms;

namespace Simulator.Interlocking
{
	using Simulator.Signals;
	using Simulator.Railway;
	using Simulator.Trains;

	#region Class Interlocker
	/// <summary>
	/// Static class providing interlocking queries and methods
	/// </summary>
	[Serializable]
	public class Interlocker
	{
		/// <summary>
		/// Cost for unreached nodes. Real route costs stay far below it.
		/// </summary>
		const int dijkstraInfinite = 10000000;
		/// <summary>
		/// Shared by all callers. FindStation resets both on each call.
		/// </summary>
		static ArrayList visitedTracks = new ArrayList();
		static int recursions = 0;

		#region Constructors
		/// <summary>
		/// Hide constructor as there are no instance fields
		/// </summary>
		private Interlocker()
		{
		}
		#endregion

		#region Methods

		/// <summary>
		/// Returns all railway tracks between two supplied nodes
		/// </summary>
		/// <param name="nodes">The sequence (ArrayList) of node along the route</param>
		/// <returns>An ArrayList of StationTrack objects</returns>
		public static ArrayList GetStationTracks(ArrayList nodes)
		{
			// Walks consecutive node pairs and keeps only station tracks, in route order.
			TrackNode lastNode = null;

			// A list to hold all station tracks along the route
			ArrayList l = new ArrayList();

			try
			{
				for (int i = 0; i < nodes.Count; i ++)
				{
					// Extract the track nodes one by one
					TrackNode n = (TrackNode)nodes[i];

					// Boundary check
					if (lastNode != null)
					{
						// Get the track connecting the two nodes
						Track t = lastNode.GetTrackTo (n);

						// Test for StationTrackth
						if (t is StationTrack)
							l.Add (t); // Add to list
					}
					
					// Keep the node for next round
					lastNode = n;
				}

			}
			catch (Exception e)
			{
				Log.AddMessage (e);
			}

			return l;
		}

		#region Path ShortestTrainPath (TrackLayout layout, ISignal startSi, ISignal destSi, Train train)

		/// <summary>
		/// Find the shortest path between two signals.
		/// </summary>
		/// <param name="layout">The traffic map inc Nodes and Tracks</param>
		/// <param name="startSi">The first signal to start from</param>
		/// <param name="destSi">The destination signal</param>
		/// <param name="train">The train in question</param>
		/// <returns>An ArrayList consisting of nodes along the shortest path</returns>
		public static ArrayList ShortestTrainPath (TrackLayout layout, ISignal startSi, ISignal destSi, Train train)
		{
			// Null arguments throw to the caller. Other failures are only logged and give an empty
			// list.
			if (layout == null || startSi == null || destSi == null || train == null) 
				throw new ArgumentNullException();

			ArrayList result = new ArrayList();

			try
			{
				TrackNode start = startSi.Node;
				TrackNode dest = destSi.Node;
				TrackNode cur = null;

				// Cost and predecessor live on the nodes themselves, so every search resets all of
				// them, and two searches on one layout at once would overwrite each other.
				foreach (TrackNode n in layout.Nodes)
				{
					n.DijkstraDist = dijkstraInfinite;
					n.DijkstraPath = null;
				}
				
				ArrayList q = new ArrayList();
				
				// Initial: All nodes in set Q
				foreach (TrackNode n in layout.Nodes)
				{
					q.Add(n);
				}

				// Set start node route weight to 0
				start.DijkstraDist = 0;
				start.DijkstraPath = null;

				// While there are items in list Q
				while (q.Count > 0)
				{
					// Get node from Q with minimum route weight
					cur = (TrackNode)q[0];
					foreach (TrackNode n in q)
					{
						// A node replaces the candidate only if it is cheaper by more than 0.5, so
						// near ties keep the earlier node in q.
						if (n.DijkstraDist + .5 < cur.DijkstraDist)
						{
							cur = n;
						}
					}

					// Quit if we already have arrived at the destination node
					if (cur == dest || cur == null) break;

					// Remove selected node from Q
					q.Remove (cur);
				
					// Scan cur's adjacent nodes u
					foreach(TrackNode u in cur.AdjacentNodes)
					{
						// A neighbour is rejected if it is in a route, closed to traffic, occupied
						// (unless it is dest), an open bridge, or an enter signal other than start
						// or dest. It is also rejected when reached over a closed track.
						bool ok = true;

						// Flags first: Advance these inc default conditions
						if (u.InRoute)
							ok = false;                        
						if (!u.IsOpenForTraffic())
							ok = false;
						if (!u.IsFree && u != dest)
							ok = false;
						if (u is Bridge)
							if ((u as Bridge).IsOpen)
								ok = false;
        
						// Get the track from cur to u
						Track trk = cur.GetTrackTo(u);

						// Test for points
						if (cur is SwitchNode)
						{
							// Route is not possible due to external conditions
							if (!(cur as SwitchNode).AllowedPath(cur.DijkstraPath, u))
								ok = false;
						}

						// Check other conditions
						if (u.MySignal is EnterSignal && u != dest && u != start)
							ok = false;
						
						// Check for closed track
						if (trk.IsClosed())
							ok = false;

						// Got good u?
						if (ok)
						{
							// Test for occupation
							bool trackok = false;

							{
								// Test for occupied track
								if (trk.IsOccupied())
								{
									// If destination contains the train to couple to
									// Allow us to use it
									// Basically it covers coupling purposes
									if (train.Timetable.CoupleTo > 0
										&& trk.Contains(dest)
										&& train.Timetable.CoupleTo == trk.GetTrain().Number)
										trackok = true;
                                
								}

								if (trackok || trk.IsFree()) // Frizon
								{
									double weight;
                                
									{
										// Travel time as length over sth, tripled when curved. For
										// example, length 1000 and sth 100 give 10, or 30 when
										// curved.
										weight = (double) trk.Length / (double) trk.Sth;

										// Immitate switched sth with line curve sth
										if (!trk.IsStraight())
											weight *= 3;
									}

									if (trk is LineTrack)
									{
										// Test direction preferences
										LineTrack l = (LineTrack)trk;

										// Even trains prefer up direction, odd trains down direction
										if (train.Number % 2 == 0)
										{
											if (l.PreferedDirection == LineTrack.TrafficDirection.Up)
												weight /= 2;
											else if (l.PreferedDirection == LineTrack.TrafficDirection.Down)
												weight *= 5;
										}
										else
										{
											if (l.PreferedDirection == LineTrack.TrafficDirection.Up)
												weight *= 5;
											else if (l.PreferedDirection == LineTrack.TrafficDirection.Down)
												weight /= 2;
										}
									}

									// Prefer platform tracks for passenger trains
									if (trk is StationTrack)
									{
										StationTrack st = trk as StationTrack;
										if (train.PassengerTrain && st.Platform)
											weight *= 0.5;
									}

									// Is new cost less than previous cost assigned to u?
									double alt = cur.DijkstraDist + weight;
									if (alt < u.DijkstraDist)
									{
										// Yes: New minimal distance to u
										u.DijkstraDist = alt;
										// Update u's 'last route node', previous node
										u.DijkstraPath = cur; 

										// Records the direction the search crossed the track, and
										// the last improvement wins. The arrival check below reads
										// it. Tracks already in a route keep theirs.
										if (!trk.IsInRoute())
											trk.RouteNorth = (trk.North == u);
									}
								}
							}
						} // if (ok)
					} // Foreach Node
				} // While
        
				// Done: The shortest path and its cost are calculated

				// If the last node of dst turns out to have cost inf, there is no such route
				if (dest.DijkstraDist != dijkstraInfinite)
				{
					// The last hop must run in the direction the destination signal governs,
					// otherwise the result is empty. dest must carry a signal here.
					if (dest.DijkstraPath != null)
					{
						// The route must arrive in the direction the destination signal governs
						// Otherwise return empty trainpath
						if (Simulator.Signals.Signal.SignalledDirections.North ==
							dest.MySignal.GetSignalledDirections())
						{
							if (dest.DijkstraPath.GetTrackTo (dest).RouteNorth == false)
							{
								result.Clear();
								return result;
							}
						}

						if (Simulator.Signals.Signal.SignalledDirections.South ==
							dest.MySignal.GetSignalledDirections())
						{
							if (dest.DijkstraPath.GetTrackTo (dest).RouteNorth == true)
							{
								result.Clear();
								return result;
							}
						}

						// Follow the route back from the destination
						TrackNode curNode = dest;

						TrackNode prev;
				
						// Walks predecessors from dest back to start. The reverse below makes the
						// list run from start to dest, with both ends included.
						while (curNode != null)
						{
							prev = curNode.DijkstraPath;

							// This should not happen
							if (curNode == prev)
								throw new Exception ("cur och next är lika");

							// Add node to route
							result.Add (curNode);

							curNode = prev;
						}	
				
						result.Reverse();
					}
				}
			}
			catch (Exception e)
			{
				Log.AddMessage (e);
			}
			return result;
		}
		
		#endregion		


		/// <summary>
		/// Traverses the rail network route to find a station
		/// </summary>
		/// <param name="allNodes"></param>
		/// <param name="start"></param>
		/// <param name="station"></param>
		/// <param name="searchNorth"></param>
		/// <returns></returns>
		public static bool FindStation (ArrayList allNodes, TrackNode start, string station, bool searchNorth)
		{
			try
			{
				Log.AddMessage ("Find station: " + station + " " + searchNorth);

				// A " (G)" suffix is stripped so both forms of the name match. Stop tracks linked
				// directly to start are checked first, in either direction.
				station = station.Trim();
				string stationNoExpress = station.Replace(" (G)", "");

				foreach (Track t in start.Links)
				{
					if (t is StationTrack)
					{
						StationTrack sp = t as StationTrack;
						if (sp.StopTrack)
							if (sp.StationName == station || sp.StationName == stationNoExpress)
							return true;
					}
				}

				// Visited flags are cleared only on the nodes passed in.
				foreach (TrackNode tn in allNodes)
					tn.RouteControlVisited = false;

				recursions = 0;
				visitedTracks.Clear();
				return findStation (start, station, searchNorth);
			}
			catch (Exception e)
			{
				Log.AddMessage (e);
			}

			return false;
		}

		private static bool findStation (TrackNode start, string station, bool searchNorth)
		{
			recursions++;

			string stationNoExpress = station.Replace(" (G)", "");
            
			if (start == null) 
				throw new ArgumentNullException();

			if (station == "")
			{
				Log.AddMessage ("station name is null");
				return false;
			}
			else if (start.MySignal is EnterSignal &&
				(start.MySignal as EnterSignal).Alias == station && station != "")
				return true;

			// Get all links of start
			ArrayList links = start.Links;
			bool ret = false;
			for (int i = 0; i < links.Count; i ++)
			{
				Track t = (Track)links[i];

				StationTrack sp = t as StationTrack;

				// Get other node to follow
				TrackNode node = null;
				// Only links leading in the search direction are followed. Searching north means
				// the track's South end is this node.
				if (searchNorth && t.South == start) 
					node = t.North;
				else if (!searchNorth && t.North == start)
					node = t.South;
								
				// Check for a stop track @ Station				
				if (!ret && node != null && !node.RouteControlVisited)
				{
					// Tested this one, marked before searching on so that a loop ends here
					node.RouteControlVisited = true;

					// Depth-first, stopping at the first station track whose name matches. An
					// enter signal whose alias equals the name also counts as found.
					if (sp != null)
						if (sp.StationName.Length > 0)
							if (sp.StationName == station || sp.StationName == stationNoExpress)
								ret = true;

					// Look some further
					if (!ret)
					{
						ret = findStation (node, station, searchNorth);
					}
				}

				if (ret)
					break;
			}
			
			return ret;
		}
		#endregion
	}
	#endregion
}
