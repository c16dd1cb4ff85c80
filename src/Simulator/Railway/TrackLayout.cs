using System;
using System.Collections;
using System.Drawing;
using System.Media;

using Simulator.Signals;
using Simulator.Configuration;
using System.Windows.Forms;

namespace Simulator.Railway
{
	using Configuration;

	/// <summary>
	/// Class holding information about the structure of a train network
	/// </summary>
	[Serializable]
	public class TrackLayout
	{
		/// <summary>
		/// -1 means not cached, so MaxX and MaxY scan all nodes on each read.
		/// </summary>
		private int maxX = -1, maxY = -1;
		private ArrayList nodes = new ArrayList();
		private ArrayList tracks = new ArrayList();
		private ArrayList bridges = new ArrayList();
		private ArrayList points = new ArrayList();
		private ArrayList textboxes = new ArrayList();
		private Hashtable connections = new Hashtable();
        
        
		/// <summary>
		/// The size of the screen wide
		/// </summary>
		public Size ScreenSize
		{
			get
			{
				// Grid cells times the largest coordinate. For example, a grid width of 20 and
				// MaxX of 40 give 800 pixels. An empty layout gives a zero size.
				return new Size((int)Node.GridSizeDetails.Width * MaxX, (int)Node.GridSizeDetails.Height * MaxY);
			}
		}


		/// <summary>
		/// The size of the screen high
		/// </summary>
		public Size ScreenSizeOverview
		{
			get
			{
				return new Size((int)(Node.GridSizeOverview.Width * MaxX), (int)(Node.GridSizeOverview.Height * MaxY));
			}
		}


		/// <summary>
		/// The maximum number of X-blocks in the system
		/// </summary>
		public int MaxX
		{
			get
			{
				return maxX < 0 ? CalculateXMax() : maxX;
			}
		}


		/// <summary>
		/// The maximum number of Y-blocks in the system
		/// </summary>
		public int MaxY
		{
			get
			{
				return maxY < 0 ? CalculateYMax() : maxY;
			}
		}	


		/// <summary>
		/// Return the connected enter signal on the other end of a track
		/// </summary>
		/// <param name="si">the initial enter signal</param>
		/// <returns></returns>
		public EnterSignal GetSignalConnection(EnterSignal si)
		{
			// Each connection is stored in both directions, so the partner is found from either
			// end. The result is null when the signal has no connection.
			return (EnterSignal) connections[si];
		}


		/// <summary>
		/// Finds out if there exists a track with the name "alias"
		/// </summary>
		/// <param name="alias">The track number to find</param>
		/// <returns>The track corresponding to "alias", null if no track has this alias</returns>
		public Track GetTrack(string alias)
		{
			foreach (Track t in tracks)
			{
				// Case-insensitive, and the first match wins.
				if (String.Compare(alias, t.Alias, true) == 0)
					return t;
			}
			return null;
		}



		/// <summary>
		/// Gets all bridges corresponding to the place "place"
		/// </summary>
		/// <param name="place">The name of the place to search</param>
		/// <returns>The list of bridges</returns>
		public ArrayList GetBridges(string place)
		{
			ArrayList ret = new ArrayList();
			foreach (Bridge b in bridges)
			{
				if (String.Compare(b.Alias, place, true) == 0)
					ret.Add (b);
			}
			return ret;
		}


		/// <summary>
		/// Finds out if there exists a signal with the name "alias"
		/// </summary>
		/// <param name="alias">The signal name to find</param>
		/// <returns>The signal corresponding to "alias", null if no signal has this alias</returns>
		public Simulator.Signals.Signal GetSignal(string alias)
		{
			foreach (TrackNode t in nodes)
			{
				if (t.MySignal != null)
					if (t.MySignal.Alias.ToUpper() == alias.ToUpper())
						return t.MySignal;
			}
			return null;
		}



		/// <summary>
		/// Finds out if there exists an entrance signal with the name "alias"
		/// </summary>
		/// <param name="alias">The enter signal name to find</param>
		/// <returns>The enter signal corresponding to "alias", null if no enter signal has this alias</returns>
		public EnterSignal GetEnterSignal(string alias, bool onlyAlias)
		{
			// The loop does not stop at a match. A later alias match replaces any earlier match,
			// including a station-sign match, and a station-sign match is taken only while nothing
			// has matched yet.
			EnterSignal ret = null;
			foreach (TrackNode t in nodes)
			{
				if (t.MySignal is EnterSignal)
				{
					EnterSignal es = t.MySignal as EnterSignal;
					if (String.Compare (es.Alias, alias, true) == 0)
						ret = es;

					if (!onlyAlias)
						if (ret == null)
							if (String.Compare (es.StationSign, alias, true) == 0)
								ret = es;
				}
			}

			return ret;
		}


		/// <summary>
		/// Calculates the maximum X coordinate for the graphical representation
		/// </summary>
		private int CalculateXMax()
		{
			int max = 0;
			foreach (Node t in nodes)
				if (t.X > max)
					max = t.X;
			return max;
		}

		
		/// <summary>
		/// Calculates the maximum Y coordinate for the graphical representation
		/// </summary>
		private int CalculateYMax()
		{
			int max = 0;
			foreach (Node t in nodes)
				if (t.Y > max)
					max = t.Y;
			return max;
		}



		/// <summary>
		/// Get paths to a specified station
		/// </summary>
		/// <param name="station">The station az which the track is found</param>
		/// <param name="number">The track number at the maching station</param>
		/// <returns>The path corresponding to the supplied info</returns>
		public StationTrack GetTrack (string station, string number)
		{
			StationTrack ret = null;

			// Case-insensitive on both station and number, and the first match wins.
			foreach (Track track in Tracks)
			{
				if (track is StationTrack)
				{
					StationTrack stationTrack = (StationTrack)track;

					if (String.Compare (stationTrack.StationName, station, true) == 0 &&
						String.Compare (stationTrack.Number, number, true) == 0)
					{
						ret = stationTrack;
						break;
					}
				}
			}

			return ret;
		}


		/// <summary>
		/// Gets the list of tracks
		/// </summary>
		public ArrayList GetTracks()
		{
			return tracks;
		}


		public ArrayList GetPoints()
		{
			return points;
		}


		/// <summary>
		/// Return the track between two nodes
		/// </summary>
		/// <param name="n1">The first node to test</param>
		/// <param name="n2">The second node to test</param>
		/// <returns>The track between the two supplied nodes or null if no such track links the nodes</returns>
		public Track GetTrack(TrackNode n1, TrackNode n2)
		{
			foreach (Track t in tracks)
			{
				if (t.Connects(n1, n2))
					return t;
			}
			return null;
		}


		/// <summary>
		/// Load track network layout from file data
		/// </summary>
		/// <param name="sim">Simulation environment reference</param>
		/// <param name="data">The layout data</param>
		public static TrackLayout LoadLayout (Simulation sim, TrackLayoutDataManager data)
		{
			// Objects are handled in file order. A track's end nodes must come before the track,
			// because GetNode searches only nodes added so far. Text boxes and station signs never
			// enter nodes, so tracks cannot attach to them. Any exception ends loading, and the
			// partly built layout is still returned.
			TrackLayout layout = new TrackLayout();

			try {

				layout.Nodes.Clear();
				layout.Tracks.Clear();

				// Läs objekt
				Log.AddMessage ("Read object");
				foreach (Object o in data.Objects)
				{
					// Type-check it
					if (o is NodeData)
					{
						NodeData nodeData = (NodeData)o;

						// Create node depending on type
						Node n;

						if (nodeData.NodeType == "TXT")
						{
							n = new TextBox (nodeData);
							if (n != null)
								layout.textboxes.Add (n);
						}
						else if (nodeData.NodeType == "AUT")
						{
							n = new Automat (nodeData, sim, true);
							if (n != null)
								layout.nodes.Add (n);
						}
						else if (nodeData.NodeType == "STN")
						{
							n = new StationSign (nodeData);
							if (n != null)
								layout.textboxes.Add (n);
						}
                        else if (nodeData.NodeType == "VXL")
						{
							// Create a new SwitchNode
							n = new SwitchNode (nodeData);
							if (n != null)
							{
								layout.nodes.Add (n);
								layout.points.Add (n);
							}
						}
						else if (nodeData.NodeType == "BRO")
						{
							n = new Bridge (nodeData);
							if (n != null)
							{
								layout.nodes.Add (n);
								layout.bridges.Add (n);
							}
						}
						else // Simple node
						{
							// Create new SimpleNode
							n = new SimpleNode(nodeData, sim);
							if (n != null)
								layout.nodes.Add (n);
						}

						// Text boxes and station signs count here too. SplitTrack numbers its new
						// nodes above this value.
						if (n.Id > layout.MaxNodeId)
							layout.MaxNodeId = n.Id;

					}
					else if (o is TrackData)
					{
						TrackData trackData = o as TrackData;
						Track track = null;

						if (trackData.IsLine)
						{
							SplitTrack(sim, trackData, layout);
						}
						else
						{
							// This is a station track
							track = new StationTrack (trackData, layout.GetNode(trackData.NodeSouth), layout.GetNode(trackData.NodeNorth));
						}

						if (track != null)
						{
							// Pre-existing / duplicated track check
							if (layout.GetTrack(track.South, track.North) != null)
							{
								MessageBox.Show ("Spår finns redan!");
								throw new Exception ("Fel");
							}
							else
							{
								layout.tracks.Add (track);
							}
						}
					}
				}

				// A stop track next to a switch is only logged, not rejected.
				foreach (Track track in layout.Tracks)
				{
					StationTrack stationTrack = track as StationTrack;
					if (stationTrack != null && stationTrack.StopTrack)
					{
						if (stationTrack.South is SwitchNode || stationTrack.North is SwitchNode)
							Log.AddMessage ("Bad stop track: " + stationTrack.IdString);
					}
				}

				// Läs signalkopplingar
				foreach (ConnectionData conn in data.Connections)
				{
					Simulator.Signals.Signal si1 = layout.GetSignal (conn.Start);
					Simulator.Signals.Signal si2 = layout.GetSignal (conn.Dest);

					if (si1 != null && si2 != null)
					{												
						// Hashtable.Add throws on a duplicate key, so a signal used in two
						// connections, or joined to itself, ends the load.
						layout.connections.Add (si1, si2);
						layout.connections.Add (si2, si1);
					}
				}
			}
			catch (Exception e)
			{
				Log.AddMessage (e);
			}

			return layout;
		}

		/// <summary>
		/// Both end nodes get a border signal. A line with at most one block becomes a single
		/// LineTrack, and all blocks of one line share the same Line object.
		/// </summary>
		private static void SplitTrack (Simulation sim, TrackData data, TrackLayout layout)
		{
			TrackNode n1 = layout.GetNode(data.NodeSouth);
			TrackNode n2 = layout.GetNode(data.NodeNorth);
			
			// Lägg till en border signal i varje ände
			n1.SetSignal (new BorderSignal(n1, sim));
			n2.SetSignal (new BorderSignal(n2, sim));

			// Skapa en line
			Line line = new Line();

			if (data.LineBlocks <= 1)
			{
				data.LineBlocks = 1;
				LineTrack l = new LineTrack (line, data, n1, n2);
				layout.Tracks.Add (l);
			}
			else
			{
				// Find the increment
				double dx = (double)(n2.X - n1.X) / data.LineBlocks;
				double dy = (double)(n2.Y - n1.Y) / data.LineBlocks;

				TrackNode prev = n1;

				for (int i = 0; i < data.LineBlocks; i ++)
				{
					LineTrackData part = new LineTrackData();
					part.IsLine = true;
					part.Electrified = true;
					part.Alias = data.Alias;
					part.LineBlocks = 1;
					part.Traffic = data.Traffic;
					part.IsViaduct = data.IsViaduct;
					part.MaxSpeed = data.MaxSpeed;
					part.Length = data.Length / data.LineBlocks;
					
					TrackNode cur = prev;
					
					TrackNode n;

					if (i < data.LineBlocks - 1)
					{
						int x = (int)(n1.X + dx * (i + 1));
						int y = (int)(n1.Y + dy * (i + 1));

						// Takes the next id above the highest seen so far.
						n = new SimpleNode (x, y, ++layout.MaxNodeId, SimpleNodeType.Fictive, sim);
						n.SetSignal (new BlockSignal(n));

						layout.nodes.Add (n);
					}
					else
						n = n2;
					
					prev = n;	

					layout.tracks.Add (new LineTrack (line, part, cur, n));
				}					
			}
		}

		/// <summary>
		/// Get a track node from it's alias
		/// </summary>
		/// <param name="alias">The node to look for</param>
		/// <returns>The row with the sought node</returns>
		public TrackNode GetNode(string alias)
		{
			foreach (TrackNode node in nodes)
			{
				if (String.Compare (node.Alias, alias,true) == 0)
					return node;
			}
			return null;
		}

		/// <summary>
		/// Get a track node from it's id
		/// </summary>
		/// <param name="id">The node to look for</param>
		/// <returns>The row with the sought node</returns>
		public TrackNode GetNode(int id)
		{
			foreach (TrackNode node in nodes)
			{
				if (node.Id == id)
					return node;
			}
			return null;
		}
        


		/// <summary>
		/// Get/Set the nodes in the layout
		/// </summary>
		/// <remarks>Intended to be used when loading the network from file</remarks>
		public ArrayList Nodes
		{
			get
			{
				return nodes;
			}
			set
			{
				// A null assignment is ignored and the current list is kept.
				if (value == null)
					return;

				nodes = value;
			}
		}

		/// <summary>
		/// Get/Set the textboxed in the layout
		/// </summary>
		/// <remarks>Intended to be used when loading the network from file</remarks>
		public ArrayList TextBoxes
		{
			get
			{
				return textboxes;
			}
			set
			{
				if (value == null)
					return;

				textboxes = value;
			}
		}


		/// <summary>
		/// Get/Set the max Id of the nodes in the layout
		/// </summary>
		/// <remarks>Intended to be used when loading the network from file</remarks>
		public int MaxNodeId
		{
			get
			{
				if (maxNodeId > 0)
					return maxNodeId;
				else
				{
					int id = 0;
					foreach (Node n in nodes)
						if (n.Id > id)
							id = n.Id;

					maxNodeId = id;
					return maxNodeId;
				}
			}
			set
			{
				maxNodeId = value;
			}
		}



		/// <summary>
		/// Get/Set the tracks in the layout
		/// </summary>
		/// <remarks>Intended to be used when loading the network from file</remarks>
		public ArrayList Tracks
		{
			get
			{
				return tracks;
			}
			set
			{
				if (value == null)
					return;

				tracks = value;
			}
		}

		/// <summary>
		/// Reset all points et al
		/// </summary>
		public void ResetSwitches()
		{
			// Every switch returns to its default position and is unlocked.
			foreach (Node n in Nodes)
			{
				if (n is SwitchNode)
					((SwitchNode)n).Reset();					
			}
		}

		private int maxNodeId = 0;

	}

	/// <summary>
	/// Track position
	/// </summary>
	[Serializable]
	public class TrackPosition
	{
		private double offset;
		private Track currentTrack;

		/// <summary>
		/// Retrieve offset value
		/// </summary>
		public double Offset
		{
			get
			{
				return offset;
			}
			set
			{
				offset = value;
			}
		}

		/// <summary>
		/// Resets offset to middle of current track
		/// </summary>
		public void Reset()
		{
			// No change when there is no current track.
			if (currentTrack != null)
				offset = currentTrack.Length / 2;
		}

		public Track CurrentTrack
		{
			get
			{
				return currentTrack;
			}
			set
			{
				currentTrack = value;
			}
		}



	}
}
