using System;
using System.Drawing;
using Simulator.Drawing;
using Simulator.Trains;
using Simulator.Railway;
using Simulator.Configuration;

namespace Simulator.Signals
{
	/// <summary>
	/// Abstract class representing a signal.
	/// </summary>
	[Serializable]
	public abstract class Signal : ISignal, IDrawable
	{
		public enum SignalledDirections
		{
			North = 0, South = 1, NorthAndSouth = 2
		}

		public enum State
		{
			Stop = 0, GoSlow = 1, Go = 2
		}
		private SignalState signalState;

		private TrackNode node;

		private TrainRoute trainRoute;

		protected bool routeNorth; //is the route associated wth this signal in the north direction

		//signalledDirections signalles if the signal gives a clear for train in the north direction,
		//in the south direction or in both directions
		public Signal.SignalledDirections signalledDirections;

		public abstract Sprite GetSprite();
		protected string alias = "";

		public Signal(TrackNode node, Signal.SignalledDirections siDir)
		{
			// node is dereferenced before the null check, so a null node throws
			// NullReferenceException rather than the ArgumentNullException below.
			alias = node.Alias;
			if ( node == null )
				throw new ArgumentNullException();

			this.node = node;
			alias = node.Alias;
			this.signalledDirections = siDir;
		}
		/// <summary>
		/// Returns whether the signal signals in north, south or both directions
		/// </summary>
		/// <returns></returns>
		public Signal.SignalledDirections GetSignalledDirections()
		{
			return signalledDirections;
		}

		/// <summary>
		/// Is it OK to proceed in the direction 'dir'?
		/// </summary>
		public bool Proceed( Train.TrainDirection dir )
		{
			try
			{
				// North maps to GoRight and South to GoLeft; Stop and Passive states never allow
				// proceeding.
				return ( dir == Train.TrainDirection.North &&
					signalState == SignalState.GoRight ) ||
					( dir == Train.TrainDirection.South &&
					signalState == SignalState.GoLeft );
			}
			catch( Exception exc )
			{
				Log.AddMessage( exc );
			}
			return false;
		}

		/// <summary>
		/// May the train running into this signal cancel the route?
		/// Usually this is only true for the last signal of the route.
		/// </summary>
		public virtual bool MayCancel
		{
			get { return false; }
		}

		/// <summary>
		/// Get name or alias of signal
		/// </summary>
		public string Alias
		{
			get { return alias; }
		}

		protected SignalState GetSignalState()
		{
			return signalState;
		}

		protected void SetSignalState( SignalState state )
		{
			signalState = state;
		}

		/// <summary>
		/// Update state of signal. Does not apply to eg. manual block signals.
		/// </summary>
		public virtual void Update()
		{
			try
			{
				// North is tested first, so with a route the direction comes only from routeNorth;
				// with no route the state is Passive.
				if ( isActiveNorth() )
				{
					if ( showProceedNorth() )
						signalState = SignalState.GoRight;
					else
						signalState = SignalState.StopRight;
				}
				else if ( isActiveSouth() )
				{
					if ( showProceedSouth() )
						signalState = SignalState.GoLeft;
					else
						signalState = SignalState.StopLeft;
				}
				else
					signalState = SignalState.Passive;
			}
			catch( Exception exc )
			{
				Log.AddMessage( exc );
			}
		}

		public TrainRoute GetRoute()
		{
			return trainRoute;
		}

		public virtual void SetRoute( TrainRoute route, bool north )
		{
			trainRoute = route;
			routeNorth = north;
		}

		public bool IsInRoute()
		{
			return trainRoute != null;
		}

		public virtual void ClearRoute()
		{
			trainRoute = null;
		}

		public TrackNode Node
		{
			get { return node; }
		}

		public virtual Train AssociatedTrain
		{
			get
			{
				if( trainRoute != null )
					return trainRoute.TrainObject;

				// With no route, a North-signalling signal reads the train on its south track and
				// any other signal reads the north track, which is where an approaching train
				// would stand.
				Track t = 
					(signalledDirections == SignalledDirections.North) 
					? node.GetSouthTrack() 
					: node.GetNorthTrack();
				return t == null ? null : t.GetTrain();
			}
		}

		protected virtual bool showProceedNorth()
		{
			bool bShow = false;
			try
			{
				if( trainRoute != null )
				{
					if( routeNorth )
					{
						Track t = node.GetNorthTrack();
						if( t!= null )
						{
							// Proceed needs a free track ahead, and this signal must not be the
							// destination of the node's route, so a route's end signal shows stop;
							// node.Route must not be null here.
							if( !t.IsOccupied() )
								if( node.Route.Dest != this )
									bShow = true;
						}
						// With no track beyond, only an EnterSignal may show proceed.
						if( t == null )
						{
							if ( this is EnterSignal )
								bShow = true;
						}
					}
				}
			}
			catch( Exception exc )
			{
				Log.AddMessage( exc );
			}
			return bShow;
		}

		protected virtual bool isActiveNorth()
		{
			// Reads the track to simulate reading track circuit.
			node.GetNorthTrack();
			return trainRoute != null && routeNorth;
		}

		protected virtual bool isActiveSouth()
		{
			// Reads the track to simulate reading track circuit.
			node.GetSouthTrack();
			return trainRoute != null && ! routeNorth;
		}

		protected virtual bool showProceedSouth()
		{
			bool bShow = false;
			try
			{
				if( trainRoute != null )
				{
					if( !routeNorth )
					{
						Track t = node.GetSouthTrack();
						if( t!= null )
						{
							if( !t.IsOccupied() )
								if( node.Route.Dest != this )
									bShow = true;
						}
						if( t == null )
						{
							if ( this is EnterSignal )
								bShow = true;
						}
					

					}
				}
			}
			catch( Exception exc )
			{
				Log.AddMessage( exc );
			}
			return bShow;
		}

		/// <summary>
		/// Does this signal signal to a train following the associated route when
		/// the route is set. A signal that signals in north and south direction always
		/// returns true. A signal that signals in only one direction returns true
		/// when the route is set in that direction, else false.
		/// </summary>
		/// <returns>false if the route belonging to this signal is not active</returns>
		public bool SignallsInRouteDirection()
		{
			bool b;
			if(trainRoute != null)
			{
				// A two-way signal suits any route direction; a one-way signal only suits a route
				// in its own direction.
				if(((signalledDirections == SignalledDirections.NorthAndSouth)) 
					|| (((signalledDirections == Signal.SignalledDirections.North) && (routeNorth == true)))
					|| (((signalledDirections == Signal.SignalledDirections.South) && (routeNorth == false))))
					b = true;
				else
					b = false;
			}
			else
				b = false;
			return b;
		}
		public virtual void Draw( Graphics g, Point offs )
		{
			try
			{
				Sprite sprite = GetSprite();

				Point gp = node.GetScreenPoint( offs );
				// Block signals first paint a 1 by 4 pixel strip of background at the node point,
				// even when no sprite is drawn.
				if ( this is BlockSignal )
					g.FillRectangle( Config.BackColorPen.Brush, gp.X, gp.Y - 2, 1, 4 );

				if ( sprite == null )
					return ;

				// The old sprite area is painted over with background before the new sprite is
				// drawn, so a change of aspect leaves no trace.
				sprite.Clear( g, offs, Config.BackColorPen.Brush); //this part draws the white to cover previous drawn sprite
					sprite.Draw( g, offs);
			}
			catch( Exception exc )
			{
				Log.AddMessage( exc );
			}
		}

		public virtual void DrawOverview( Graphics g, Point offs ){}
		public bool AllowedRouteEnd(bool routeNorth)
		{
			// A one-way signal may only end a route running in its own direction; a two-way signal
			// may end either.
			if( this.signalledDirections == Signal.SignalledDirections.North && routeNorth == false )
				return false;
			else if( this.signalledDirections == Signal.SignalledDirections.South && routeNorth == true )
				return false;
			else
				return true;
		}
		public bool IsRouteNorth()
		{
			return routeNorth;
		}
	}

	/// <summary>
	/// A simple block signal indicating only 'passive' (blocked), 'gogo' or 'gostop'.
	/// </summary>
	[Serializable]
	public class BlockSignal : Signal
	{
		/// <summary>
		/// The images load once when the class is first used; a missing file makes the type
		/// initializer fail for every block signal.
		/// </summary>
		private static System.Drawing.Bitmap imagePassive  = (System.Drawing.Bitmap)System.Drawing.Image.FromFile(  Config.AppDirectory + "/sprites/blsi_passive.bmp"  );
		private static System.Drawing.Bitmap imageGoLeft   = (System.Drawing.Bitmap)System.Drawing.Image.FromFile(  Config.AppDirectory + "/sprites/blsi_go_left.bmp"  );
		private static System.Drawing.Bitmap imageGoRight  = (System.Drawing.Bitmap)System.Drawing.Image.FromFile(  Config.AppDirectory + "/sprites/blsi_go_right.bmp"  );
		private static System.Drawing.Bitmap imageStopLeft = (System.Drawing.Bitmap)System.Drawing.Image.FromFile(  Config.AppDirectory + "/sprites/blsi_stop_left.bmp"  );
		private static System.Drawing.Bitmap imageStopRight= (System.Drawing.Bitmap)System.Drawing.Image.FromFile(  Config.AppDirectory + "/sprites/blsi_stop_right.bmp"  );

		//block signal is directional, ie. it applies to only one line and signals in only
		//one direction.

		//The signaldirection by BlockDirection for the block signal Up means that the signal gives
		//clear for a train which is going from the station towards north
		//The signaldirection by BlockDirection for the block signal Down means that the signal gives
		//clear for a train which is going from the station towards south

		private BlockDirection blockDir;

		private Sprite spritePassive, spriteGoLeft, spriteStopLeft, spriteGoRight, spriteStopRight;

		public BlockSignal( TrackNode node ) : base(node,Signal.SignalledDirections.NorthAndSouth)
		{
			try
			{
				this.signalledDirections = Signal.SignalledDirections.NorthAndSouth;

				spritePassive   = new SimpleSprite( node.GetGridPoint(), imagePassive, SpriteAlign.Center );
				spriteGoLeft    = new SimpleSprite( node.GetGridPoint(), imageGoLeft, SpriteAlign.Center );
				spriteGoRight   = new SimpleSprite( node.GetGridPoint(), imageGoRight, SpriteAlign.Center );
				spriteStopLeft  = new SimpleSprite( node.GetGridPoint(), imageStopLeft, SpriteAlign.Center );
				spriteStopRight = new SimpleSprite( node.GetGridPoint(), imageStopRight, SpriteAlign.Center );
			}
			catch( Exception exc )
			{
				Log.AddMessage( exc );
			}
		}


		public override Sprite GetSprite()
		{
			// Only border signals have a visible sprite; plain block signals return null so Draw
			// shows just the background strip.
			if ( ! (this is BorderSignal) )
				return null;

			Sprite sprite;
			switch( this.GetSignalState() )
			{	
				case SignalState.GoRight:
                    sprite = spriteGoRight;
					break;

				case SignalState.GoLeft:
					sprite = spriteGoLeft;
					break;

				case SignalState.StopRight:
					sprite = spriteStopRight;
					break;

				case SignalState.StopLeft:
					sprite = spriteStopLeft;
					break;

				default:
					sprite = spritePassive;
					break;
			}

			return sprite;
		}

		protected override bool showProceedNorth()
		{
			if ( this is BorderSignal )
				return base.showProceedNorth();
			else
				return ! Node.GetNorthTrack().IsOccupied() && blockDir == BlockDirection.Up;
		}

		protected override bool showProceedSouth()
		{
			if ( this is BorderSignal )
				return base.showProceedSouth();
			else
				return ! Node.GetSouthTrack().IsOccupied() && blockDir == BlockDirection.Down;
		}

		/// <summary>
		/// Update the state of the BlockSignal class.
		/// Calls Update() from the superclass (Signal)
		/// </summary>
		public override void Update()
		{
			try
			{
				TrainRoute route = GetRoute();
				// Only when this signal ends the route is the route extended to the next signal
				// along the line.
				if( route != null && route.Dest == this )
				{
					ISignal nextSignal = null;
					Track track = null;
					if( IsRouteNorth() )
					{
						track = Node.GetNorthTrack();
						if( track != null )
							nextSignal = track.North.MySignal;
					}
					else
					{
						track = Node.GetSouthTrack();
						if( track != null )
							nextSignal = track.South.MySignal;
					}
					
					// Check for signal and free track.
					if( nextSignal != null && 
							nextSignal.Node.IsOpenForTraffic() &&
							track is LineTrack &&
							track.IsFree() )
					{
						//Check if the found signal is allowed to end a route set to this signal
						if( nextSignal.AllowedRouteEnd( IsRouteNorth() ) )
						{
							((LineTrack) track).RouteNorth = track.South == Node;
							route.Append( nextSignal );
						}
					}
				}
				// The base update runs after any extension, so the aspect reflects the extended
				// route.
				base.Update();
			}
			catch( Exception exc )
			{
				Log.AddMessage( exc );
			}
		}

		/// <summary>
		/// Sets a route on the block signal. The superclass set the route
		/// handle the setting of the direction att block signal.
		/// </summary>
		public override void SetRoute( TrainRoute route, bool north )
		{
			try
			{
				base.SetRoute(route, north);
				if( north )
					blockDir = BlockDirection.Up;
				else
					blockDir = BlockDirection.Down;
			}		
			catch( Exception exc )
			{
				Log.AddMessage( exc );
			}
		}
	}

	/// <summary>
	/// Boundry block signal for the meetning of an station track and a line track.
	/// </summary>
	[Serializable]
	public class BorderSignal : BlockSignal
	{
		//autoRoute variabel from the xml SimulationData
		private bool autoRoute;

		//used for calling sim.AutoRoutesEnabled
		private Simulation sim;


		/// <summary>
		/// Creates a boundry signal
		/// </summary>
		/// <param name="node">The node associated with the boundry signal</param>
		public BorderSignal( TrackNode node, Simulation sim ) : base( node )
		{
			this.sim = sim;
		}

		/// <summary>
		/// Called for each gametime increment to check the signal
		/// </summary>
		public override void Update()
		{			
			try
			{
				// The aspect is updated first; the auto route check comes after, using the route
				// as it now stands.
				base.Update();
				
				if(Node.Route != null && Node.Route.Dest != null)
				{
					if( Node.Route.Dest == this )
					{
						// An auto route is only tried once the line leading to this signal is
						// occupied, meaning a train is approaching.
						if( Node.GetLineTrackToMe().MyLine.IsOccupied() )
						{
							Train train = Node.Route.TrainObject;
							createAutoRoute( train );
						}
					}
				}
			}
			catch( Exception exc )
			{
				Log.AddMessage( exc );
			}
		}

		/// <summary>
		/// Sets an autoroute into the station from this boundry signal.
		/// </summary>
		private void createAutoRoute( Train train )
		{

			try
			{
				// All three must hold: auto routes on in the simulation, on for this signal, and
				// the train's own route ending here.
				if( !sim.AutoRoutesEnabled || !autoRoute || train.Route.Dest != this )
					return;		

				// The station side is whichever side of this node has a StationTrack; the walk
				// goes that way.
				bool bNorth = Node.GetNorthTrack() is StationTrack;
				//go thru the track of this junction
				TrackNode n = Node;
				TrackNode departureNode = null;
				while( n != null )
				{
					Track nextTrack = bNorth ? n.GetNorthTrack() : n.GetSouthTrack();
					// The walk stops at the first occupied or non-station track; it succeeds only
					// on reaching another border signal through free station tracks.
					if( nextTrack is StationTrack && nextTrack.IsFree() )
					{
						n = (TrackNode) nextTrack.GetOtherNode( n );
						//break and store the node if the signal is a BorderSignal
						if( n.MySignal is BorderSignal )
						{
							departureNode = n;
							break;
						}
					}
					else
						break; //break if the track is occupied or not a stationtrack
				}
				if ( departureNode == null )
					return;
				if (departureNode.MySignal == null )
					return;
				try
				{
					// A failure to set the auto route is logged without stopping the signal
					// update.
					train.AddAutoRoute( this, departureNode.MySignal );
				}
				catch( Exception ex ) //if no route was set
				{
					Log.AddMessage( ex.Message + " " + ex.StackTrace, true );
				}
			}
			catch( Exception exc )
			{
				Log.AddMessage( "Error "+exc.StackTrace);
			}
		}

		public override void Draw(Graphics g, System.Drawing.Point offs)
		{
			base.Draw (g, offs);
		}

		public bool AutoRoute
		{
			get{return autoRoute;}
			set{autoRoute = value;}
		}

		public override bool MayCancel
		{
			// Border signals are the point where an arriving train may cancel its route.
			get { return true; }
		}

	}

}
