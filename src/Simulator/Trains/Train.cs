/*
 * Models one simulated train: it draws itself on the track grid and the overview map, sets routes
 * through the interlocking, times its departures from its timetable and adds or removes game score
 * for how it is handled. Movement, speed, direction and the current track are delegated to the
 * controller, while the route holds the reserved path and the timetable holds stops, delays and
 * the end station. The field shouldStart is the shared clock value most logic works from: stops,
 * engine changes, route setting and the periodic Update all push it forward, and departure checks,
 * pen colours and phone calls compare the simulation time against it. The Timetable property must
 * be set after construction, because it sets the first start time and the engine side and because
 * many members read timetab without a null check.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using Simulator;
using Simulator.Configuration;

namespace Simulator.Trains
{
    [Serializable]
    public class Train : Simulator.Drawing.IDrawable
	{
		/// <summary>
		/// Engine side of the drawn train. None is the default field value, so a train whose
		/// timetable was never set is drawn with its engine box overlapping the start of the body
		/// box.
		/// </summary>
		public enum Side      { Left = -1, None = 0, Right = 1 }
		/// <summary>
		/// Travel direction kept by the controller; North and South are compared against engineSide
		/// to decide whether the train is backing.
		/// </summary>
		public enum TrainDirection { South = -1, Undefined = 0, North = 1 }

		/// <summary>
		/// Set by ReachedEndStation when there is no next timetable, or by SetFinished. Once true,
		/// ShouldDepartAt returns false and Update removes the train when it stands still after
		/// ShouldStart.
		/// </summary>
		private bool atEndStation;
		/// <summary>
		/// Built from the train class data in the constructor; supplies the max speed, the name
		/// shown in the info text and whether a direction change is quick.
		/// </summary>
		private TrainConsist consist;
		/// <summary>
		/// Owns the current track, speed and direction; position queries in this class read them
		/// through it and treat a null CurrentTrack as "not on the layout".
		/// </summary>
		private TrainController controller;
		/// <summary>
		/// Drawn at most once, in the constructor, and only read through MyError.
		/// </summary>
		private TrainError currentError;

		/// <summary>
		/// Right when the timetable starts north, Left otherwise, flipped by SwitchEngineSide. It
		/// sets the drawing side, the order of start signals and the reversing check.
		/// </summary>
		private Side             engineSide;

		/// <summary>
		/// Earliest time the train may leave. Every write except the one in UnblockTrain goes
		/// through the ShouldStart property, whose setter logs when a future time is set while the
		/// train is moving.
		/// </summary>
		private DateTime shouldStart		    = new DateTime(0);
		/// <summary>
		/// Entry signal the train is queued at before it is placed on a track; set and cleared from
		/// outside, and used as the start position when the train has no route.
		/// </summary>
		private Simulator.Signals.EnterSignal enterSignal;
		/// <summary>
		/// Shared by all trains and created once in the static constructor, together with
		/// stringFormat.
		/// </summary>
		private static Font myFont = null;
		private TrainRoute route;
        private Simulation sim;
		/// <summary>
		/// Centers text both ways, so DrawNumber's string is centered on the unshifted track
		/// center.
		/// </summary>
		private static StringFormat stringFormat;
		/// <summary>
		/// Read without null checks by most members, so it must be assigned through the Timetable
		/// property before they are called.
		/// </summary>
		private TrainTimetable timetab;

        /// <summary>
        /// Hit test that matches only the exact grid center of the current track, with no
        /// tolerance; a train without a track is never hit.
        /// </summary>
        public bool OnMe(Point p)
        {
            if (controller.CurrentTrack == null)
                return false;

            Point bp = controller.CurrentTrack.GetGridCenter();

            return p == bp;
        }

        public bool InRectangle(Rectangle rect)
        {
            // The null check short-circuits, so a train not on the layout is never inside any
            // rectangle.
            return controller.CurrentTrack != null && controller.CurrentTrack.InRectangle(rect);                
        }

        public void Draw(Graphics g, Point offs)
        {
            // Always draws the box-style picture through DrawNumber.
            DrawNumber(g, offs, true);
        }

        /// <summary>
        /// Writes the train number zero-padded to five digits, e.g. 192 becomes "00192" and a train
        /// with no timetable becomes "00000", in red without a route and signal green with one.
        /// </summary>
        public void DrawNumberClassic(Graphics g, Point offs, Simulator.Railway.Track tk)
        {
            if (tk == null)
                return;
            
            Pen p = Pens.Red;

            if (!route.Empty)
                p = Config.SignalGreen;

            tk.DrawText(g, offs, Number.ToString().PadLeft(5,'0'), false, 4, p.Brush, 0);
           
        }

        /// <summary>
        /// Draws a body box and an engine box side by side so that the pair is centered on the
        /// track center. With body 20x10, engine 6x10 and center (100,50): for Right, the body
        /// starts at 100-10-3=87 and the engine at 107, spanning 87 to 113; for Left, the body
        /// starts at 93 and the engine at 87.
        /// </summary>
        protected void DrawNumber(Graphics g, Point offs, bool classic)
        {
            // The number text is drawn centered on the original center point, not on the shifted
            // boxes.
            string s = Number.ToString().Trim();
            Point p = GetCenteredPosition(offs);
            Point pFont = p;
            Pen trainPen = GetPen(false);
            Pen enginePen = Config.EnginePen;

            Size trSize = Config.TrainSize;
            Size engSize = Config.EngineSize;

            p.X -= trSize.Width / 2;
            p.Y -= trSize.Height / 2;

            // Shifting the body by half the engine width keeps the combined body-plus-engine
            // centered; None shifts like Left.
            if (engineSide == Side.Right)
                p.X -= engSize.Width / 2;
            else
                p.X += engSize.Width / 2;

            Rectangle trainRect = new Rectangle(p, trSize);
            Point trainPos = new Point(trainRect.X, trainRect.Y);

            // With engineSide None, trainPos keeps the body's own X, so the engine box is drawn
            // over the body's left end.
            if (engineSide == Side.Left)
                trainPos.X = trainRect.X - engSize.Width;
            else if (engineSide == Side.Right)
                trainPos.X = trainRect.X + trainRect.Width;

            Rectangle engineRect = new Rectangle(trainPos, engSize);

            // The order matters: the body and engine are filled and outlined first so that the
            // number drawn last stays visible on top.
            g.FillRectangle(trainPen.Brush, trainRect);
            g.DrawRectangle(Pens.Black, trainRect);
            g.FillRectangle(enginePen.Brush, engineRect);
            g.DrawRectangle(Pens.Black, engineRect);
            g.DrawString(s, myFont, Brushes.Black, pFont, stringFormat);
            g.DrawString(s, myFont, Brushes.Black, pFont, stringFormat);
        }

        /// <summary>
        /// Draws a small triangle on the overview map that points toward the engine side, in the
        /// same colour GetPen gives the full drawing.
        /// </summary>
        public void DrawOverview(Graphics g, Point offs)
        {
            if (controller.CurrentTrack == null)
                return;

            Pen trainPen = GetPen(false);
            Point p = controller.CurrentTrack.GetCenterOverview(offs);
            int ts = 4;
            int pX = p.X;
            int pX2;
            int offsMoving;

            // With ts = 4, Right gives a tip at x+4 and a base at x-2; Left mirrors this to a tip
            // at x-4 and a base at x+2.
            if (engineSide == Side.Right)
            {
                pX2 = p.X + ts;
                offsMoving = -ts / 2;
            }
            else
            {
                pX2 = p.X - ts;
                offsMoving = ts / 2;
            }

            Point[] points = 
                new Point[3]{new Point(p.X + offsMoving, p.Y - ts), 
                            new Point(p.X + offsMoving, p.Y + ts), new Point(pX2, p.Y)};

            g.FillPolygon(trainPen.Brush, points);
            g.DrawPolygon(Pens.Black, points);
        }

        #region Properties

        public int Number
        {
            get
            {
                // Falls back to 0 when no timetable is set, which is also the number used for
                // phone calls in that state.
                return timetab == null ? 0 : timetab.Number;
            }
        }

        public string NumberStr
        {
            get
            {
                // Unlike Number, this has no null fallback and needs Timetable to be set.
                return Timetable.TrainNumberString;
            }
            
        }

        public Simulation SimulationObject
        {
            get
            {
                return sim;
            }
        }
        #endregion

        
        #region Static functions

        /// <summary>
        /// Runs once before the first Train is used, so every instance shares one bold font and one
        /// centered string format.
        /// </summary>
        static Train()
        {
            stringFormat = new StringFormat();
            myFont = Fonts.FontManager.CreateFont(Config.TrainFontSize, FontStyle.Bold);

            stringFormat.Alignment = StringAlignment.Center;
            stringFormat.LineAlignment = StringAlignment.Center;
        }

        #endregion

        #region Get info

		/// <summary>
		/// Typ- och nummerbeskrivning, exempelvis: tåg 192
		/// </summary>
        public string TypeAndNumberStr
        {
            get
            {
                // Safe to call before a timetable is set; the literal is the fallback text.
                // TrainNum and ToString both rely on this.
                return Timetable != null ? Timetable.TrainTypeAndNumberString : "tåg ?";
            }
        }

        /// <summary>
        /// Returns the time of start from the next station. Sets a message if it was 
        /// not ok.
        /// </summary>
        private DateTime ShouldStart
        {
            get
            {
                return shouldStart;
            }
            set
            {
                // The new value is always stored; the log entry only flags a start time later than
                // now that is set while the train is still moving.
                if (value > sim.Time && Speed > 0)
                    Log.AddMessage("Tåg " + Number + " stannar felaktigt");
                shouldStart = value;
            }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Any exception is logged and swallowed, so a failed construction leaves a Train whose
        /// later fields can be null.
        /// </summary>
        public Train(Simulation sim, Configuration.TrainClassData tc)
		{
			try
			{			
				consist = new TrainConsist(tc.Name, tc.MaxSpeed, tc.MaxAcc, tc.IsElectric, tc.NormalWidth, 
				    tc.PercentOverspeed, tc.Length, tc.SwitchSide);
				controller = new TrainController(this);
				// sim is assigned after the consist, controller and route are created, and before
				// the error draw, which reads sim.Game.
				this.sim = sim;
				route = new TrainRoute(this);

				// Random faults apply only to trains slower than 180 on levels above 1; the second
				// draw happens only when the first one does not give an ATC fault, so at most one
				// fault is set.
				if (consist.MaxSpeed < 180 && sim.Game.Level > 1)
				{
					if (Statistics.UniformRand(1000) > 990)
					{
						currentError = TrainError.AtcError;
					}
					else if (Statistics.UniformRand(1000) > 980)
					{
						currentError = TrainError.EngineError;
					}
				}
			}
			catch (Exception e)
			{
				Log.AddMessage(e);
			}
		}

        #endregion

        #region Route and passing methods

		/// <summary>
		/// Sätter vilken väg som tåget SKA köra
		/// </summary>
        public bool AddAutoRoute(Simulator.Signals.ISignal start, Simulator.Signals.ISignal dest)
        {
            // Route setting without dialogs or score: returns false for an empty path or any
            // exception, including the null-argument one thrown just below, which is logged
            // instead of propagated.
            try
            {
                if (dest == null || start == null)
                    throw new ArgumentNullException("Dest or start may not be null");

                ArrayList p = Simulator.Interlocking.Interlocker.ShortestTrainPath(
                    sim.Layout, start, dest, this);
                if (p.Count > 0)
                {
                    // The whole path is appended to any existing route, with start and dest kept
                    // for later route continuation.
                    route.Append(p, start, dest);
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                Log.AddMessage(e.Message + " " + e.StackTrace, true);
                return false;
            }
        }

        /// <summary>
        /// A null node makes dest.MySignal throw; that is caught and reported as false.
        /// </summary>
        public bool AddManualRoute(Simulator.Railway.TrackNode dest)
        {
            try
            {
                return AddManualRoute(dest.MySignal);
            }
            catch (Exception e)
            {
                Log.AddMessage(e);
                return false;
            }
        }

        /// <summary>
        /// Station signs accepted as valid exits for every train, whatever its timetable; the check
        /// upper-cases the sign first.
        /// </summary>
        private readonly ArrayList OkCodes = new ArrayList(new string[] { "FV", "ÖR", "KS", "KIL", "HRBG" });
		/// <summary>
		/// Ger true om tåget får gå ut på det givna utfartsspåret.
		/// </summary>
        public bool IsExitOK(Simulator.Signals.EnterSignal dest)
        {
            // An exit is allowed if its sign is in OkCodes, if the alias or sign is a timetabled
            // stop, or if the alias is the end station.
            return (OkCodes.Contains(dest.StationSign.ToUpper()) || timetab.IsStop(dest.Alias) ||
                timetab.IsStop(dest.StationSign) || timetab.IsEndStation(dest.Alias));
        }

		/// <summary>
		/// Kommer försöka sätta en väg till spåret som anges. 
		/// </summary>
		/// <param name="dest">Slutspår (där tåget ska stannas vid rött)</param>
		/// <returns>
		/// True om det gick bra annars false
		/// </returns>
        public bool AddManualRoute(Simulator.Signals.ISignal dest)
        {
            // Sets a route from user input. Checks run in this order, each able to end the call:
            // end station reached, destination already in a route (-1), exit not allowed (user
            // choice of -10 and go on, or -2 and stop), no path, border exit at end station,
            // unwanted reversal, and backing out across a border. Any exception gives the generic
            // bad-route dialog and false.
            try
            {
                #region Initial checks
                if (dest == null)
                    throw new ArgumentNullException("Dest may not be null");

                if (route == null)
                    throw new NullReferenceException("Route is null");

                // Tåget har begärt på telefon
                if (sim.Phone.IsCall(this.Number))
                    sim.Phone.HangUp(this.Number);

                // Reached only after any pending phone call from this train has been ended, so the
                // call is dropped even when the request is refused.
                if (HasFinished())
                {
                    MessageBox.Show("Tåget befinner sig på sin slutstation");
                    return false;
                }

                // Throws when the train has no known position; the catch at the bottom turns that
                // into the generic bad-route result with no score change.
                ArrayList startSignals = GetPossibleStartSignals();

                if (route.Empty && Speed == 0)
                    controller.Speed = 0;
                #endregion

                #region Check route in route
                // Asking for a destination that already lies in a route costs one point and is
                // rejected.
                if (dest.IsInRoute())
                {
                    sim.Game.UpdateScore(-1);
                    showBadRouteMessage();
                    return false;
                }
                #endregion

                #region Check routes ending in stations
                // Only enter signals (station exits) are checked against the timetable; ordinary
                // signals skip this.
                if ((dest is Simulator.Signals.EnterSignal) && ! IsExitOK(dest as Simulator.Signals.EnterSignal))
                {
                    if (MessageBox.Show("Felaktig utfart för tåg. Lägg tågväg ändå (ger 10 minuspoäng)?",
                        "Felaktig utfart", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
                    {
                        sim.Game.UpdateScore(-10);
                        sim.AddToMessageHistory("Fel väg för " + timetab.TrainTypeAndNumberString + ", -10 poäng");
                    }
                    else
                    {
                        sim.Game.UpdateScore(-2);
                        return false;
                    }
                }
                #endregion


                ArrayList dijkstraPath = new ArrayList();
                Simulator.Signals.ISignal start = null;
                
                #region Find a path and add the route if OK

                // Start signals are tried in order and the first one that gives a non-empty path
                // wins; for a train standing on a track, the signal on the engine side is tried
                // first.
                foreach (Simulator.Signals.ISignal s in startSignals)
                {
                    dijkstraPath = Simulator.Interlocking.Interlocker.ShortestTrainPath(sim.Layout, s, dest, this);

                    if (dijkstraPath.Count > 0)
                    {
                        start = s;
                        break;
                    }
                }

                if (dijkstraPath.Count == 0)
                    Log.AddMessage("Dijkstrapath empty");

                // At least two nodes are needed to find the first track below; an empty or
                // single-node path falls through to the bad-route branch.
                if (dijkstraPath.Count > 1)
                {
                    #region Get the station track numbers
                    Simulator.Interlocking.Interlocker.GetStationTracks(dijkstraPath);
                    #endregion

					#region Determine if the train is a borderline train (leaves the map)
					// The path counts as leaving the map if any of its nodes carries a border
					// signal.
					bool isBorderTrain = false;

					foreach (Simulator.Railway.TrackNode n in dijkstraPath)
					{
						if (n.MySignal is Simulator.Signals.BorderSignal)
							isBorderTrain = true;
					}

					if (isBorderTrain && atEndStation)
					{
						showBadRouteMessage("Tåget befinner sig på sin slutstation (\"försvinner\" automatiskt).");
						return false;
					}
					#endregion

                    #region Reverse train ?

                    // The first two nodes of the path give the first track and so the direction
                    // the route starts in.
                    Simulator.Railway.TrackNode s0 = (Simulator.Railway.TrackNode)dijkstraPath[0];
                    Simulator.Railway.TrackNode s1 = (Simulator.Railway.TrackNode)dijkstraPath[1];
                    Simulator.Railway.Track am = s0.GetTrackTo(s1);
                    // isSouth means the path leaves from the south end of its first track, i.e.
                    // runs north. This disagreeing with an engine on the right means the train
                    // would run away from its engine. The check applies only to a train without a
                    // route that is not starting from an enter signal.
                    bool isSouth = (s0 == am.South);
                    bool backing = false;

                    if (isSouth != (engineSide == Side.Right) && !(s0.MySignal is Simulator.Signals.EnterSignal) && this.route.Empty)
                    {
                        // For a route inside the map the user decides: No aborts without a
                        // penalty, Yes goes on as a normal route. For a border route, backing is
                        // scored -3 here and then rejected below with another -1, so the total is
                        // -4 and no route is added.
                        if (!isBorderTrain)
                        {
                            if (MessageBox.Show("Ska tåget backas?", "Backning", MessageBoxButtons.YesNo,
                                MessageBoxIcon.Question) == DialogResult.No)
                                return false;
                        }
                        else
                        {
                            sim.Game.UpdateScore(-3);
                            backing = true;
                        }
                    }
                    #endregion

                    if (HasFinished() && isBorderTrain)
                    {
                        showBadRouteMessage("Tåget ska inte lämna stationen.");
                        sim.Game.UpdateScore(-1);
                        return false;
                    }

					#region Backing train through exit ?
					if (backing)
					{
						showBadRouteMessage("Tåg får inte backa förbi en utfartssignal");
						sim.Game.UpdateScore(-1);
						return false;
					}
					#endregion

                    // After appending, routeAdded gives a stopped train its direction. The
                    // following lines push a stopped train's start time to at least 30 seconds
                    // from now, so a correctly routed train does not leave at once.
                    route.Append(dijkstraPath, start, dest);
                    this.routeAdded();

                    // We have given a correct route to a train stopped. Wait for the train!
                    if (this.Speed == 0 && ShouldStart < sim.Time.AddSeconds(30))
                        ShouldStart = sim.Time.AddSeconds(30);

                    return true;
                }
                else
                {
                    Log.AddMessage("Bad route");
                    showBadRouteMessage();
                    return false;
                }
                #endregion
            }
            catch (Exception e)
            {
                // Logged with the stack trace; the user sees the generic message with no reason.
                Log.AddMessage(e.Message + " " + e.StackTrace, true);
                showBadRouteMessage();
                return false;
            }
        }

        /// <summary>
        /// Throws a plain Exception with no message when the train is not on a track; callers that
        /// cannot rule that out should use GetCenteredPosition or GetScreenPosition.
        /// </summary>
        public Point GetCenter()
        {
            if (controller.CurrentTrack == null)
                throw new Exception();
            return controller.CurrentTrack.GetCenter(new Point(0, 0));
        }

        /// <summary>
        /// Fallback chain: the current track's center, else the enter signal node's screen point,
        /// else the origin; errors are logged and also give the origin.
        /// </summary>
        public Point GetCenteredPosition(Point offs)
        {
            try
            {
                if (controller.CurrentTrack != null)
                    return controller.CurrentTrack.GetCenter(offs);
                else
                    return enterSignal == null ? new Point() : enterSignal.Node.GetScreenPoint(offs);
            }
            catch (Exception e)
            {
                Log.AddMessage(e);
                return new Point(0, 0);
            }
        }

        /// <summary>
        /// Returns null both when the train is off the layout and when reading the track throws.
        /// </summary>
        public Simulator.Railway.Track GetCurrentTrack()
        {
            try
            {
                return controller.CurrentTrack;
            }
            catch (Exception e)
            {
                Log.AddMessage(e);
                return null;
            }
        }

        public Simulator.Signals.EnterSignal GetEnterSignal()
        {
            return enterSignal;
        }

        /// <summary>
        /// Lets a train waiting at a station leave now: the start time is set to the current time
        /// directly on the field, the stop at that station is reset in the timetable, and one point
        /// is taken. Nothing happens on other tracks or when the train may already leave.
        /// </summary>
        public void UnblockTrain()
        {
            try
            {
                // Stations
                if ((controller.CurrentTrack is Simulator.Railway.StationTrack) && shouldStart > sim.Time)
                {
                    shouldStart = sim.Time;
                    timetab.ResetStop((controller.CurrentTrack as
                        Simulator.Railway.StationTrack).StationName);
                    sim.Game.UpdateScore(-1);
                }

            }
            catch (Exception e)
            {
                Log.AddMessage(e);
            }
        }

        /// <summary>
        /// Builds the multi-line info text: timetable info, any fault warning and a delay note on
        /// the first line, then the route and the consist name. If any step throws, the text built
        /// so far is returned.
        /// </summary>
        public string GetInfoString()
        {
            string s = "";
            try
            {
                s += timetab.InfoText;
                #region Error info
                if (MyError != TrainError.None)
                {
                    s += "  ";
                    if (MyError == TrainError.AtcError)
                        s += "OBS! ATC-fel (max 80 km/h)";
                    else if (MyError == TrainError.EngineError)
                        s += "OBS! Lokfel (begränsad hastighet)";
                }
                #endregion

                #region Delay info
                // Delays of more than five minutes are shown, cut down to whole minutes, so 7.9
                // minutes shows as 7.
                if (timetab.DelayIn.TotalMinutes > 5)
                {
					s += "    (försening från start=" + ((int)timetab.DelayIn.TotalMinutes) + " min.)";
                }
                #endregion

                s += Environment.NewLine;
                s += RouteString;
                s += Environment.NewLine;
                s += Environment.NewLine;
                s += "Anm: " + consist.Name;
            }
            catch (Exception e)
            {
                Log.AddMessage(e);
            }

            return s;
        }

        /// <summary>
        /// Chooses the train colour. With a route: green when moving, else "soon ready" when
        /// departure is due within six minutes, else default. Without a route: "waiting" once the
        /// start time is more than limit minutes past, else "soon ready" if due, else default. When
        /// blinking is asked for and the blink light is off, the default pen is used.
        /// </summary>
        protected Pen GetPen(bool blink)
        {
            Pen pen = Config.TrainDefaultPen;
            // Passenger trains count as waiting after 1 minute past ShouldStart, others after 35;
            // a freight train due at 10:00 turns to the waiting colour only after 10:35.
            int limit = 1;
        
            if (!this.PassengerTrain)
                limit = 35;

            try
            {
                if (!route.Empty)
                {
                    if (Speed == 0)
                    {
                        if (this.ShouldDepartSoon)
                            pen = Config.TrainSoonReadyPen;
                    }
                    else
                    {
                        pen = Config.SignalGreen;
                    }
                }
                else if (!(blink && !sim.BlinkLight))
                {
                    if (sim.Time > ShouldStart.AddMinutes(limit))
                        pen = Config.TrainWaitingPen;
                    else if (this.ShouldDepartSoon)
                        pen = Config.TrainSoonReadyPen;
                }
            }
            catch (Exception e)
            {
                Log.AddMessage(e);
            }


            return pen;
        }

		/// <summary>
		/// Returns an ordered list of relevant signals where the current route of 
		/// the train can start from. If the returned list has a length greater than 
		/// one the second signal is on the other side of the track relative to the first.
		/// 
		/// If the train has a route set the only possible signal is the destination of that
		/// route so the returned arraylist will have length 1
		/// 
		/// Otherwise the enter signal or, if the train is running, the signals on 
		/// either side of the train will be returned.
		/// </summary>
        private ArrayList GetPossibleStartSignals()
        {
            ArrayList signals = new ArrayList();
            try
            {
                if (!route.Empty)
                {
                    if (route.Dest != null)
                        signals.Add(route.Dest);
                }
                else if (enterSignal != null)
                {
                    signals.Add(enterSignal);
                }
                else if (controller.CurrentTrack != null)
                {
                    Simulator.Signals.ISignal south = controller.CurrentTrack.South.MySignal;
                    Simulator.Signals.ISignal north = controller.CurrentTrack.North.MySignal;

                    if (north != null)
                        signals.Add(north);
                    if (south != null)
                        signals.Add(south);

                    // Signals were added north first; an engine on the left puts the south signal
                    // first, so the engine-side signal always leads the list.
                    if (engineSide == Side.Left)
                        signals.Reverse();
                }

                if (signals.Count == 0)
                    throw new Exception("Unknown start position");
            }
            catch (Exception e)
            {
                Log.AddMessage(e);
                // The exception is logged here and rethrown, so AddManualRoute's catch reports the
                // failure.
                throw;
            }

            return signals;
        }
        
        /// <summary>
        /// Unlike GetCenteredPosition, the enter signal is checked before the current track, and
        /// the node's own center is used instead of a screen point with an offset.
        /// </summary>
        public Point GetScreenPosition()
        {
            try
            {
                if (enterSignal != null)
                    return enterSignal.Node.GetCenter();

                if (controller.CurrentTrack != null)
                    return controller.CurrentTrack.GetCenter();
            }
            catch (Exception e)
            {
                Log.AddMessage(e);
            }

            return new Point(0, 0);
        }

        public bool HasFinished()
        {
            return atEndStation;
        }

        /// <summary>
        /// True when the signal sits at either end of the current track; false when the train is
        /// off the layout.
        /// </summary>
        public bool IsAt(Simulator.Signals.ISignal s)
        {
            try
            {
                return controller.CurrentTrack != null && (controller.CurrentTrack.South.MySignal == s ||
                    controller.CurrentTrack.North.MySignal == s);
            }
            catch (Exception e)
            {
                Log.AddMessage(e);
                return false;
            }
        }

        /// <summary>
        /// A stopped train never counts as reversing; a moving one does when it heads south with
        /// its engine on the right or north with its engine on the left.
        /// </summary>
        public bool IsReversing()
        {
            return Speed > 0 && ((controller.Direction == TrainDirection.South && engineSide == Side.Right)
                || (controller.Direction == TrainDirection.North && engineSide == Side.Left));
        }

        /// <summary>
        /// Passenger trains may leave only from ShouldStart on; other trains three minutes earlier,
        /// so with ShouldStart 10:00 a freight train may leave at 09:57.
        /// </summary>
        private bool MayDepartAt(DateTime time)
        {
            return this.PassengerTrain
                ? time >= ShouldStart
                : time.AddMinutes(3) >= ShouldStart;
        }

		/// <summary>
		/// Behandlingen när tåget har kommit till sin slutstation eller tågvändningsstation.
		/// </summary>
		/// <returns>True om tåget har en ny ruttexpedition, false om det är dags att försvinna.</returns>
        public bool ReachedEndStation()
        {
            // The controller stops the train even when it is already at its end station. The
            // arrival is scored, announced, and then either the next timetable takes over (returns
            // true) or the train is marked finished (returns false).
            bool ret = false;
            try
            {
                controller.StopTrain();

                if (atEndStation)
                {
                    Log.AddMessage("Error: Train is already at end station");
                    return false;
                }
                else
                {
                    Log.AddMessage(TrainNum + " has reached its end station");

                    // Marking the timetable lets ChangedTrack skip a second end-station call for
                    // the same timetable.
                    Timetable.ReachedEndStation = true;

                    // update the score
                    TimetableRow arr = timetab.LastArrival;
                    SoundManager.ISound aktsound = Simulator.Configuration.Config.SoundSuccess;

                    string statusMsg = "";
                    int addScore = 0;

                    // Try to cover for minor arrival errors
                    if (arr != null)
                    {
                        // diffIn measures the arrival against the timetabled arrival plus the
                        // delay carried from the start; diffOut measures it against the latest
                        // allowed arrival. Example: timetable 10:00, delay 4 minutes, arrival
                        // 10:06 gives diffIn 2 minutes, scored "delayed" with +2.
                        TimeSpan diffIn = (sim.Time - arr.Arr - Timetable.DelayIn);
                        TimeSpan diffOut = (sim.Time - timetab.LatestArrival);

                        // Only a train that started more than five minutes late and arrives more
                        // than five minutes ahead of the adjusted time earns the +5 case.
                        if (diffIn.TotalMinutes < -5 && timetab.DelayIn.TotalMinutes > 5)
                        {
                            // Trains arriving to fast make us delete some delays...
                            statusMsg = "försening minskades med " + (int)Math.Abs(diffIn.TotalMinutes)
                                + " minuter";
                            addScore = 5;
                        }
                        else if ((int)(diffIn.TotalMinutes) == 0)
                        {
                            statusMsg = "i tid";
                            addScore = 3;
                        }
                        else if ((int)(diffIn.TotalMinutes) > 0)
                        {
                            statusMsg = "försenades " + (int)diffIn.TotalMinutes + " min";
                            addScore = 2;
                        }
                        else // early, diffIn < 0
                        {
                            statusMsg = "ankom " + (int)(-diffIn.TotalMinutes) + " min tidigt";
                            addScore = 4;
                        }
                        // Arriving a minute or more after the latest arrival replaces any score
                        // above with a penalty of (minutes + 1) / 2, capped at 10: 5 minutes late
                        // gives -3, 25 minutes gives -10.
                        if ((int)diffOut.TotalMinutes >= 1)
                        {
                            aktsound = Simulator.Configuration.Config.SoundErrorMsg;
                            int pOff = Math.Min(10, (((int)diffOut.TotalMinutes) + 1) / 2);
                            addScore = -pOff;
                        }
                    }
                    else
                        Log.AddMessage("Lastrow är null");

                    // The score is updated before the message is built, so gp shows exactly the
                    // points just added.
                    sim.Game.UpdateScore(addScore);

                    string sign = addScore >= 0 ? "+" : "";
                    string gp = sign + addScore.ToString() + " poäng";
                    // add messages after updating score
                    string text = "Tåg " + Number.ToString() + " har ankommit " + EndStation + ". ";
                    if (statusMsg.Length > 0)
                        text += "(" + statusMsg + ")";
                    sim.AddGuiMessage(new MessageHandler.Message(text + " (" + gp + ")", aktsound));

                    // Continues as Timetable.NextTimetable
                    if (Timetable.NextTimetable != null)
                    {
                        // The train continues under the next timetable. Assigning Timetable resets
                        // ShouldStart to the new timetable's first departure and sets the engine
                        // side from its start direction before the turnaround time is applied
                        // below.
                        Log.AddMessage("Change timetable: " + Timetable.Number + " becomes" + Timetable.NextTimetable.Number);
                        sim.AddGuiMessage(
                            Timetable.TrainTypeAndNumberString
                            + " byter nummer till " + Timetable.NextTimetable.Number.ToString());

                        Timetable = Timetable.NextTimetable;

                        // Add arrival of train
                        try
                        {
                            // Recording the arrival is best effort; a failure is discarded so that
                            // the change of timetable still completes.
                            if (this.controller.CurrentTrack is Simulator.Railway.StationTrack)
                                timetab.SetArr(((Simulator.Railway.StationTrack)controller.CurrentTrack).StationName, sim.Time);
                        }
                        catch
                        {
                            // discard
                        }
                        ret = true;
                        // Turnaround time of 10 minutes plus a random extra for other trains, 4
                        // minutes plus a random extra for passenger trains; ShouldStart is only
                        // ever pushed later by it.
                        TimeSpan d = new TimeSpan(0, 10 + Statistics.UniformRand(0, 8), 0);

                        if (this.PassengerTrain)
                            d = new TimeSpan(0, 4 + Statistics.UniformRand(0, 3), 0);

                        if (ShouldStart < sim.Time + d)
                            ShouldStart = sim.Time.Add(d);

                        // DelayIn for the new timetable is how far ShouldStart lies after its
                        // first departure, or zero when it is on time or early.
                        timetab.DelayIn = ShouldStart > Timetable.FirstDepart ?
                            ShouldStart - timetab.FirstDepart : new TimeSpan(0);
                    }
                    else
                    {
                        // With no next timetable the train stays five more minutes; Update then
                        // removes it once it stands still.
                        atEndStation = true;
                        ShouldStart = sim.Time + new TimeSpan(0, 5, 0);
                    }
                }
            }
            catch (Exception e)
            {
                Log.AddMessage(e);
            }
            return ret;
        }

        public bool ShouldDepartAt(DateTime time)
        {
            // A train may depart only while not finished, and only once the time is past both the
            // first timetabled departure and ShouldStart.
            return !atEndStation && time >= Timetable.FirstDepart
                && !atEndStation && time >= ShouldStart;
        }

		/// <summary>
		/// Typ- och nummerbeskrivning, exempelvis: X2 192
		/// </summary>
        public override string ToString()
        {
            return TypeAndNumberStr;
        }
        #endregion

        #region Manage trains

        public void CancelRoute(Simulator.Signals.ISignal s)
        {
            try
            {
                // Cancelling while moving and less than 10000 from the stop point costs two
                // points, in the units GetDistanceToStop returns. A null signal clears the whole
                // route, otherwise the route is cleared from that signal on.
                if (this.Speed > 0 && route.GetDistanceToStop(controller.Direction) < 10000)
                    sim.Game.UpdateScore(-2);

                if (s != null)
                {
                    route.ClearFrom(s);
                    Log.AddMessage("Cancel route " + TypeAndNumberStr);
                }
                else
                {
                    Log.AddMessage("Cancel all route " + TypeAndNumberStr);
                    route.Clear();
                }
            }
            catch (Exception e)
            {
                Log.AddMessage(e.Message + " " + e.StackTrace, true);
            }
        }

        public void ResetTimeShouldStart()
        {
            // Only moves the start time forward to now, never back.
            if (ShouldStart < sim.Time)
                ShouldStart = sim.Time;
        }

        /// <summary>
        /// Called when the train enters a new track; handles timetabled stops, the end station and
        /// start-time bookkeeping. Exceptions are logged and end the call.
        /// </summary>
        public void ChangedTrack(Simulator.Railway.Track newTrack)
        {
            try
            {
                if ((newTrack is Simulator.Railway.StationTrack))
                {
                    Simulator.Railway.StationTrack stat = (Simulator.Railway.StationTrack)newTrack;

                    // A stop is handled only once per station: on a stop track with a name, at a
                    // timetabled stop where the train has not yet stopped.
                    if (stat.StopTrack	// Alla plattform- och depåspår har det satt
                        && stat.StationName != ""
                        && timetab.IsStop(stat.StationName)
                        && !timetab.HasStopped(stat.StationName))
                    {
                        TimetableRow mydep = timetab.GetDepart(stat.StationName);

                        if (this.PassengerTrain)    // Passenger train
                        {
                            // If the route still holds another platform track of this station
                            // after removing the current one, nothing is done yet, so the train
                            // stops at the later platform instead.
                            ArrayList l = route.GetPlatformTracksInRoute(stat.StationName);
                            l.Remove(stat);

                            if (l.Count > 0)
                                return;
                            
                            // Arrival track
                            if (!stat.Platform)
                            {
                                // A passenger train leaving over a non-platform track that is the
                                // last stop track before the exit has missed its platform, which
                                // costs three points.
                                if (route.IsLastStopTrackBeforeExit(stat))
                                {
                                    sim.AddGuiMessage("Tåg " + NumberStr + " stannade inte vid plattform i " +
                                        mydep.GetFriendlyPlaceName() + ", - 3 poäng.");
                                    sim.Game.UpdateScore(-3);
                                }
                            }
                            else
                            {
                                // Platform stop: the arrival is recorded, the train halts and
                                // stays at least 60 seconds, or until the timetabled departure if
                                // that is later, and earns one point.
                                timetab.SetArr(stat.StationName, sim.Time);
                                controller.HaltTrain(true);

                                ShouldStart = sim.Time.AddSeconds(60);

                                Log.AddMessage("Stannar RST vid plattform " + NumberStr);
                                sim.Game.UpdateScore(1);
                                if (mydep != null && mydep.Dep > ShouldStart)
                                    ShouldStart = mydep.Dep;
                            }
                        }
                        else
                        {
                            // Transfer
                            if (mydep != null && mydep.Info.IndexOf("FB") >= 0)
                            {
                                // Other trains halt only where the departure row's info contains
                                // "FB", at the named station and on tracks 7 to 11; they then wait
                                // at least ten minutes or until the timetabled departure and earn
                                // two points. With "FB" on any other track nothing is recorded;
                                // without "FB" only the arrival is recorded.
                                if (stat.StationName.ToUpper() == mydep.Place.ToUpper() &&
                                    (stat.Number == "7" || stat.Number == "8"
                                    || stat.Number == "9" || stat.Number == "10" || stat.Number == "11"))
                                {
                                    sim.AddGuiMessage("Förarbyte för tåg " + NumberStr + " i " +
                                        mydep.GetFriendlyPlaceName());
                                    controller.HaltTrain(true);
                                    if (ShouldStart < sim.Time.AddMinutes(10))
                                        ShouldStart = sim.Time.AddMinutes(10);

                                    sim.Game.UpdateScore(2);
                                    timetab.SetArr(stat.StationName, sim.Time);
                                    if (mydep != null && mydep.Dep > ShouldStart)
                                        ShouldStart = mydep.Dep;
                                }
                            }
                            else
                                timetab.SetArr(stat.StationName, sim.Time);
                        }
                    }

                    // The end station is matched case-insensitively and only on a platform track.
                    // The timetable flag keeps ReachedEndStation from running twice for the same
                    // timetable.
                    if (stat.Platform && (0 == String.Compare(stat.StationName, EndStation, true)
                        && !Timetable.ReachedEndStation))	// An ReachedEndStation can only occur once.
                    {
                        ReachedEndStation();
                    }
                }
                else
                {
                    // On non-station tracks an old start time is pulled up to one second before
                    // now, so the waiting limits in GetPen and Update count from the present and
                    // not from a long-past departure.
                    if (ShouldStart < sim.Time)
                        ShouldStart = sim.Time.AddSeconds(-1);
                }
            }
            catch (Exception e)
            {
                Log.AddMessage(e.Message + " " + e.StackTrace, true);
            }
        }

		/// <summary>
		/// Unregister this train from any enter signal if it is set. 
		/// Use when token not needed anymore at time of train departure.
		/// </summary>
        public void ClearEnterSignal()
        {
            enterSignal = null;
        }

        public void ClearPosition()
        {
            try
            {
                controller.ClearPosition();
            }
            catch (Exception e)
            {
                Log.AddMessage(e);
            }
        }

        /// <summary>
        /// Order matters: the train is handed to the signal first, then its route and position are
        /// cleared and its speed set to zero, so it waits off the layout until StartFromSignal.
        /// </summary>
        public void EnterStation(Simulator.Signals.EnterSignal si)
        {
            try
            {
                si.Enter(this);
                route.Clear();
                ClearPosition();
                controller.Speed = 0;
            }
            catch (Exception e)
            {
                Log.AddMessage(e.Message + " " + e.StackTrace, true);
            }
        }

        /// <summary>
        /// Sets the timetable's starting route only for a train with a start route and no starting
        /// delay; an unknown signal name leaves the train without a route.
        /// </summary>
        public void InitRoute()
        {
            try
            {
                if (timetab.StartRoute != "" && timetab.DelayIn.Ticks == 0)
				{
                    Simulator.Signals.Signal s = sim.Layout.GetSignal(timetab.StartRoute);

                    if (s == null)
                        return;
                    AddManualRoute(s);
				}
            }
            catch (Exception e)
            {
                Log.AddMessage(e);
            }
        }

        #endregion

        #region Route helpers

        /// <summary>
        /// After a route is added to a stopped train on a track, the train gets a direction: north
        /// if the neighbouring track at the north end is in a route held by this train, else south
        /// on the same test, else only a log entry.
        /// </summary>
        protected void routeAdded()
		{
			try
			{
				if (this.Speed != 0 || controller.CurrentTrack == null)
					return;

				Simulator.Railway.Track n = (Simulator.Railway.Track)(controller.CurrentTrack.North.GetNext(controller.CurrentTrack));
				Simulator.Railway.Track s = (Simulator.Railway.Track)(controller.CurrentTrack.South.GetNext(controller.CurrentTrack));

				if (n != null && n.IsInRoute() && n.GetTrain() == this)
				{
					Start(TrainDirection.North);
				}
				else if (s != null && s.IsInRoute() && s.GetTrain() == this)
				{
					Start(TrainDirection.South);
				}
				else
				{
					Log.AddMessage("Couldn't start " + TypeAndNumberStr);
				}
			}
			catch (Exception e)
			{
				Log.AddMessage("Exception: " + e.Message + e.StackTrace, true);
			}
		}
        #endregion

        /// <summary>
        /// Registers the enter signal that GetPossibleStartSignals and the positioning methods use
        /// while the train is off the layout.
        /// </summary>
        public void SetEnterSignal(Simulator.Signals.EnterSignal e)
        {
            enterSignal = e;
        }

        /// <summary>
        /// Takes the train off the layout and marks it finished without the scoring and messages of
        /// ReachedEndStation.
        /// </summary>
        public void SetFinished()
        {
            ClearPosition();
            atEndStation = true;
        }

        /// <summary>
        /// Places the train at the given offset along the track; errors are logged, not thrown.
        /// </summary>
        public void SetTrack(Simulator.Railway.Track tk, double offs)
        {
            try
            {
                controller.SetTrack(tk, offs);
            }
            catch (Exception e)
            {
                Log.AddMessage(e);
            }
        }

        #region Error messages
        private void showBadRouteMessage()
        {
            showBadRouteMessage("");
        }

        /// <summary>
        /// Shows a modal warning; a non-empty reason goes on its own line after the fixed text.
        /// </summary>
        private void showBadRouteMessage(string reason)
        {
            try
            {
                string msg = "Kunde inte skapa tågväg. ";

                if (reason != "")
                    msg += Environment.NewLine + reason;

                MessageBox.Show(msg, "Felaktig tågväg",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            catch (Exception e)
            {
                Log.AddMessage(e);
            }
        }
        #endregion

        /// <summary>
        /// Only sets the direction and logs it; speed stays as the caller left it.
        /// </summary>
        private void Start(TrainDirection dir)
        {
            controller.Direction = dir;
            Log.AddMessage("Starting " + TrainNum + "  - " + dir.ToString());
        }

		/// <summary>
		/// Startar tåget i den givna utfartssignalens riktning.
		/// </summary>
		/// <param name="si">Utfartssignalen</param>
        public void StartFromSignal(Simulator.Signals.EnterSignal si)
        {
            // Puts a waiting train onto the layout from an exit signal: records the departure,
            // lets it leave at once, sets the speed to half of the lower of the first track's
            // limit and the train's max speed (track 80 and train 160 give 40), moves the route
            // on, and places the train at the track end nearest the signal.
            try
            {
                timetab.SetDep(si.Alias, sim.Time);
                timetab.GetRow(0);
                ShouldStart = sim.Time.AddSeconds(-1);
                Simulator.Railway.Track t = route.GetFirstTrack();

                if (t == null)
                    Log.AddMessage("Error. First track is null");
                controller.Speed = Math.Min(t.Sth / 2, consist.MaxSpeed / 2);
                route.MoveToNext();

                // At the track's north node the train starts at offset Length and runs south; at
                // the south node it starts at 0 and runs north. A signal at neither end places no
                // track and sets no direction.
                if (si.Node == t.North)
                {
                    SetTrack(t, t.Length);
                    Log.AddMessage("Exit south: starting " + TypeAndNumberStr);
                    Start(TrainDirection.South);
                }
                else if (si.Node == t.South)
                {
                    SetTrack(t, 0);
                    Log.AddMessage("Exit north: starting " + TypeAndNumberStr);
                    Start(TrainDirection.North);
                }
            }
            catch (Exception e)
            {
                Log.AddMessage(e.Message + " " + e.StackTrace, true);
            }
        }

		/// <summary>
		/// Byter förarsida på tåget.
		/// </summary>
        public void SwitchEngineSide(bool actualChange)
        {
            // Flips the engine side; None becomes Left. Only an actual change costs time: at least
            // 4 minutes before the start, or 23 when the consist cannot switch direction quickly,
            // and never moving an already later start earlier.
            Log.AddMessage("Switch engine side");
            engineSide = engineSide == Side.Left ? Side.Right : Side.Left;
            
            if (!actualChange)
                return;

            int changeTime = 4;

            if (!consist.SwitchDirOK)
                changeTime = 23;

            if (ShouldStart < sim.Time.AddMinutes(changeTime))
                ShouldStart = sim.Time.AddMinutes(changeTime);
        }

		/// <summary>
		/// Uppdaterar tåget.
		/// </summary>
		/// <remarks>
		/// Denna metod bör anropas med jämna mellanrum av Simulation.
		/// </remarks>
		/// <param name="deltaT">Förfluten tid sen förra uppdateringen</param>
        public virtual void Update(TimeSpan deltaT)
        {
            // Per-tick update in three steps: move through the controller, remove a finished and
            // stopped train, then manage the phone call asking for a route. Exceptions are logged
            // and the tick continues next time.
            try
            {
                // Minutes past ShouldStart before a stopped train without a route calls: 12 for
                // passenger trains, 30 for others.
                int minuteLimit = 12;

                if (!PassengerTrain)
                    minuteLimit = 30;

                if (controller.CurrentTrack != null)
                    controller.Update(deltaT);

                // A finished train is removed only after its final wait has passed and it stands
                // still; clearing the position makes every later tick skip this block and the
                // controller update.
                if (atEndStation
                    && controller.CurrentTrack != null
                    && sim.Time > ShouldStart
                    && Speed == 0)	// Train gets removed if not moving
                {
                    Log.AddMessage("Train disappears");
                    controller.ClearPosition();
                    route.Clear();
                }
                #region Slippa tåg som tillstår
                // Remove waiting token whenever not needed
                if ((!route.Empty || !ShouldDepart)
                    && sim.Phone.IsCall(Number))
                {
                    // A pending call is ended as soon as the train has a route or is no longer due
                    // to depart.
                    sim.Phone.HangUp(Number);
                }
                #endregion

                #region Ge tåg tillstånd
                else if (this.ShouldDepart && Speed == 0 && !HasFinished()
                    && sim.Time > ShouldStart.AddMinutes(minuteLimit))
                {
                    // A train at an enter signal may also call when it is the signal's next train
                    // to leave and has been so for ten minutes, even though it is not on a track.
                    bool ok = false;


                    #region Är tåg först i tur ?
                    if (enterSignal != null && enterSignal.TrainToLeave != null
                        && enterSignal.TrainToLeave.TrainObject == this
                        && enterSignal.TrainToLeave.Time.AddMinutes(10) <= sim.Time)
                    {
                        ok = true;
                    }
                    #endregion


                    // When the call is accepted, ShouldStart moves to one second before now, so
                    // the next call waits another full minuteLimit. A passenger train due at 10:00
                    // first calls after 10:12.
                    if ((controller.CurrentTrack != null || ok) && sim.Phone.Call(new MessageHandler.PhoneCall(TypeAndNumberStr
                        + " väntar på att få starta.", Number, sim.Time), true))
                    {
                        ShouldStart = sim.Time.AddSeconds(-1);
                    }
                }
                #endregion
            }
            catch (Exception e)
            {
                Log.AddMessage(e.Message + " " + e.StackTrace, true);
            }
        }

		/// <summary>
		/// Stannar tåget de givna sekunderna eller hittills.
		/// </summary>
		/// <param name="sec">Antal sekunder att vänta</param>
        public void Wait(int sec)
        {
            // Always overwrites the start time, even with an earlier one, and stops a moving train
            // at once.
            ShouldStart = sim.Time.AddSeconds(sec);

            if (Speed > 0)
                controller.Speed = 0;
        }

		/// <summary>
		/// Information om tågets konsistuppställning.
		/// </summary>
        public TrainConsist Consist
		{
            get { return consist; }
		}


		/// <summary>
		/// Ger true om rutten är tom
		/// </summary>
        public bool EmptyRoute
        {
            get
            {
                // Goes through the Route property, which returns the same route field.
                return Route.Empty;
            }
        }

		/// <summary>
		/// Namnet på slutstationen.
		/// </summary>
        public string EndStation
        {
            get
            {
                return timetab.EndStation;
            }

        }

        public TrainDirection ForwardDirection
        {
            get
            {
                // The direction the timetable starts in, not the one the train is moving in; see
                // MovingDirection for that.
                return Timetable.StartNorth ? TrainDirection.North : TrainDirection.South;
            }

        }

        public bool MayDepart
        {
            get
            {
                return MayDepartAt(sim.Time);
            }
        }

        public bool MayMove
        {
            get
            {
                // Same rule as MayDepart, including the three-minute allowance for non-passenger
                // trains.
                return MayDepart;
            }
        }

        public TrainDirection MovingDirection
        {
            get
            {
                return controller.Direction;
            }

        }

        public TrainError MyError
        {
            get
            {
                return currentError;
            }
        }

        public bool PassengerTrain
        {
            get
            {
                return Timetable.PassengerTrain;
            }
        }

        public TrainRoute Route
        {
            get
            {
                return route;
            }

        }

        public string RouteString
        {
            get
            {
                return Timetable.RouteString;
            }

        }

        public bool ShouldDepart
        {
            get
            {
                return ShouldDepartAt(sim.Time);
            }

        }

        public bool ShouldDepartSoon
        {
            get
            {
                // Looks six minutes ahead, so a train due at 10:00 counts as departing soon from
                // 09:54; GetPen uses this for the "soon ready" colour.
                return ShouldDepartAt(sim.Time.AddMinutes(6));
            }
        }

        public double Speed
        {
            get
            {
                return controller.Speed;
            }
        }

		/// <summary>
		/// Det håll tåget startar mot hittills. True = norrut.
		/// </summary>
        public bool StartNorth
        {
            get
            {
                return Timetable.StartNorth;
            }

        }

		/// <summary>
		/// Namnet på stationen där tåget startar.
		/// </summary>
        public string StartStation
        {
            get
            {
                return timetab.StartStation;
            }
        }

        public TrainTimetable Timetable
        {
            get
            {
                return timetab;
            }
            // Assigning a timetable links it back to this train, takes the first row's departure
            // as the start time and sets the engine on the right for a northbound start and on the
            // left otherwise. A null value is logged and leaves these unchanged.
            set
            {
                timetab = value;

                if (value == null)
                    Log.AddMessage("Timetable is null " + TrainNum);

                if (timetab != null)
                {
                    timetab.TrainObject = this;

                    if (timetab.CountRows > 0)
                        ShouldStart = timetab.GetRow(0).Dep;

                    if (timetab.StartNorth)
                        engineSide = Side.Right;
                    else
                        engineSide = Side.Left;
                }
            }
        }

        public string TrainNum
        {
            get
            {
                // Same text as TypeAndNumberStr, so it stays usable in log messages when the
                // timetable is null.
                return TypeAndNumberStr;
            }

        }
    }
}
