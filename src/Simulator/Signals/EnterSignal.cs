/*
 * Models the signal at the edge of the layout, where trains enter and leave it. Each instance
 * keeps a TrainQueue of departures and exposes the next one through TrainToLeave, which is held
 * back for 45 s after each departure. routeState moves from NoRoute to RouteIn or RouteOut in
 * SetRoute and returns to NoRoute in ClearRoute and Leave. Enter records a train's arrival, reads
 * its timetable and queues it at the next enter signal, no sooner than 3 minutes ahead. Update,
 * run on each simulation step, raises a waiting alert, may request automatic routes, and lets a
 * train leave once its exit route has stood for 30 s.
 */
namespace Simulator.Signals
{
    using System;
    using System.Collections;
    using System.Drawing;
    using Simulator.Configuration;
    using Simulator.Drawing;
    using Simulator.Fonts;
    using Simulator.Railway;
    using Simulator.Trains;

    [System.Serializable]
    public class EnterSignal : Signal
    {
        private static Size bgSize = new Size(24, 23);
        protected const int ArrowWidth = 10;
        protected const int ArrowHeight = 10;

        public static Pen BackColorPen = new Pen(Color.FromArgb(70, 70, 110));
        protected static Brush fillColorPassive = Config.BackColorPen.Brush;
        protected static Brush fillColorTrainWaiting = Brushes.OrangeRed;
        protected static Brush fillColorTrainSoonReady = Config.TrainSoonReadyPen.Brush;
        protected static Brush TextColor = Brushes.Black;

        protected static Color PenColor = Color.Gray;

        /// <summary>
        /// SetRoute accepts a new route only in NoRoute, and Leave requires RouteOut.
        /// </summary>
        private EnterSignalState routeState;

        protected bool drawBorder = true;
        protected Simulation sim;
        private string direction = "";
        private string station; 
        private Configuration.TrackType trackType;

		/// <summary>
		/// Starts at the minimum DateTime, so the 45-second pause in TrainToLeave does not hold
		/// back the first departure.
		/// </summary>
		private DateTime lastDepart = new DateTime(0);
		/// <summary>
		/// Set on every SetRoute call, before the state check, and read by Update to wait 30 s
		/// before departing.
		/// </summary>
		private DateTime routeAdded = new DateTime(0);
        private Site site;
        private bool freightYard;
        private bool exitLeft = false;
        /// <summary>
        /// These two flags make each alert fire once per departure; Leave resets both.
        /// </summary>
        private bool playedSoundTrainReady=false;
        private bool playedSoundTrainSoonReady=false;

        private Simulator.Trains.TrainQueue queueOfTrains;

		/// <summary>
		/// A Direction of "n" in any case gives Site.North and anything else gives South. If
		/// Direction is null, ToLower throws; the exception is logged, and the queue and simulation
		/// are already set by then.
		/// </summary>
		public EnterSignal( NodeData data, TrackNode node,Simulation sim) : base(node, SignalledDirections.NorthAndSouth)
		{
		    try
		    {
		        this.queueOfTrains = new TrainQueue(this);

		        this.sim = sim;

		        station = data.PlaceId;
		        direction = data.Direction;

		        if (data.Direction.ToLower()=="n")
		            site = Site.North;
		        else
		            site = Site.South;
		    }
		    catch (Exception e)
		    {
		        Log.AddMessage(e);
		    }
		}

        public string StationSign
        {
            get { return station; }
            set { station = value; }
        }

        /// <summary>
        /// If the base signal has no train, this falls back to the train that is next in line to
        /// depart.
        /// </summary>
        public override Train AssociatedTrain
        {
            get 
            {
                Train t = base.AssociatedTrain;
                if (t != null)
                    return t;
                else
                {
                    if (TrainToLeave != null)
                        return TrainToLeave.TrainObject;

                    return null;
                }
            }
        }

        public bool FreightYard
        {
            get { return freightYard; }
            set { freightYard = value; }
        }

        public Site MySite
        {
            get { return this.site; }
        }

        public ArrayList GetAllDepartures()
        {
            return queueOfTrains.GetAllDepartures();
        }

        public EnterSignalState RouteState
        {
            get { return this.routeState; }
        }

        /// <summary>
        /// A route whose Dest is not this signal is an exit route and needs a queued train. A wrong
        /// state or a missing train is logged, and base.SetRoute is then not called, so no route is
        /// set.
        /// </summary>
        public override void SetRoute(TrainRoute r, bool north)
        {
            try
            {
				routeAdded = sim.Time;

                if (routeState != EnterSignalState.NoRoute)
                    throw new System.Exception("Fel tillstånd "+routeState);

                if (r.Dest != this) // tåg ska ut, hitta TrainToLeave
                {
                    if (TrainToLeave == null || TrainToLeave.TrainObject == null)
                        throw new System.Exception("FEL: finns inget tåg som ska avgå");

                    Log.AddMessage("Exit route for " + TrainToLeave.TrainObject.NumberStr + " at " + station);
                  
                    routeState = EnterSignalState.RouteOut;
                } else
                    routeState = EnterSignalState.RouteIn;

                base.SetRoute(r, north);
            }
            catch (Exception e)
            {
                Log.AddMessage("Exception: " + e.Message+"  "+e.StackTrace);
            }
        }

        public Configuration.TrackType TrackType
        {
            get { return this.trackType; }
            set { trackType = value; }
        }

        public void AddDeparture(TrainDeparture td)
        {
            this.queueOfTrains.Insert(td);
        }

        public string InfoString
        {
            get { return station; }
        }

        public int CountDepartures()
        {
            return this.queueOfTrains.Length();
        }

        /// <summary>
        /// Returns null until sim.Time is more than 45 s past lastDepart; a departure at 10:00:00
        /// makes this null up to and including 10:00:45. After that it gives the routed train's
        /// departure if a route exists, otherwise the earliest queued departure.
        /// </summary>
        public TrainDeparture TrainToLeave
        {
            get
            {
                try
                {
                    // paus efter senaste avgång
					if (sim.Time > lastDepart.AddSeconds(45))
                    {
                        if (IsInRoute())
                            return queueOfTrains.GetDeparture(GetRoute().TrainObject);
                        else
                            return queueOfTrains.GetMin();
                    }
                }
                catch
                {
					Log.AddMessage("Error");
                    return null;
                }
                return null;
            }
        }

        // train går in i banan
        public void Enter(Train train)
        {

            try
            {

                // Arrival is stamped under both the alias and the station sign, because timetables
                // may use either name.
                train.Timetable.SetArr(this.Alias, sim.Time);
                train.Timetable.SetArr(this.station, sim.Time);

                // Clears any route here before the timetable checks; a train that has finished
                // stops here without being queued anywhere.
                this.ClearRoute();

                // tåget framme?
                if (train.Timetable.IsEndStation(this.Alias)
                    || train.Timetable.IsEndStation(this.station))
                    train.ReachedEndStation();

                if (train.HasFinished())
                {
                    return;
                }

                // kolla var tåget har att göra
                TimetableRow ttr = train.Timetable.GetDepFrom(this.StationSign);

                // hitta nästa
                if (ttr == null)
                    ttr = train.Timetable.GetDepAfter(this.Alias);

                // The next stop is looked up in this order: a departure from the station sign, the
                // next departure after the alias, then the next after the station sign.
                if (ttr == null)
                    ttr = train.Timetable.GetDepAfter(this.StationSign);
			
                if ( ttr != null) // nästa station?
                {
                    EnterSignal nextEnterSignal = null;
					
                    // An "RG" marker in the row's info makes the train switch engine side before
                    // it is queued.
                    if( ttr.Info.IndexOf("RG") >= 0 )
                        train.SwitchEngineSide(false);

                    // A place containing "_" is resolved directly. Otherwise a non-reversing train
                    // goes to the signal connected to this one and a reversing train stays here;
                    // if there is still no signal, the place is looked up again with the other
                    // flag.
                    if ( ttr.Place.IndexOf("_") >= 0 )
                        nextEnterSignal = sim.Layout.GetEnterSignal(ttr.Place, true);
					
                    if ( nextEnterSignal == null )
                    {
                        // enter signals is OK, but only if train has not reversed.
                        nextEnterSignal = ((!train.IsReversing()) ? sim.Layout.GetSignalConnection(this) : this);

                        if (nextEnterSignal == null)
                        {
                            // train needs to reverse
                            nextEnterSignal = sim.Layout.GetEnterSignal(ttr.Place, false);
                        }
                    }



					// The departure is never set sooner than 3 minutes from now. At 12:00, a
					// timetable time of 12:01 becomes 12:03, while 12:10 is kept.
					DateTime time = ttr.Dep;

					if (time < sim.Time.AddMinutes(3))
						time = sim.Time.AddMinutes(3);
					
                    if (nextEnterSignal != null)
                    {
                        nextEnterSignal.Enqueue(new TrainDeparture(train, time, nextEnterSignal));
                    }
                    else
                    {
                        Log.AddMessage("Incorrect signal for " + train.NumberStr );
                        // If no signal could be found, the train is queued again here to depart in
                        // 3 minutes.
                        this.Enqueue(new TrainDeparture(train, sim.Time.AddMinutes(3),this));
                    }
                }
                else
                {
                    // With no further timetable row, the train goes to the connected signal in 3
                    // minutes; if there is none, the train is marked finished.
                    EnterSignal nextEnterSignal = sim.Layout.GetSignalConnection(this);
                    if (nextEnterSignal != null)
                    {
                        nextEnterSignal.Enqueue(new TrainDeparture(train, sim.Time.AddMinutes(3), nextEnterSignal));
                    }
                    else
                    {
                        Log.AddMessage("No signal found for " + train.NumberStr );
                        train.SetFinished();
                    }
                }
            }
            catch (Exception e)
            {
                Log.AddMessage(e.Message +" "+ e.StackTrace, true);
            }
        }

        // tillstånd säger var skall tåget hamna.. 
        public override void ClearRoute() // gäller båda..
        {
            try
            {
                base.ClearRoute();
                // The base route is cleared first, and only then is the state reset to NoRoute.
                routeState = EnterSignalState.NoRoute;
            }
            catch (Exception e)
            {
                Log.AddMessage(e);
            }
        }

        // lämnar banan..
		protected void Leave(Train train)
		{
			try
			{
				// The departure is stamped under the alias, and also under the station sign unless
				// "VP" appears in the alias after its first character. An alias starting with "VP"
				// still gets both.
				train.Timetable.SetDep(this.Alias, sim.Time);
				if (this.Alias.IndexOf("VP")>0==false)
					train.Timetable.SetDep(this.station, sim.Time);

				// The timetable writes above have already happened when this state check runs.
				if ( routeState != EnterSignalState.RouteOut)
					throw new Exception("Fel state: "+routeState);

				routeState = EnterSignalState.NoRoute;

				train.SetEnterSignal(null);
				this.queueOfTrains.Remove(train);
				this.ClearRoute();

				// Starts the 45-second pause during which TrainToLeave returns null.
				lastDepart = sim.Time;

				this.playedSoundTrainReady = false;
				this.playedSoundTrainSoonReady = false;
			}
				catch (Exception e)
			{
				Log.AddMessage(e.Message + " " + e.StackTrace, true);
			}
		}

        /// <summary>
        /// True once time has reached the next departure's scheduled time; with no departure, or on
        /// an error, it is false.
        /// </summary>
        protected bool MayDepart(DateTime time)
        {
            bool may = false;
            try
            {
                TrainDeparture tr = this.TrainToLeave;
                if (tr != null)
                {
                    if (time >= tr.Time)
                        may = true;
                }
            }
            catch (Exception e)
            {
                Log.AddMessage(e);
            }
            return may;
        }

        protected bool MayDepart()
        {
            return MayDepart(sim.Time);
        }

        // här kollar vi om tåget redan borde stå i stationen
        protected bool ShouldDepart()
        {
            // True when the next departure is more than one minute overdue: a train due at 12:00
            // qualifies only after 12:01.
            bool should = false;
            if (this.TrainToLeave != null
                && this.TrainToLeave.Time.AddMinutes(1) < sim.Time)
                should = true;
            return should;
        }

        protected bool ShouldDepartSoon()
        {
            // Also true for departures already overdue, since any time earlier than now plus 6
            // minutes qualifies.
            bool should = false;
            if (this.TrainToLeave != null
                && this.TrainToLeave.Time < sim.Time.AddMinutes(6))
                should = true;
            return should;
        }

        /// <summary>
        /// Runs only when Config.AutomatBorder is set and this signal has no route. It looks at the
        /// node at the far end of the first link, which must carry a BorderSignal and a line track,
        /// with the connecting track free. An overdue train at one of the listed station signs gets
        /// an automatic exit route if that node is free. A route that ends at the border signal,
        /// once its train accepts the exit, gets an automatic route on to this signal.
        /// </summary>
        private void CheckRoutes()
        {
            // om vägen är upptagen så ska vi inte göra något..
            if (!Config.AutomatBorder)
                return;

            if (IsInRoute())
                return;

            // Indexes the first link directly, so a node with no links throws, and Update logs the
            // exception.
            Track t = (Track)this.Node.Links[0];
            if (t == null)
                return;

            TrackNode n = (TrackNode)t.GetOtherNode(this.Node);

            LineTrack lt = n.GetLineTrackToMe();

            if (!(t.IsFree() && n.MySignal is BorderSignal) || lt == null)
                return;

            if (this.ShouldDepart())
            {
                if (n.Route == null && lt.IsFree())
                {
                    string stationSign = this.station.ToUpper();
                    if (stationSign == "K" || stationSign == "SK" || stationSign == "FV" || stationSign == "ÖR")
                    {
                        this.TrainToLeave.TrainObject.AddAutoRoute(this,n.MySignal);
                    }
                }
            }

            if (n.Route != null && n.Route.Dest == n.MySignal)
            {
                // we wanna leave..
                if (n.Route.TrainObject.IsExitOK(this))
                {
                    n.Route.TrainObject.AddAutoRoute(n.MySignal, this);
                }
            }
        }

        public override void Update()
        {
            try
            {
                // Base update and automatic routing run before the alerts, so a route created here
                // already suppresses this tick's waiting alert.
                base.Update();

                this.CheckRoutes();

                if (!IsInRoute() && TrainToLeave != null) // has route?
                {
                    if (ShouldDepart())
                    {
                        if (!playedSoundTrainReady)
                        {
                            Train t = TrainToLeave.TrainObject;
                            playedSoundTrainReady = true;

                            sim.AddGuiMessage(new MessageHandler.Message(t.TypeAndNumberStr + " väntar vid utfart i " + station, null));

                            Config.SoundBeep.Play();
                        }
                    }
                    else
                    {
                        if (ShouldDepartSoon())
                        {
                            if (!playedSoundTrainSoonReady)
                            {
                                playedSoundTrainSoonReady = true;
                            }
                        }
                    }
                }

                // Nothing more happens until the scheduled departure time has been reached.
                if (!MayDepart())
                    return;

                Train train = this.TrainToLeave.TrainObject;

				// The train leaves only under an exit route that has stood for at least 30 s: a
				// route set at 12:05:10 releases the train on the first update at or after
				// 12:05:40. Leave is called before StartFromSignal, so the queue and route are
				// cleared first.
				if (this.routeState == EnterSignalState.RouteOut && train != null) 
				{
                    // om routen är satt längre än 30 sekunder och tåget redan ska ut
					if (sim.Time >= routeAdded.AddSeconds(30) )
					{
						Leave(train);
						train.StartFromSignal(this);
					}
				}
            }
            catch (Exception e)
            {
                Log.AddMessage(e.Message + " " + e.StackTrace, true);
            }
		}

		public override bool MayCancel
		{
			get
			{
				return true;
			}
		}

		protected void drawBackground(Graphics g, Point offs)
		{
			Point p = Node.GetScreenPoint(offs);

			p.X -= bgSize.Width / 2;
			p.Y -= bgSize.Height / 2;

			Rectangle rect = new Rectangle(p, bgSize);
			g.FillRectangle(Config.BackColorPen.Brush, rect);
		}
        /// <summary>
        /// Picks the marker colour: the track default (gray in the overview), green while a route
        /// is set. Otherwise, with a departure due within 6 minutes, it uses the waiting pen if the
        /// train is over a minute late, or else the soon-ready pen. These colours apply only while
        /// sim.BlinkLight is on, so the marker blinks against the default.
        /// </summary>
        public Pen GetPen(Boolean overview)
		{
			Pen p = new Pen(Config.TrackColorDefault);
            if (overview)
                p = new Pen(Color.Gray);
			try
			{
				if (GetRoute() != null)
					p = Config.SignalGreen;
            
                else
					if (TrainToLeave != null)
					{
                        if (ShouldDepartSoon())
                        {
														
                            if (sim.BlinkLight  )
                            {
                                if (ShouldDepart()) // train should leave
                                {
                                    p = Config.TrainWaitingPen;
                                }
                                else 
                                {
                                    if (sim.BlinkLight || ShouldDepartSoon())
                                        p = Config.TrainSoonReadyPen;
                                }
                            }
                        }
					}
			}
			catch (Exception e)
			{
				Log.AddMessage(e);
			}
			return p;
		}

        public override Simulator.Drawing.Sprite GetSprite()
        {
            return null;
        }

		protected bool IsExitLeft()
		{
			return exitLeft;
		}

        /// <summary>
        /// Flags an enter signal whose station sign or alias is empty.
        /// </summary>
        public virtual bool HasError()
        {
            return (this.station == "" || this.Alias == "");
        }

        /// <summary>
        /// Draws an 18 px filled circle in the GetPen colour with a yellow label 22 px above it.
        /// The label is the alias text after its first "_" when that underscore is not at the start
        /// and something follows it. A departure due within 90 minutes is shown in orange, 28 px to
        /// the left or right depending on whether this node is the South end of its first link.
        /// </summary>
        public override void  Draw(Graphics g, Point offs)
		{
            Pen p = GetPen(false);

            Point pnt = this.Node.GetScreenPoint(offs);

            int dia = 9;
            Rectangle rect = new Rectangle(pnt.X - dia, pnt.Y - dia, dia * 2, dia * 2);
            g.FillEllipse(p.Brush, rect);
            g.DrawEllipse(Pens.Black, rect);

            Font my_font = FontManager.CreateFont(9, FontStyle.Bold);
            StringFormat my_string_format = new StringFormat();
            my_string_format.Alignment = StringAlignment.Center;

            Brush brush = Brushes.Yellow;
            pnt = this.Node.GetScreenPoint(offs);
            pnt.Y -= 22;

            string s = Alias;
            int ind = Alias.IndexOf("_");
            if (ind > 0 && Alias.Length > ind + 1)
                s = Alias.Substring(ind + 1);

            g.DrawString(s,
                my_font,
                brush,
                pnt,
                my_string_format);

           // show next departure
			TrainDeparture td = this.queueOfTrains.GetMin();

			if (td != null && td.Time < sim.Time.AddMinutes(90.0) )
			{
				String s2 = Environment.NewLine + td.Time.ToString("HH:mm");
				if ( ((Link)Node.Links[0]).South != this.Node )
					pnt.X -= 28;
				else
					pnt.X += 28;

				Brush brush2 = Brushes.Orange;
				g.DrawString(s2,
					my_font,
					brush2,
					pnt,
					my_string_format);
			}
			my_font.Dispose();
			my_string_format.Dispose();

			if ( HasError() )
			{
				Point p1 = Node.GetScreenPoint(offs);
				p1.X -= 15;
				p1.Y -= 15;
				g.DrawEllipse(Pens.Coral, new Rectangle(p1, new Size(30,30)));
			}
		}

        /// <summary>
        /// Uses a 7x7 circle in the overview, with the extra pixel keeping it centred on the point.
        /// </summary>
        public override void DrawOverview(Graphics g, Point offs)
        {
            Pen p = GetPen(true);

            Point pnt = this.Node.GetScreenPointOverview(offs);

            int dia = 3;
            Rectangle rect = new Rectangle(pnt.X - dia, pnt.Y - dia, dia * 2 + 1, dia * 2 + 1);
            g.FillEllipse(p.Brush, rect);
            g.DrawEllipse(Pens.Black, rect);
        }
        /// <summary>
        /// True when the node has exactly one link.
        /// </summary>
        public bool IsSingleSide()
        {
            return (this.Node.Links.Count == 1);
            
        }

        /// <summary>
        /// Queues the departure and points the train at this signal. It then compares whether this
        /// node is the South end of its first link with the train's StartNorth; when the two agree
        /// it returns, otherwise it logs a message.
        /// </summary>
        public void Enqueue(TrainDeparture td)
        {
            queueOfTrains.Insert(td);
            td.TrainObject.SetEnterSignal(this);

            // if train should reverse or not?
            if (((Link)Node.Links[0]).South == Node == td.TrainObject.StartNorth)
                return;

			Log.AddMessage( alias + " --> Tåg " + td.TrainObject + " måste backa ut. Fel? + " + td.TrainObject.RouteString);
        }

        public override string ToString()
        {
            return "EnterSignal "+Alias;
        }
    }
}
