/*
 * Builds a train's timetable from number data, then from rows passed to AddRows. Rows are kept in
 * insertion order in one list, and their station names in a parallel stops list. Lookups search
 * these rows by place, in most cases ignoring case. Rows and AllDepartures return sorted copies,
 * while FirstDepart, LastArrival and EndStation use insertion order. SetArr and SetDep record
 * actual times once per row, and ResetStop clears them. Instances compare by first departure, so a
 * sorted collection of timetables runs in departure order.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using Simulator.Configuration;
using Simulator.Time;

namespace Simulator.Trains
{
    /// <summary>
    /// CLASS TrainTimetable
    /// </summary>
    [Serializable]
    public class TrainTimetable : System.IComparable
	{
		private bool reachedEndStation;
		private Train train;
		/// <summary>
		/// TimetableRow objects in the order AddRows received them; the first and last entries are
		/// treated as the start and the end of the run.
		/// </summary>
		private ArrayList timetable;
		private int coupleTo;
		private int number;
		private int newNumber;
		private TrainTimetable nextTimetable;
		private bool hasPreviuosTimetable;
		private string trainType;
		private string trainClassId = "";
		private Train.TrainDirection startDirection = Train.TrainDirection.North;
		/// <summary>
		/// Station names taken from the row data; IsStop searches this list, and AllStations starts
		/// from a copy of it.
		/// </summary>
		private ArrayList stops = new ArrayList();
		private ArrayList levels = new ArrayList();
		private TimeSpan delayIn = new TimeSpan(0);
		private string infoText = "";
		private string startTrack = "";
		private string startRoute = "";

		/// <summary>
		/// CONSTRUCTOR
		/// </summary>
		public TrainTimetable(TrainNumberData data)
		{
			// Any exception is logged and swallowed, so a failure partway through leaves later
			// fields at their defaults, for example newNumber 0 and startTrack "".
			try
			{
				// Init. variables and objects
				timetable = new System.Collections.ArrayList();
				number = data.Number;
				trainType = data.Type;
				coupleTo = data.CoupleTo;
				startRoute = data.Route;
				trainClassId = data.TrainClassId;
				// ArrayList.Clone makes a shallow copy, so later changes to the source list do not
				// affect this one, but shared elements stay shared.
				levels = (ArrayList)data.Levels.Clone(); 
				infoText = data.Text;
				// Auto derives the direction from the train number's parity; Right maps to North
				// and any other value to South.
				if ( data.Direction == LeaveSide.Auto )
					detectStartDirection();
				else
					startDirection = data.Direction == LeaveSide.Right ?  Train.TrainDirection.North : Train.TrainDirection.South;
				
				newNumber = data.NewNumber;
				startTrack = data.StartTrack;

			}
			catch( Exception exc )
			{
				Log.AddMessage( exc );
			}
		}

        /// <summary>
        /// Returns or sets whether the train has reached its final 
        /// destination.
        /// </summary>
        public bool ReachedEndStation
        {
            get { return reachedEndStation; }
            set { reachedEndStation = value; }
        }

        /// <summary>
        /// Returns the departure/starting track for this timetable.
        /// Leave the value blank ("") to ignore the starting track.
        /// </summary>
        public string StartTrack
        {
            get { return startTrack; }
        }

		public string StartRoute
		{
			get { return startRoute; }
		}


		public string TrainClassId
		{
			get { return trainClassId; }
		}

		public bool PassengerTrain
		{
			get { return TrainType.Trim().ToUpper() == "RST"; }
		}

        public DateTime LatestArrival
        {
            get 
			{ 
				// Needs at least one row and an assigned TrainObject, because both LastArrival and
				// train are dereferenced. Example: a scheduled last arrival of 10:00 with a
				// DelayIn of 3 minutes and type "gt " gives 11:03 after trimming and upper-casing.
				DateTime latestArrival =  LastArrival.Arr + DelayIn;

				string type = TrainType.Trim().ToUpper();
				if ( type == "GT" || type == "VUT" )
					latestArrival = latestArrival.AddMinutes( 60 );
				else
					if ( type == "TJT" )
						latestArrival = latestArrival.AddMinutes( 60 );  
					else
					{
						latestArrival = latestArrival.AddMinutes( 5 );
					}
				// This is added on top of the per-type allowance, so the 11:03 above becomes 13:03
				// when the train has an error.
				if ( train.MyError != TrainError.None || type == "LL")
				{
					latestArrival = latestArrival.AddMinutes( 120 );
				}
				return latestArrival;
			}
        }

        public TimeSpan DelayIn
        {
            get { return delayIn; }
            set { delayIn = value; }
        }

        public ArrayList AllStations
        {
            get 
			{
				// Starts from the stops list and appends each row place that is not already
				// present; ArrayList.Contains uses string equality, so this check is
				// case-sensitive.
				ArrayList stations = new ArrayList(stops);
				try
				{
					foreach( TimetableRow row in timetable )
						if ( !stations.Contains( row.Place ) )
							stations.Add( row.Place );
				}
				catch( Exception exc )
				{
					Log.AddMessage( exc );
				}
				return stations;	
			}
        }
        public ArrayList AllDepartures
        {
            get 
			{
				ArrayList rows = new ArrayList();
				try
				{
					foreach( TimetableRow row in timetable )
						rows.Add( row );
					// The order comes from TimetableRow's own comparison. The result is the same
					// as Rows.
					rows.Sort();
				}
				catch (Exception exc)
				{
					Log.AddMessage( exc );
				}
				return rows;	
			}
        }

		public ArrayList Rows
		{
			get 
			{
				ArrayList rows = new ArrayList();
				try
				{
					foreach( TimetableRow row in timetable )
						rows.Add( row );
					rows.Sort();
				}
				catch (Exception exc)
				{
					Log.AddMessage( exc );
				}
				return rows;	
			}
		}

		public TrainTimetable NextTimetable
		{
			get { return nextTimetable;}
			set { nextTimetable = value;}
		}

		public bool PreviousTimetable
		{
			get	{return hasPreviuosTimetable;}
			set {hasPreviuosTimetable = value;}
		}

		public int NewNumber
		{
			get { return newNumber; }
		}
		public TimetableRow LastArrival
		{
			get
			{
				TimetableRow last = null;
				try
				{
					// Returns null when there are no rows.
					if ( timetable.Count > 0 )
						last = (TimetableRow)timetable[timetable.Count - 1];
				}
				catch( Exception exc )
				{
					Log.AddMessage( exc );
				}
				return last;
			}
		}
		public int CoupleTo
		{
			get { return coupleTo; }
		}

		public int Number
		{
			get { return number; }
		}

		private void detectStartDirection( )
		{
			bool north = true;
			// Even numbers run north and odd numbers south: 100 gives North and 101 gives South. A
			// negative odd number yields -1 here, so it counts as North.
			if ( number % 2 == 1 )
				north = false;
			if ( north )
				startDirection = Train.TrainDirection.North;
			else
				startDirection = Train.TrainDirection.South;
		}

		public bool StartNorth
		{
			get 
			{
				bool north = true;
				if ( startDirection == Train.TrainDirection.South )
					north = false;
				return north;
			}
		}

		public TimeSpan TotalTime
		{
			get 
			{
				TimeSpan totalTime = new TimeSpan(0);
				try
				{

					// The result is zero when there are no rows (the exception is swallowed) or
					// when the arrival is not after the departure. Example: a departure at 23:50
					// and an arrival at 00:10, both placed on StartOfDay by GetDateTime, give a
					// negative span and so zero.
					TimeSpan ts = LastArrival.Arr - FirstDepart;
					if ( ts.Ticks > 0 )
						totalTime = ts;
				}
				catch 
				{}

				return totalTime;
			}
		}

		public bool IsStop( string stn )
		{
			foreach( string s in stops )
			{
				if ( 0 == string.Compare( stn, s, true ) )
					return true;
			}
			return false;
		}

		public bool IsEndStation( string stn )
		{
			string end = EndStation;
			// Matches the end station ignoring case, either directly or after swapping "G1" for
			// "G2" in stn, or "G2" for "G1". For example, "XG1" matches an end station of "XG2".
			if ( 0 == string.Compare( stn, end, true ) 
				|| 0 == string.Compare( stn.Replace( "G1", "G2" ), end, true ) )
				return true;

			if ( 0 == string.Compare( stn.Replace( "G2", "G1" ), end, true ) )
				return true;

			return false;
		}

		public string InfoText
		{
			get { return infoText; }
		}
		public DateTime FirstDepart
		{
			get 
			{
				try
				{
					// On an empty timetable the index throws, and the catch returns DateTime(0).
					// Such timetables therefore sort before all others in CompareTo.
					return ((TimetableRow)timetable[0]).Dep;
				}
				catch
				{
					return new DateTime(0);
				}
			}
		}

		public string TrainNumberString
		{
			get { return number.ToString(); }
		}
		public string TrainTypeAndNumberString
		{
			get {return trainType + " " + TrainNumberString; }
		}
		public Train TrainObject
		{
			get {return train;}
			set { train = value; }
		}

		public string TrainType
		{
			get { return trainType; }
		}

		public bool AppearsInLevel( int level )
		{
			return true;
		}
		public int CountRows
		{
			get { return timetable.Count; }
		}
		public TimetableRow GetRow( int index )
		{
			// Returns null for any index that is out of range instead of throwing.
			if ( index < 0 || index >= timetable.Count )
				return null;
			return (TimetableRow)timetable[index];
		}

		public TimetableRow GetDepart( string station )
		{
			// Returns the first row, in insertion order, whose place matches ignoring case.
			// ResetStop, HasStopped, SetArr and SetDep all locate their row through this method.
			foreach ( TimetableRow row in timetable )
				if ( 0 == string.Compare( row.Place, station , true ) ) 
					return row;
			return null;
		}
		public TimetableRow GetRowForSignal( string alias )
		{
			try
			{
				// Unlike GetDepart, this comparison is exact and case-sensitive.
				foreach( TimetableRow row in timetable )
					if ( row.Place == alias )
						return row;
			}
			catch( Exception exc )
			{
				Log.AddMessage( exc );
			}
			return null;
		}

		public bool IsExitSignal( string alias )
		{
			try
			{
				// True only if some row at this alias has a nonzero scheduled arrival.
				foreach( TimetableRow row in timetable )
					if ( row.Place == alias && row.Arr.Ticks > 0 )
						return true;
			}
			catch( Exception exc )
			{
				Log.AddMessage( exc );
			}
			return false;
		}

		public TimetableRow GetDepFrom( string alias )
		{
			try
			{
				// Searches the sorted rows and skips rows with no scheduled departure, so an
				// arrival-only row at alias is never returned.
				foreach ( TimetableRow row in Rows )
					if ( 0 == string.Compare( row.Place, alias , true ) && row.Dep.Ticks > 0 ) 
						return row;
			}
			catch( Exception exc )
			{
				
				Log.AddMessage( exc );
			}
			return null;
		}


		public TimetableRow GetArrAt( string alias )
		{
			try
			{
				foreach ( TimetableRow row in Rows )
					if ( 0 == string.Compare( row.Place, alias , true ) && row.Arr.Ticks > 0) 
						return row;
			}
			catch( Exception exc )
			{
				
				Log.AddMessage( exc );
			}
			return null;
		}

		public TimetableRow GetDepAfter( string alias )
		{
			try
			{
				ArrayList rows = Rows;
				bool found = false;
				// Returns the row that follows the first match in sorted order. With rows A, B, C
				// and alias "b", the result is C; the result is null if the match is last or
				// absent.
				foreach ( TimetableRow row in rows )
				{
					if ( found ) 
						return row;
					if ( 0 == string.Compare( row.Place, alias , true ) ) 
						found = true;
				}
			}
			catch( Exception exc )
			{
				Log.AddMessage( exc );
			}
			return null;

		}

		public string StartStation
		{
			get
			{
				string start = "";
				TimetableRow row = GetRow(0);
				if (row != null)
					start = row.Place;
				return start;
			}
		}

		public string EndStation
		{
			get
			{
				string endStation = "";
				if( CountRows > 0 )
				{
					TimetableRow row = GetRow(CountRows-1);
					if ( row != null )
						endStation = row.Place;
				}
				return endStation;
			}
		}

		public string RouteString
		{
			get
			{
				string routeString = "";
				try
				{
					// With no rows, indexing throws, the exception is logged, and an empty string
					// is returned.
					TimetableRow firstRow = (TimetableRow)timetable[0];
					string s1 = firstRow.GetFriendlyPlaceName() + " "  + firstRow.Dep.ToString( "HH:mm" ) + " - ";
					TimetableRow lastRow = (TimetableRow)timetable[timetable.Count - 1];
					routeString = s1 + lastRow.GetFriendlyPlaceName() + " " + lastRow.Arr.ToString( "HH:mm" );
				}
				catch( Exception exc )
				{
					Log.AddMessage( exc );
				}
				return routeString;
			}
		}

		public void ResetStop( string stn )
		{
			TimetableRow row = GetDepart( stn );
			if ( row == null )
				return;
			// Returns early when neither actual time was recorded; otherwise it clears both, so
			// that SetArr and SetDep accept new values again.
			if ( row.ActualArr.Ticks <= 0 && ! (row.ActualDep.Ticks > 0 ) )
				return;
			row.ActualArr = new DateTime( 0 );
			row.ActualDep = new DateTime( 0 );
		}

		public bool HasStopped( string stn )
		{
			TimetableRow row = GetDepart( stn );
			if ( row == null )
				return false;
			if ( row.ActualArr.Ticks > 0 || row.ActualDep.Ticks > 0 )
				return true;
			return false;
		}

		public void SetArr( string stn, DateTime time )
		{
			TimetableRow row = GetDepart( stn );
			if ( row == null )
				return;
			// Only the first call takes effect; later calls are ignored until ResetStop clears the
			// time.
			if ( row.ActualArr.Ticks != 0 )
				return;
			row.ActualArr = time;
		}

		public void SetDep( string stn, DateTime time )
		{
			TimetableRow row = GetDepart( stn );
			if ( row == null )
				return;
			if ( row.ActualDep.Ticks != 0 )
				return;
			row.ActualDep = time;
		}
		public void AddRows( ArrayList rows )
		{
			try
			{
				// A timetable with fewer than two rows is logged but its rows are still added.
				if (rows.Count < 2)
					Log.AddMessage("Rows =  " + rows.Count + "   " + TrainNumberString);
				foreach( TrainTimetableData data in rows )
				{
					timetable.Add( new TimetableRow( data, this ) );
					stops.Add( data.Station );
				}

			}
			catch( Exception exc )
			{
				Log.AddMessage( exc );
			}
		}
		public static DateTime GetDateTime( string str )
		{
			DateTime d = new DateTime(0);
			try
			{
				str = str.Trim();
				// Both "0930" and "09:30" become StartOfDay plus 9 hours 30 minutes. Any other
				// length returns DateTime(0), and non-numeric digits are logged. Hours are not
				// range-checked, so "2530" rolls over to 01:30 on the following day.
				str = str.Replace( ":", "" );
				if ( str.Length == 4 )
				{
					string sh = str.Substring( 0, 2 );
					string sm = str.Substring( 2, 2 );
					try
					{
						int hour = Int32.Parse( sh );
						int min = Int32.Parse( sm );
						DateTime day = Simulator.Time.Clock.StartOfDay;
						day = day.AddHours( hour );
						d = day.AddMinutes( min );
					}
					catch
						
					{
						Log.AddMessage( "Bad format " + str );
					}
				}
			}
			catch( Exception exc )
			{
				Log.AddMessage( exc );
			}
			return d;
		}

		public string GetString()
		{
			string rowString = "";
			// Header columns are padded to 20 characters to line up with each row's ToString.
			string headtStr = "  STN".PadRight( 20, ' ') + "  ANK".PadRight( 20, ' ') + "  AVG"  + Environment.NewLine;
			try
			{
				for ( int i = 0; i < timetable.Count; i++ )
				{
					TimetableRow r = (TimetableRow)timetable[i];
					rowString += r.ToString() + Environment.NewLine;
				}
				rowString += Environment.NewLine;
			}
			catch( Exception exc )
			{
				Log.AddMessage( exc );
			}
			return headtStr + rowString + Environment.NewLine;
		}


		public override string ToString()
		{
			return TrainNumberString;
		}

		public void PrintDelayInfo()
		{
			try
			{
				// Any exception from LatestArrival, such as one caused by having no rows or no
				// train, is logged instead of being thrown.
				System.Console.WriteLine( TrainTypeAndNumberString + ":  Förs: " + DelayIn.TotalMinutes + "   (" + LatestArrival.ToString( "HH:mm" ) + ")" );
			}
			catch( Exception exc )
			{
				Log.AddMessage( exc );
			}
		}
		#region IComparable Members

		public int CompareTo(object obj)
		{
			// The earlier FirstDepart sorts first. Equal departures, null, and objects of any
			// other type all compare as 0.
			if( obj is TrainTimetable)
			{
				TrainTimetable tt = (TrainTimetable) obj;
				if ( tt.FirstDepart > this.FirstDepart )
					return -1;
				if ( tt.FirstDepart < this.FirstDepart )
					return 1;
			}
			return 0;
		}

		#endregion	
	}
}
