/*
 * One stop in a train's timetable: place, scheduled and actual arrival and departure, and the
 * owning TrainTimetable used for naming. An unset time is a DateTime with zero ticks, and rows
 * order by the later of arrival and departure.
 */
using System;
using Simulator.Configuration;

namespace Simulator.Trains
{
	/// <summary>
	/// Summary description for TimetableRow.
	/// </summary>
	[Serializable]
	public class TimetableRow : IComparable
	{
		private string place;
		private DateTime arr;
		private DateTime dep;
		private TrainTimetable timetab;

		private bool mustStop = true;
		/// <summary>
		/// Zero ticks means the time has not been recorded; GetCurrentDepartures tests ActualDep
		/// this way.
		/// </summary>
		private DateTime actualArr = new System.DateTime(0);
		private DateTime actualDep = new System.DateTime(0);
		private string info = "";

		public TimetableRow(TrainTimetableData data, TrainTimetable timetab)
		{
			// Stored upper-cased and trimmed, so comparisons need upper-case text.
			this.place = data.Station.ToUpper().Trim();
			this.timetab = timetab;
			this.arr = data.Arr;
			this.dep = data.Dep;
			this.info = data.Info;
		}

		public string Place
		{
			get 
			{
				return this.place;
			}
		}

		public DateTime Arr
		{
			get
			{
				return this.arr;
			}
		}

		public string Info
		{
			get 
			{
				return this.info;
			}
		}
		public DateTime Dep
		{
			get
			{
				return this.dep;
			}
		}

		public DateTime ActualArr
		{
			get
			{
				return actualArr;
			}
			set 
			{
				actualArr = value;
				Log.AddMessage("Sätt ankomst " + timetab.TrainNumberString + ": " + value.ToString("HH:mm") + " " + place);
			}
		}

		public DateTime ActualDep
		{
			get
			{
				return actualDep;
			}
			set
			{
				actualDep = value;
				Log.AddMessage("Sätt avgång " + timetab.TrainNumberString + ": " + value.ToString("HH:mm") + " " + place);
			}
		}

		public DateTime LatestTime
		{
			get 
			{
				if (dep > arr)
					return dep;
				return arr;
			}
		}

		/// <summary>
		/// A place such as "X_Y" splits at the first underscore into a station and a suffix. The
		/// suffix is shown in parentheses when the row has an arrival or when the station is not
		/// one of the listed ids, so "X_Y" with an arrival gives X's full name plus " (Y)".
		/// </summary>
		public string GetFriendlyPlaceName()
		{
			string info = "";
			int pos = place.IndexOf("_");
			string station;
			if (pos > 0)
			{
				station = place.Substring(0,pos).ToUpper();
				string reason = place.Substring(pos+1).ToUpper();
				if (arr.Ticks > 0 || (station!="K" && station!="SK" && station.ToUpper()!="FV" && station!="ÖR" && station!="KIL" && station!="KS" && station!="HRBG"))
					info = " (" + reason + ")";
			}
			else
				station = place;
			return Simulation.GetFullPlaceName(station) + info;
		}

		public bool MustStop
		{
			get 
			{
				return this.mustStop;
			}
		}

		public TrainTimetable TimetableObject
		{
			get 
			{
				return this.timetab;
			}
		}

		public override string ToString()
		{
			return "";
		}
		#region IComparable Members

		/// <summary>
		/// A null or non-row object compares as equal; otherwise rows compare by LatestTime, so a
		/// row with only a departure sorts by that departure.
		/// </summary>
		public int CompareTo(object obj)
		{
			if (obj == null || !(obj is TimetableRow))
				return 0;
			TimetableRow tmp = (TimetableRow)obj;

			return this.LatestTime.CompareTo(tmp.LatestTime);
		}

		#endregion
	}
}
