/*
 * Represents a track node that is either a plain section boundary or carries a signal, buffer
 * stop, tunnel or platform marker. The data constructor maps node-type codes: MSI gives a middle
 * signal facing the parsed direction, GRS, VP and G give an enter signal, SBK, TNL and PLF choose
 * a node type, and any other code leaves a fictive node with no signal. A node with a signal hands
 * drawing and hit-testing to that signal and otherwise draws its own symbol. Route traversal
 * differs only for switch nodes.
 */
using System;
using System.Drawing;
using Simulator.Configuration;
using Simulator.Signals;


namespace Simulator.Railway
{
	/// <summary>
	/// Simple node is only a section end/start. It has a VPL id and no class information.
	/// </summary>
	[Serializable]
	public class SimpleNode : TrackNode
	{
		private SimpleNodeType type;
		private Simulation sim;
		private bool arrowNorth = true, arrowRight = true;

		public SimpleNode(int x, int y, int id, SimpleNodeType type, Simulation sim) : base(x,y,id)
		{
			this.type = type;
			this.sim = sim;
		}

		public SimpleNode(NodeData data, Simulation sim) : base(data)
		{
			this.sim = sim;
			type = SimpleNodeType.Fictive;
            // Direction defaults to south; only an exact "N" selects north, and it is used only
            // for a middle signal.
            Signal.SignalledDirections dir = Signal.SignalledDirections.South;
            if (data.Direction=="N")
                   dir = Signal.SignalledDirections.North;
            if (data.NodeType=="MSI")
            {
                mySignal = new MiddleSignal(this, dir);
            }
            if (data.NodeType=="GRS")
            {
                mySignal = new EnterSignal(data, this, sim);
            }
            if (data.NodeType=="VP" || data.NodeType=="G")
                mySignal = new EnterSignal(data, this, sim);
            // Codes are compared exactly and case-sensitively; signal codes and type codes do not
            // overlap, so a node gets at most one of them.
            if (data.NodeType=="SBK")
				type = SimpleNodeType.BufferStop;
			if (data.NodeType=="TNL")
				type = SimpleNodeType.Tunnel;
			if (data.NodeType=="PLF")
				type = SimpleNodeType.Platform;
		}

		/// <summary>
		/// Only nodes carrying a signal can be hit by a click.
		/// </summary>
		public override bool OnMe(Point scrPoint)
		{
            if (MySignal == null)
                return false;
            return base.OnMe(scrPoint);
        }

		public SimpleNodeType NodeType
		{
			get  { return type; }
			set  { type = value; }
		}

		/// <summary>
		/// Non-switch nodes use the base rule. A switch ignores the angle and returns the single
		/// link left after removing curLink, e.g. the other link of a two-link node; with more
		/// links, or none left, it returns null.
		/// </summary>
		public override Link GetNext(Link curLink)
		{
			try
			{
				if (NodeType != SimpleNodeType.Switch)
					return base.GetNext(curLink);
				
				// Else check the angle - switches are allowed to dispose the angle condition
				Link res = null;
				// The clone keeps the removal from altering the node's own link list.
				System.Collections.ArrayList a = (System.Collections.ArrayList)links.Clone();
				a.Remove(curLink);
				if (a.Count==1) // If there is an alternative
					res = (Link)a[0];
				return res;
			}
			catch(Exception ex)
			{
				Log.AddMessage(ex);
				return null;
			}
		}

		public bool ArrowNorth
		{
			get { return arrowNorth; }
		}

		public bool ArrowRight
		{
			get { return arrowRight; }
		}

		/// <summary>
		/// True when any attached track is a StationTrack marked as a stop track.
		/// </summary>
		protected bool atStopTrack()
		{
			try
			{
				bool lHaveTrack = false;
				foreach(Track t in links)
				{
					if (t is StationTrack && ((StationTrack)t).StopTrack)
					{
						lHaveTrack = true;
						break;
					}
				}
				return lHaveTrack;
			}
			catch(Exception ex)
			{
				Log.AddMessage(ex);
				return false;
			}
		}

		/// <summary>
		/// Platforms and tunnels never report an error, whatever the base check says.
		/// </summary>
		public override bool HasError()
		{
			return type != SimpleNodeType.Platform && type != SimpleNodeType.Tunnel && base.HasError ();
		}

		public override void Draw(Graphics g, Point offs)
		{
			try
			{
				// A red 30-pixel circle centred on the node marks an error.
				if (HasError())
				{
					Point p = GetScreenPoint(offs);
					p.X -= 15;
					p.Y -= 15;
					g.DrawEllipse(Pens.Red, new Rectangle(p, new Size(30, 30)));
				}
				if (MySignal != null)
				{
					MySignal.Draw(g, offs);
				}
				else
				{
					Point p = GetScreenPoint(offs);
					Pen nodePen = new Pen(Config.TrackColorDefault);
					nodePen.Width = 2;
					// A buffer stop is an 8-pixel vertical bar with short caps at both ends.
					if (type == SimpleNodeType.BufferStop)
					{
						g.DrawLine(nodePen, p.X , p.Y - 4, p.X, p.Y + 4);
						g.DrawLine(nodePen, p.X - 1, p.Y - 4, p.X + 1, p.Y - 4);
						g.DrawLine(nodePen, p.X - 1, p.Y + 4, p.X + 1, p.Y + 4);
					}
					else if (type == SimpleNodeType.Platform)
					{
						// A platform is a white rectangle one grid cell wide and half a cell high,
						// centred on the node.
						Rectangle rect = new Rectangle((int)(p.X-Node.GridSizeDetails.Width/2), 
							(int)(p.Y-Node.GridSizeDetails.Height/4), 
							(int)Node.GridSizeDetails.Width, 
							(int)(Node.GridSizeDetails.Height/2));
						g.FillRectangle(Brushes.White, rect);
						g.DrawRectangle(Pens.White, rect);
					}
					else if (type == SimpleNodeType.Tunnel)
					{
						// A tunnel mouth is a background-filled box slightly wider than a grid
						// cell, which hides the track beneath it, with bracket strokes on each
						// side flaring 2 pixels outward at top and bottom.
						Rectangle rect = new Rectangle((int)(p.X-Node.GridSizeDetails.Width/2 - 2), 
							(int)(p.Y-Node.GridSizeDetails.Height/2 + 2), 
							(int)Node.GridSizeDetails.Width + 4, 
							(int)Node.GridSizeDetails.Height - 4);
						g.FillRectangle(Config.BackColorPen.Brush, rect);
						g.DrawRectangle(Config.BackColorPen, rect);
						g.DrawLine(nodePen, rect.X - 2, rect.Y - 2, rect.X, rect.Y);
						g.DrawLine(nodePen, rect.X, rect.Y, rect.X, rect.Y + rect.Height);
						g.DrawLine(nodePen, rect.X - 2, rect.Y + rect.Height + 2, rect.X, rect.Y + rect.Height);

						g.DrawLine(nodePen, rect.X + rect.Width + 2, rect.Y - 2, rect.X + rect.Width, rect.Y);
						g.DrawLine(nodePen, rect.X + rect.Width, rect.Y, rect.X + rect.Width, rect.Y + rect.Height);
						g.DrawLine(nodePen, rect.X + rect.Width + 2, rect.Y + rect.Height + 2, rect.X + rect.Width, rect.Y + rect.Height);
					}
					nodePen.Dispose();
				}
			}
			catch(Exception ex)
			{
				Log.AddMessage(ex);
			}
		}

		public override string ToString()
		{
			return "Simple node " + Id;
		}
	}
}
