/*
 * Holds the running state of one simulation: track layout, timetables, trains, clock and message
 * queues. The constructor loads the layout and resets switches, builds the timetables for the game
 * level, creates a train for each timetable that does not continue another, and then places each
 * train on a track or queues it at an entry signal. Only after that does it create the event
 * controller and post-initialise Automat nodes. Update then advances events, clock, trains and
 * nodes each step. UpdateScreen and UpdateOverview draw these objects through an off-screen
 * bitmap, and the query methods scan layout, timetables or trains.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Drawing.Drawing2D;
using System.Text.RegularExpressions;
using Simulator.Configuration;
using Simulator.GameControl;
using Simulator.Railway;
using Simulator.Signals;
using Simulator.Trains;
using Simulator.Events;
using Simulator.Time;

namespace Simulator
{
	[Serializable]
	public class Simulation
	{
		private Game game;
		private EventController eventController;
		/// <summary>
		/// Newest entry first; each entry is prefixed with the clock time by AddToMessageHistory.
		/// </summary>
		private ArrayList messageHistory = new ArrayList();

		public Point MousePosition = new Point(0,0);

		private TrackLayout layout = new TrackLayout();
		private bool enableAutoRoutes = true;
		private ArrayList Stations = new ArrayList();

		private bool blinkLight = false;
		private ArrayList trains;
		/// <summary>
		/// TrainTimetable objects keyed by train number, including continuation timetables, which
		/// get no Train of their own.
		/// </summary>
		private Hashtable timetables;
		private Clock clock = new Clock(Clock.StartOfShift);
		private MessageHandler.IMessageHandler messageHandlerObject = new MessageHandler.MessageHandler();
		private MessageHandler.Phone phoneObject = new MessageHandler.Phone();

		/// <summary>
		/// Any exception during setup only shows an error box, and the fields for the steps after
		/// the failure keep their defaults.
		/// </summary>
		public Simulation(Game game)
		{
			try
			{
				#region Init
				this.game = game;

				trains = new ArrayList();
				timetables = new Hashtable();

				TrackLayoutDataManager fileMgr = new TrackLayoutDataManager(Config.TrackLayoutFile,Config.ConnectionsFile);
				TrainDataManager tdmgr = new TrainDataManager(Config.TrainDataFile,Config.TrainClassFile);

				Log.AddMessage("Read layout...");
				layout = TrackLayout.LoadLayout(this, fileMgr);

				layout.ResetSwitches();

				Log.AddMessage("Layout loaded. " + layout.Nodes.Count + " nodes.");
				Log.AddMessage("Load train data...");
				// The order matters: createTrains reads the timetables, and initTrains needs each
				// train's Timetable to choose a start track or entry signal.
				createTimetables(tdmgr);
				Log.AddMessage("Traintimetables have been created.");
				Log.AddMessage("Create trains...");
				createTrains(tdmgr);
				Log.AddMessage("Trains have been created.");
				Log.AddMessage("Init trains...");
				initTrains();
				Log.AddMessage("Trains initialized.");
				#endregion


				// Created only after the trains are placed, and Automat nodes get PostInit only
				// once the layout and trains are complete.
				eventController = new EventController(this);
				foreach(Node node in layout.Nodes)
				{
					if(node is Automat)
						(node as Automat).PostInit();
				}
			}
			catch
			{
				System.Windows.Forms.MessageBox.Show("Kunde inte skapa simulation","Fel");
			}
		}

		public MessageHandler.Phone Phone
		{
			get 
			{
				return this.phoneObject;
			}
		}

		/// <summary>
		/// true if the shift is is over
		/// </summary>
		public bool ShiftIsOver
		{
			get 
			{
				return this.clock.ShiftIsOver;
			}
		}


		public MessageHandler.IMessageHandler MessageHandler
		{
			get
			{
				return this.messageHandlerObject;
			}
		}

		/// <summary>
		/// Sets the static overview grid width so that MaxX grid units span 96% of width; e.g.
		/// width 1000 and MaxX 200 give 4.8. Because the value is static, it applies to every Node.
		/// </summary>
		public void FitOnScreen(int width)
		{
			Node.GridSizeOverview.Width = 0.96F * width / this.layout.MaxX;
			
		}

		public TrackLayout Layout
		{
			get
			{
				return layout;
			}
		}

		public bool Paused
		{
			get
			{
				return this.clock.Paused;
			}
			set
			{
				this.clock.Paused = value;
			}
		}

		/// <summary>
		/// Enable / disable auto routes.
		/// </summary>
		/// <param name="station"></param>
		/// <param name="active"></param>
		public void SetAutoRoute(string station, bool active)
		{
			try
			{
				foreach (TrackNode node in layout.Nodes)
				{
					if (node.MySignal is BorderSignal && String.Compare(node.Place,station,true)==0)
					{
						(node.MySignal as BorderSignal).AutoRoute = active;
					}
				}
			}
			catch
			{
			}
		}
	
		/// <summary>
		/// Add a message event. ccan be used to check for right type of messagebox..
		/// </summary>
		/// <param name="msg">message</param>
		public void AddGuiMessage(string msg)
		{ 
			// Wraps the text in a Message with a null second argument and sends it through the
			// IMessage overload.
			AddGuiMessage(new MessageHandler.Message(msg, null));
		}

		/// <summary>
		/// Add a message event. ccan be used to check for right type of messagebox..
		/// </summary>
		/// <param name="msg">message</param>
		public void AddGuiMessage(MessageHandler.IMessage msg)
		{
			try
			{
				// The message goes both to the handler and to the history list.
				this.messageHandlerObject.AddMessage(msg);
				this.AddToMessageHistory(msg.GetText());
			}
			catch(Exception err)
			{
				Log.AddMessage(err);
			}
		}

		public void AddToMessageHistory(string msg)
		{
			try
			{
				// Prefixes the simulated 24-hour time, e.g. "07:45  text", and inserts at index 0
				// so the list stays newest first.
				msg = clock.Time.ToString("HH:mm") + "  " + msg;
				messageHistory.Insert(0, msg);
			}
			catch(Exception err)
			{
				Log.AddMessage(err);
			}
		}

		/// <summary>
		/// Returns the live list, not a copy.
		/// </summary>
		public ArrayList MessageHistory
		{
			get 
			{
				return this.messageHistory;
			}
		}

		/// <summary>
		/// The upper-cased StationId is compared with station as given, so station must already be
		/// upper case to match; returns (-1,-1) when no sign matches or on error.
		/// </summary>
		public Point GetStationPosition(string station)
		{
			try
			{
				foreach (StationSign s in System.Linq.Enumerable.OfType<StationSign>(layout.TextBoxes)) {
					if (s.StationId.ToUpper()==station) return s.GetCenter();
				}
				return new Point(-1,-1);
			}
			catch(Exception e)
			{
				Log.AddMessage(e);
				return new Point(-1,-1);
			}
		}

		public DateTime Time
		{
			get
			{
				return clock.Time;
			}
		}

		public void AddTime(TimeSpan span)
		{
			clock.Step(span);
		}

		/// <summary>
		/// departures within one hour
		/// </summary>
		/// <returns></returns>
		public ArrayList GetCurrentDepartures()
		{
			ArrayList arr = new ArrayList();
			try
			{
			foreach (TrainTimetable tab in timetables.Values) {
				if (tab.TrainObject == null || !tab.TrainObject.HasFinished()) {
					foreach (TimetableRow row in tab.Rows) {
						if (row.Dep<Time.AddMinutes(60)
							&& row.Dep.AddMinutes(tab.DelayIn.TotalMinutes)>Time.AddMinutes(-15)
							&& row.ActualDep.Ticks==0)
							arr.Add(row);
					}
				}
			}
			// Sorted by TimetableRow.CompareTo, that is, by the later of arrival and departure.
			arr.Sort();
			return arr;
			}
			catch(Exception err)
			{
				Log.AddMessage(err);
				return arr;
			}
		}

		/// <summary>
		/// Get the coming departures
		/// </summary>
		/// <returns></returns>
		public ArrayList GetDepartures()
		{
			ArrayList arr = new ArrayList();
			try
			{
				foreach (TrackNode snode in layout.Nodes) {
					if (snode.MySignal is EnterSignal) {
						foreach (TrainDeparture dep in (snode.MySignal as EnterSignal).GetAllDepartures()) {
							if (Time.AddMinutes(90)>dep.Time)
								arr.Add(dep);
						}
					}
				}
				arr.Sort();

				return arr;
			}
			catch(Exception err)
			{
				Log.AddMessage(err);
				return arr;

			}
		}

		/// <summary>
		/// The rows come from each Train's Timetable, so timetables without a Train of their own
		/// are not included.
		/// </summary>
		public ArrayList GetTimetableRows()
		{
			ArrayList ret = new ArrayList();
			try
			{
                foreach(Train train in trains)
                {
                    ret.AddRange(train.Timetable.Rows);
                }
				
				ret.Sort();
				return ret;
			}
			catch(Exception err)
			{
				Log.AddMessage(err);
				return ret;
			}
		}

		public void PrintCurrentTimetable(string file)
		{
			try
			{
				string tab = GetCurrentTimetable();
				System.IO.StreamWriter sw = new System.IO.StreamWriter(file, false);
				sw.Write(tab);
				sw.Close();
			}
			catch(Exception err)
			{
				Log.AddMessage(err);
			}
		}

		public bool AutoRoutesEnabled
		{
			get
			{
				return this.enableAutoRoutes;
			}
			set
			{
				this.enableAutoRoutes = value;
			}
		}

		/// <summary>
		/// Builds a plain-text list of every timetable's departure rows, sorted by latest time.
		/// Each line is the train string padded to 15 characters plus the place name, padded to 40,
		/// followed by the departure time, or the arrival time when Dep has zero ticks. Any error
		/// returns "Fel".
		/// </summary>
		public string GetCurrentTimetable()
		{
			try
			{
				string tab = "Tidtabell " + Clock.StartOfShift.ToShortDateString() + Environment.NewLine + Environment.NewLine;

				ArrayList departures = new ArrayList();

				foreach (TrainTimetable t in timetables.Values)
					foreach (TimetableRow r in t.AllDepartures)
						departures.Add(r);

				departures.Sort();

				string row;

				foreach (TimetableRow r in departures)
				{
					string text = r.TimetableObject.TrainTypeAndNumberString.PadRight(15) + r.GetFriendlyPlaceName();
					text = text.PadRight(40);
					if (r.Dep.Ticks > 0)
						row = text + "avg " + r.Dep.ToString("HH:mm");
					else
						row = text + "ank " + r.Arr.ToString("HH:mm");
					row += Environment.NewLine;
					tab += row;
				}

				return tab;
			}
			catch{return "Fel";}

		}

		/// <summary>
		/// Get node which is asigned to screenposition
		/// </summary>
		/// <param name="screenPos"></param>
		/// <returns></returns>
		public Node GetNode(Point screenPos)
		{
			foreach(Node node in this.Layout.Nodes)
			{
				if(node.OnMe(screenPos))
					return node;
			}
			return null;
		}

		/// <summary>
		/// Get the nearest signal to the screen position.
		/// If there are more than one. Take the one which is nearest to
		/// the station center.
		/// </summary>
		/// <param name="screenPos"></param>
		/// <returns></returns>
		public ISignal GetSignal(Point screenPos)
		{
			TrackNode ret = null;
			foreach (TrackNode node in Layout.Nodes)
			{
				if (node.OnMe(screenPos))
				{
					if (ret == null)
						ret = node;
					else if (node.GetDistToCenter(new Point(0, 0), screenPos) < ret.GetDistToCenter(new Point(0, 0),  screenPos))
						ret = node;
				}
			}

			return (ret==null?null:ret.MySignal);
		}

		/// <summary>
		/// Picks the track nearest to screenPos that is closer than 18. Each nearer hit lowers the
		/// bound, so distances of 12 and then 5 select the second track. Returns null when no track
		/// is that close, or on error.
		/// </summary>
		public Track GetSignalledTrack(Point screenPos)
		{
			try
			{
				Track track = null;

				double maxDist = 18;
				double dist;
				double minDist = 10000;
				foreach (Track t in this.Layout.Tracks)
				{
					dist = t.DistanceFrom(screenPos);

					if (dist < minDist)
						minDist = dist;

					if (dist < maxDist)
					{
						track = t;
						maxDist = dist;
					}
				}
				return track;
			}
			catch(Exception err)
			{
				Log.AddMessage(err);
				return null;
			}
		}

		public Train GetTrain(Point scrPoint)
		{
			foreach (Train train in trains)
				if (train.OnMe(scrPoint))
					return train;
			return null;
		}

		/// <summary>
		/// Returns the first train with that number, or null.
		/// </summary>
		public Train GetTrain(int number)
		{
			foreach (Train train in trains)
				if (train.Number == number)
					return train;
			return null;
		}

		/// <summary>
		/// A free track named by the timetable's StartTrack places the train at mid-track and
		/// clears its incoming delay. Otherwise the train is queued at the entry signal of its
		/// first timetable place, to enter at first departure plus delay. Without such a signal, it
		/// goes onto a free track at its start station. InitRoute runs for every train, whether
		/// placed or not.
		/// </summary>
		private void initTrains()
		{
			foreach (Train t in trains)
			{
				string place = t.StartStation;
				string track = t.Timetable.StartTrack.Trim();
				Track tr = null;

					if (track.Trim() != "")
					{
						tr = layout.GetTrack(track);
						if (tr != null && tr.IsFree())
						{
							t.SetTrack(tr, tr.Length / 2);
							t.Timetable.DelayIn = new TimeSpan();
						}
						else
						{
							tr = null;
							Log.AddMessage("Can't find track " + track, true);
						}
					}

				if (tr == null)
				{
					EnterSignal sig = layout.GetEnterSignal(t.Timetable.GetRow(0).Place,false);
					if (sig != null)
					{
						sig.Enqueue(new TrainDeparture(t, t.Timetable.FirstDepart + t.Timetable.DelayIn, sig));
					}
					else
					{
						Track startTrack = GetFreeTrack(place);
						if (startTrack != null)
						{
							t.Timetable.DelayIn = new TimeSpan();
							t.SetTrack(startTrack, startTrack.Length / 2);
						}
						else
							Log.AddMessage("No free track '" + place + "' for " + t.ToString(), true);
					}
				}
				t.InitRoute();
			}
		}

		/// <summary>
		/// Static and shared by all instances; the static place lookups below all go through it.
		/// </summary>
		private static Simulator.Configuration.RailwayDataManager RailwayDataManager = new Simulator.Configuration.RailwayDataManager(Simulator.Configuration.Config.PlaceFile,Simulator.Configuration.Config.AutoRouteFile);

		/// <summary>
		/// Returns "?" when no place has that name.
		/// </summary>
		public static string GetStationId(string name)
		{
			string id = "?";
			PlaceData data = RailwayDataManager.GetPlaceDataFromName(name);
			if (data != null)
				id = data.Id;
			return id;
		}

		/// <summary>
		/// Looks up only the text before the first space and returns the input unchanged when the
		/// id is unknown. If "(G)" appears after the first character, " C" is removed from the name
		/// and " G" appended, so "XY (G)" resolving to "Name C" gives "Name G".
		/// </summary>
		public static string GetFullPlaceName(string id)
		{
			string place = id;
			bool goods = false;
			char[] spaceseparator = new char[]{' '};
			if (id.IndexOf("(G)") > 0)
				goods = true;
			if (id.IndexOf(" ") > 0)
				id = id.Split(spaceseparator)[0];
			PlaceData data = RailwayDataManager.GetPlaceData(id);
			if (data != null)
				place = data.Name;

			if (goods)
			{
				// Remove C for cargo..
				if (place.IndexOf(" C") > 0)
					place = place.Replace(" C", "");
				place += " G";
			}

			return place;
		}

		public static PlaceData GetPlaceData(string id)
		{
			return RailwayDataManager.GetPlaceData(id);
		}

		/// <summary>
		/// Returns the first free track in layout order whose alias, or station name for a
		/// StationTrack, equals place ignoring case; null if there is none.
		/// </summary>
		public Track GetFreeTrack(string place)
		{
			Track track = null;
			foreach (Track t in this.Layout.Tracks)
			{
				// An alias match, like a StationTrack match, requires IsFree.
				if (t.Alias.Length > 0 && String.Compare(t.Alias,place, true)==0 && t.IsFree())
				{
					track = t;
					break;
				}
				else if (t is StationTrack)
				{
					StationTrack t1 = (StationTrack)t;
					if (String.Compare(t1.StationName,place,true)==0 && t1.IsFree())
					{
						track = t;
						break;
					}
				}
			}

			return track;
		}

		/// <summary>
		/// The first pass builds a timetable for each train number that appears in the current
		/// level; a failure on one number is logged and skipped. The second pass links each
		/// timetable that has a NewNumber to the timetable with that number, and marks the second
		/// as a continuation, so createTrains makes no train for it.
		/// </summary>
		private void createTimetables(TrainDataManager tdMgr)
		{
			try
			{
				foreach (TrainNumberData data in tdMgr.TrainNumbers.Values)
				{
					try
					{
						TrainTimetable timetable = new TrainTimetable(data);
						if (timetable.AppearsInLevel(game.Level))
						{
							// Add throws on a duplicate Number before AddRows runs, so the
							// duplicate is skipped.
							timetables.Add(timetable.Number, timetable);
							timetable.AddRows(data.timetable);
						}
						else
							Log.AddMessage(timetable.Number + " does not appear in level " + game.Level);
					}
					catch
					{
						Log.AddMessage("Error");
					}

				}

				// UPdate new trains references
				foreach (TrainTimetable t in timetables.Values)
				{
					if (t.NewNumber > 0)
					{
						TrainTimetable t1 = (TrainTimetable)timetables[t.NewNumber];
						if (t1 != null)
						{
							t.NextTimetable = t1;
							t1.PreviousTimetable = true;
							t1.DelayIn = t.DelayIn;
						}
						else
							Log.AddMessage("New number.. Couldn't find " + t.NewNumber, true);
					}
				}
			}
			catch (Exception err)
			{
				Log.AddMessage(err.Message + " " + err.StackTrace);	
			}
		}

		private void createTrains(TrainDataManager tdmgr)
		{
			foreach (TrainTimetable tt in timetables.Values)
			{
				int number = tt.Number;
				try
				{
					if (tt.PreviousTimetable)
						continue;

					TrainClassData cl = tdmgr.GetTrainClass(tt.TrainClassId);
					if (cl == null)
					{
						Log.AddMessage("No train class for " + tt.TrainNumberString, true);
						continue;
					}

					int level = game.Level;
					// The level's mean and sigma arrays are read at level-1. A Gaussian delay in
					// minutes is clamped to 0..MaxDelay, then divided by three and capped at 60
					// for passenger trains. For example, a draw of 95.7 truncates to 95, stays 95
					// with a MaxDelay of 120, and becomes 31 for a passenger train.
					int delay = Math.Max(0, (int)Statistics.GaussianRand(Config.MeanDelay[level-1], Config.SigmaDelay[level-1]));
					delay = Math.Min(Config.MaxDelay[level-1], delay);

					if (tt.PassengerTrain)
						delay /= 3;

					// Passenger trains can't be delayed more than 1 hour
					if (tt.PassengerTrain)
						delay = Math.Min(60, delay);

					tt.DelayIn = new TimeSpan((long)delay * TimeSpan.TicksPerMinute);
					Train train = new Train(this, cl);

					train.Timetable = tt;

					trains.Add(train);
				}
				catch (Exception err)
				{
					Log.AddMessage(err.Message + " " + err.StackTrace, true);
				}

			}
		}

		public Game Game
		{
			get
			{
				return game;
			}
		}

		/// <summary>
		/// Logs every regex group, then looks the track up by its letter and digit parts; returns
		/// null when the id does not match.
		/// </summary>
		public Track GetTrack(string stationTrack)
		{
			Track ret = null;
			// Splits an id such as "HRBG12" into letters "HRBG" and digits "12", so "K10" yields
			// track "10".
			string regExp = "([A-ZÅÄÖ]+)([0-9]+)";
			Regex lRegex = new Regex(regExp, RegexOptions.IgnoreCase);
			Match lMatch = lRegex.Match(stationTrack);

			for (int i = 0; i < lMatch.Groups.Count; i++)
				Log.AddMessage(lMatch.Groups[i].Value);

			if (lMatch.Success && lMatch.Groups.Count == 3)
			{
				ret = layout.GetTrack(lMatch.Groups[1].Value, lMatch.Groups[2].Value);
				if (ret != null)
					Log.AddMessage("found track");
			}

			return ret;
		}

		/// <summary>
		/// clipRect is used only to skip an empty redraw, and offset is ignored: the whole overview
		/// is drawn at (0,0). Drawing order sets what covers what: free plain tracks, occupied
		/// tracks, junctions, nodes, text boxes, then trains on top.
		/// </summary>
		public void UpdateOverview(Graphics g, Rectangle clipRect, Point offset, Rectangle screenRect)
		{
			try
			{
				Point offsetPoint = new Point(0, 0);

				if (clipRect.IsEmpty)
					return;

				Bitmap bm = new Bitmap(screenRect.Width, screenRect.Height);
				Graphics g1 = Graphics.FromImage(bm);
				g1.Clear(Config.BackColorPen.Color);
				g1.SmoothingMode = SmoothingMode.AntiAlias;
				g1.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;

				foreach (Track t in layout.Tracks)
					if (t.IsFree() && !t.IsJunction)
						t.DrawOverview(g1, offsetPoint);

				foreach (Track t in layout.Tracks)
					if (!t.IsFree() && !t.IsJunction)
						t.DrawOverview(g1, offsetPoint);

				foreach (Track t in layout.Tracks)
					if (t.IsJunction)
						t.DrawOverview(g1, offsetPoint);

				foreach (Node s in layout.Nodes)
					s.DrawOverview(g1, offsetPoint);

				foreach (Node s in layout.TextBoxes)
					s.DrawOverview(g1, offsetPoint);

				foreach (Train t in trains)
					t.DrawOverview(g1, offsetPoint);

				g1.DrawImageUnscaled(bm, 0, 0);
				g.DrawImageUnscaled(bm, 0, 0);

				g1.Dispose();
				bm.Dispose();
			}
			catch (Exception err)
			{
				Log.AddMessage("ERROR " + err.Message + " " + err.StackTrace, true);
			}
		}

		public bool BlinkLight
		{
			get
			{
				return blinkLight;
			}
			set
			{
				// While paused, the value stays as it is.
				if (Paused)
					return;
				blinkLight = value;
			}
		}

		/// <summary>
		/// clipRect is shifted by offset into layout coordinates for the visibility tests. Free
		/// tracks and text boxes are always drawn, while occupied tracks, junctions, nodes and
		/// trains are drawn only when they lie inside it. Trains are drawn last so they sit on top.
		/// </summary>
		public void UpdateScreen(Graphics g, Rectangle clipRect, Point offset, Rectangle screenRect)
		{
			try
			{
				if (clipRect.IsEmpty)
					return;

				Rectangle clipRectWholePicture = clipRect;

				// Compensate for offset
				clipRectWholePicture.X += offset.X;
				clipRectWholePicture.Y += offset.Y;

				Bitmap bm = new Bitmap(screenRect.Width, screenRect.Height);
				Graphics g1 = Graphics.FromImage(bm);
				g1.SmoothingMode = SmoothingMode.AntiAlias;
				g1.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;

				g1.Clear(Config.BackColorPen.Color);

				// Draw free tracks first
				foreach (Track t in layout.Tracks)
					if (t.IsFree() && !t.IsJunction)
						t.Draw(g1, offset);

				foreach (Track t in layout.Tracks)
					if (!t.IsFree() && !t.IsJunction && t.InRectangle(clipRectWholePicture))
						t.Draw(g1, offset);

				foreach (Track t in layout.Tracks)
					if (t.IsJunction && t.InRectangle(clipRectWholePicture))
						t.Draw(g1, offset);

				foreach (Node s in layout.TextBoxes)
					s.Draw(g1, offset);

				foreach (TrackNode s in layout.Nodes)
					if (s.InRectangle(clipRectWholePicture))
						s.Draw(g1, offset);

				foreach (Train t in trains)
					if (t.InRectangle(clipRectWholePicture))
						t.Draw(g1, offset);

				g.DrawImageUnscaled(bm, 0, 0);
				g1.Dispose();
				bm.Dispose();
			}
			catch (Exception err)
			{
				Log.AddMessage("Error " + err.Message + " " + err.StackTrace, true);
			}
		}

		public int SimSpeed
		{
			get
			{
				return clock.TimeFactor;
			}
			set
			{
				clock.TimeFactor = value;
			}
		}

		/// <summary>
		/// Does nothing once the shift is over. Events run before the clock advances, so they see
		/// the pre-step time; trains and then nodes follow. An exception skips the rest of the step
		/// and is logged.
		/// </summary>
		public void Update(TimeSpan timestep)
		{
			try
			{
				if (clock.ShiftIsOver)
					return;
				eventController.Update();
				clock.Step(timestep);
				foreach (Train train in trains)
					train.Update(timestep);
				foreach (TrackNode tmp in this.Layout.Nodes)
					tmp.Update();
			}
			catch(Exception err)
			{
				Log.AddMessage(err);
			}

		}

	}
}
