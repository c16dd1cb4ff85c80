using System;
using System.Collections;
using System.Drawing;

namespace Simulator.Railway
{
	using Signals;
	using Trains;
	using Configuration;

	/// <summary>
	/// Summary description for Point.
	/// </summary>
	[Serializable]
	public class SwitchNode : TrackNode
	{
		/// <summary>
		/// The pair of links currently joined through the switch. GetNext, IsConnected, NodeNorth
		/// and NodeSouth read only these, and with both null the switch leads nowhere.
		/// </summary>
		private Track trackA;
		private Track trackB;
		private bool locked;

		public SwitchNode (NodeData data) : base (data)
		{
			trackA = null;
			trackB = null;
			locked = false;
		}

		/// <summary>
		/// Attach a track
		/// </summary>
		/// <param name="link">The track to attach</param> 
		public override void AddLink (Link link)
		{
			base.AddLink (link);
		}

		/// <summary>
		/// Default position, which also unlocks the switch. It takes the first two horizontal
		/// links. If there are fewer than two, it takes the first link ending at this node from the
		/// south and the first leaving it to the north.
		/// </summary>
		public void Reset()
		{	
			try 
			{
				locked = false;
				trackA = null;
				trackB = null;
				foreach (Track t in links)
				{
					if (t.IsHorizontal())
					{
						if (trackA == null)
							trackA = t;
						else
						{
							trackB = t;
							break;
						}
					}
				}
				if (trackA == null || trackB == null)
				{
					trackA = null;
					trackB = null;
					foreach (Track t in links)
					{
						if (t.North == this && trackA == null)
							trackA = t;
						else if (t.South == this && trackB == null)
							trackB = t;
					}
				}

			}
			catch (Exception e)
			{
				Log.AddMessage(e);
			}
		}

		public override bool OnMe (Point scrPoint)
		{
			return false;
		}

	
		public override void ClearRoute(Train train)
		{
			try 
			{
				if (trainRoute != null)
				if (trainRoute.TrainObject == train)
					base.ClearRoute(train);
			}
			catch (Exception e)
			{
				Log.AddMessage(e);
			}
		}


		/// <summary>
		/// Lock the switch in it's direction when a route has been set up.
		/// </summary>
		public override void Lock()
		{
			locked = true;
		}

		/// <summary>
		/// Unlock the switch.
		/// </summary>
		public override void Unlock()
		{
			locked = false;
		}

		public bool IsLocked()
		{
			return locked;
		}

		/// <summary>
		/// Test if a track is connected to the switch
		/// </summary>
		/// <param name="t">The track to test for connection to the switch</param>
		/// <returns>True if the track is connected to the switch</returns>
		public bool IsConnected(Track t)
		{
			return t == trackA || t == trackB;
		}


		/// <summary>
		/// Draw function
		/// </summary>
		public override void Draw (Graphics g, Point offs)
		{
			Point start = GetScreenPoint(offs);

			if (HasError())
			{
				start.X -= 15;
				start.Y -= 15;
				g.DrawEllipse (Pens.LightGreen, new Rectangle(start, new Size(30,30)));
			}
			else if (!IsOpenForTraffic())
			{
				DrawText (g, offs, Brushes.Red, "XX");
			}
		}

		/// <summary>
		/// A switch needs between 3 and 6 links and must not carry a signal.
		/// </summary>
		public override bool HasError()
		{
			// Kontrollera om det finns fel i uppsättningen
			return (links.Count < 3 || links.Count > 6) || mySignal != null;
		}

		#region Methods related to path search

		/// <summary>
		/// Return a list of all possible connections for this switch, considering the incoming track and the lock state
		/// </summary>
		/// <param name="cur">The track leading into the switch</param>
		/// <returns>All possible connections of the switch</returns>
		public override ArrayList PossibleConnections(Track cur)
		{
			ArrayList ret = new ArrayList();

			try
			{
				// 0.5 * π * 0.60 = 0.3π, about 54 degrees. An exit is allowed only if it bends
				// less than this from the straight continuation of the incoming track, which keeps
				// routes from reversing through the acute side.
				double ang = 0.5 * Math.PI * 0.60;
				if (!locked)
				{
					foreach (Track t in links)
					{
						if (t != cur)
						{
							if (cur != null)
							{
								// Angle to path leading into the switch
								double angCur = cur.GetAngleFrom(this) + Math.PI;
								// The incoming direction is turned round by π and brought into a
								// non-negative range.
								if (angCur < 0) angCur += 2 * Math.PI;
								
								// Difference between angles considering overlapping between 0 and 2 * PI
								double diffAng = Math.Abs(t.GetAngleFrom(this) - angCur);								
								// Fold the difference across the 0/2π seam. For example, 350°
								// against 10° gives 340°, which folds to 20°.
								if (diffAng > Math.PI)
									diffAng = Math.Abs(diffAng - 2 * Math.PI);

								if (diffAng < ang)
									ret.Add (t); 
							}
							else // Request from Position is null
								ret.Add (t);
						}
					}
				}
				else // Lockad
				{
					// A locked switch offers only the track joined opposite cur. The list is empty
					// if cur is not one of the joined pair.
					Track next = (Track)GetNext(cur);
					if (next != null)
						ret.Add (next);
				} 
			}
			catch (Exception e)
			{
				Log.AddMessage(e);
				// Returns null, not an empty list, on failure.
				return null;
			}

			return ret;
		}


		/// <summary>
		/// Return all possible adjacent nodes for this switch, considering the incoming track and the lock state
		/// </summary>
		/// <param name="cur">The track leading into the switch</param>
		/// <returns>All possible adjacent nodes of the switch</returns>
		public override ArrayList PossibleNeighbours(Track cur)
		{
			ArrayList ret = new ArrayList();

			try 
			{
				ArrayList conns = PossibleConnections(cur);
				foreach (Track t in conns)
					ret.Add (t.GetOtherNode(this));
			}
			catch (Exception e)
			{
				Log.AddMessage(e);
				return null;
			}

			return ret;
		}

		/// <summary>
		/// start is the node the route came from. An exception counts as allowed, so an error here
		/// never blocks a route.
		/// </summary>
		public bool AllowedPath (Node start, Node dest)
		{
			try 
			{
				Track trackFrom = GetTrackTo (start);
				Track trackTo = GetTrackTo (dest);

				ArrayList nodes = PossibleConnections (trackFrom);
				if (nodes.Contains (trackTo))
					return true;
			}
			catch (Exception e)
			{
				Log.AddMessage(e);
				return true;
			}

			return false;
		}


		/// <summary>
		/// Disconnet two tracks in the switch
		/// </summary>
		/// <param name="t">The track to disconnect</param>
		public void Disconnect(Track t)
		{
			// A locked switch keeps its setting. Otherwise it picks the first south and north
			// links other than t. If a side is missing, Reset may join t again.
			if (locked)
				return;

			trackA = null;
			trackB = null;
			foreach (Track ta in links)
			{
				if (ta.North == this && trackA == null && ta != t)
					trackA = ta;
				else if (ta.South == this && trackB == null && ta != t)
					trackB = ta;
			}
			
			// Fall back to the default state if both tracks were not found
			if (trackA == null || trackB == null)
				Reset();
		}


		/// <summary>
		/// Connect two tracks in the switch
		/// </summary>
		/// <param name="a">The first track to connect to the switch</param>
		/// <param name="b">The second track to connect to the switch</param>
		public void SetConnected(Track a, Track b)
		{
			try 
			{
				// Exceptions thrown here are caught below and only logged, so bad arguments leave
				// the switch unchanged.
				if (a == null || b == null)
					throw new ArgumentNullException();

				if (a == b)
					throw new ArgumentException("Tracks are the same");

				if (!locked)
				{
					trackA = a;
					trackB = b;

					// Remove the connection from the unused track ends	
					try 
					{
						// Each unused link whose far end is a free switch is disconnected there as
						// well, so neighbouring switches do not stay set toward a track this
						// switch no longer leads to.
						foreach (Track t in links)
						{
							if (t != a && t != b)
							{
								TrackNode other = (TrackNode)t.GetOtherNode(this);
								if (other.IsFree)
									if (other is SwitchNode)
									{
										(other as SwitchNode).Disconnect(t);
									}
							}
						}
					}
					catch (Exception e)
					{
						Log.AddMessage(e);
					}
				}
				else
					Log.AddMessage ("Error: Switch is locked!");
			}
			catch (Exception e)
			{
				Log.AddMessage(e);
			}
		}


        
		/// <summary>
		/// Returns the track connected to the switch from another track
		/// </summary>
		/// <param name="curLink">The incoming track</param>
		/// <returns>Track on other side of this switch in the direction of the incoming track</returns>
		public override Link GetNext(Link curLink)
		{
			try 
			{
				if (curLink == null)
					return null;

				if (trackA == curLink)
					return trackB;
				else if (trackB == curLink)
					return trackA;
			}
			catch (Exception e)
			{
				Log.AddMessage(e);
				return null;
			}
			return null;
		}


		#endregion

		#region Properties related to path search

		/// <summary>
		/// Return node of switch in north direction
		/// </summary>
		/// <returns>The node in the north direction, null if none</returns>
		public override Node NodeNorth
		{
			get
			{
				try 
				{
					// Whichever joined track has this node as its South end leads north. The
					// result is null when neither does.
					if (trackA != null)
						if (trackA.South == this)
							return trackA.North;

					if (trackB != null)
						if (trackB.South == this)
							return trackB.North;
				}
				catch (Exception e)
				{
					Log.AddMessage(e);
				}
				return null;
			}
		}


		/// <summary>
		/// Return node of switch in south direction
		/// </summary>
		/// <returns>The node in the south direction, null if none</returns>
		public override Node NodeSouth
		{
			get
			{
				try 
				{
					if (trackA != null)
						if (trackA.North == this)
							return trackA.South;
                    
					if (trackB != null)
						if (trackB.North == this)
							return trackB.South;
				}
				catch (Exception e)
				{
					Log.AddMessage(e);
					return null;
				}
				return null;
			}
		}

		#endregion

		public override string ToString()
		{
			return "Point " + Id;
		}
	}
}
