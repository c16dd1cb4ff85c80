/*
 * Holds one timetable row for a train at a station and lets rows be sorted by time. Time strings
 * such as "08:15" or "+00:30" are parsed into offsets from a fixed reference midnight, and a
 * leading plus adds a day. CompareTo ranks rows by the later of arrival and departure, so sorting
 * orders the rows chronologically by that time.
 */
using System;
using System.Data;

namespace Simulator.Configuration
{
	public class TrainTimetableData : IComparable
	{
        /// <summary>
        /// Every parsed time is an offset from this midnight, which keeps times from different rows
        /// comparable.
        /// </summary>
        private static DateTime StartOfDay=new DateTime(2004,6,1,0,0,0);

		public int TrainNumber=0;
		public string Station="";
		public string Info="";

		/// <summary>
		/// Zero ticks is also what GetDateTime returns for a blank or unparseable time, so it marks
		/// a missing time.
		/// </summary>
		public DateTime Arr=new DateTime(0);
		public DateTime Dep=new DateTime(0);

		public TrainTimetableData(string station)
		{
            Station = station;
		}
		
		/// <summary>
		/// Copies the train number, then reads each string-valued column named Arr, Dep, Stn or
		/// Info. Other columns and non-string values such as DBNull are ignored, so a missing time
		/// stays at zero ticks.
		/// </summary>
		public TrainTimetableData(DataRow dr,TrainNumberData tnum)
		{
            try
            {
                TrainNumber = tnum.Number;

                foreach (DataColumn dc in dr.Table.Columns)
                {
                    if (dr[dc] is string)
                    {
                        string val = (string)dr[dc];
                        switch (dc.ColumnName)
                        {
                            case "Arr":
                                Arr = GetDateTime(val);
                                break;
                            case "Dep":
                                Dep = GetDateTime(val);
                                break;
                            case "Stn":
                                Station = val;
                                break;
                            case "Info":
                                Info = val;
                                break;
                        }
                    }
                }
            }
			catch (Exception e)
			{
                Log.AddMessage(e);
			}
		}

        /// <summary>
        /// Parses HHMM with optional colons: "08:15" becomes 0815, which is midnight plus 8 h 15
        /// min, and "+23:40" becomes midnight plus 47 h 40 min. Any other length gives zero ticks,
        /// and a non-numeric value is logged and also gives zero ticks. Hours and minutes are not
        /// range-checked, so "25:70" gives 26 h 10 min.
        /// </summary>
        public static DateTime GetDateTime(string str)
        {
            DateTime dt = new DateTime(0);

            try
            {
                str = str.Trim();
                // With the colons removed, a single-digit hour such as "8:15" is three characters
                // long and yields zero ticks.
                str = str.Replace(":", "");

                bool nextday = false;
                if ((str.Length == 5) && (str.StartsWith("+")))
                {
                    str = str.Substring(1, 4);
                    nextday = true;
                }

                if (str.Length == 4)
                {
                    string h = str.Substring(0, 2);
                    string m = str.Substring(2, 2);

                    int hrs = int.Parse(h);
                    int min = int.Parse(m);

                    dt = StartOfDay.AddHours(hrs).AddMinutes(min);
                    if (nextday)
                        dt = dt.AddHours(24);
                }
            }
            catch
            {
                Log.AddMessage("Error when parsing : " + str);
            }

            return dt;
        }
		
		/// <summary>
		/// A missing time is zero ticks, so whichever time is present wins.
		/// </summary>
		private DateTime getLatestTime()
		{
			DateTime latest=Dep;

			if(Arr>latest)
				latest=Arr;

			return latest;
		}

		/// <summary>
		/// Equal times give 0, and so does an argument that is null or not a TrainTimetableData.
		/// </summary>
		public int CompareTo(object obj)
		{
			int result=0;
			TrainTimetableData other=obj as TrainTimetableData;

			if(other!=null)
			{
				DateTime thistime=getLatestTime();
				DateTime othertime=other.getLatestTime();
				
				if(thistime>othertime)
					result=1;
				else if(othertime>thistime)
					result=-1;
			}

			return result;
		}
	}
}
