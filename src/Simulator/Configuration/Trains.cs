/*
 * Loads train classes and train numbers, with their timetables, from two XML files. The manager
 * reads both files into one DataSet. It first turns every Tågklass row into TrainClassData keyed
 * by Id, then every Train row whose Id does not start with "0" into TrainNumberData keyed by
 * number. Each train's child rows become TrainTimetableData objects, which go both into the
 * train's own list and into the manager's shared Timetables list.
 */
namespace Simulator.Configuration {
	using System;
	using System.Collections;
	using System.Data;
	using System.Data.SqlClient;
	
	[Serializable]public class TrainClassData {
		private string id="";
		private string name="";
		
		private float maxSpeed = 100;
		private int percentOverspeed = 0;
		private float maxAcceleration = 0.4f;

		private bool electric = true;
		private bool normalWidth=true;
		private bool passengers=false;

		public int Length = 100;
		public bool SwitchSide=false;

		/// <summary>
		/// Fields are parsed in order; a bad value is logged, later fields keep their defaults, and
		/// the object is still used. Sth is parsed as an int, so "120.5" fails.
		/// </summary>
		public TrainClassData(DataRow dr) {
			try {
				id = (string) dr["Id"];
				name = (string) dr["Namn"];
				maxSpeed = int.Parse((string) dr["Sth"]);
				electric = bool.Parse((string) dr["El"]);
				// Only a decimal point is allowed, with no sign or thousands separator. The data
				// file's separator is a dot, whatever the current culture.
				maxAcceleration = float.Parse((string) dr["Acc"],
					System.Globalization.NumberStyles.AllowDecimalPoint, System.Globalization.CultureInfo.InvariantCulture);
				normalWidth = bool.Parse((string)dr["Normsp"]);
				percentOverspeed = int.Parse((string) dr["Overspeed"]);
				Length = int.Parse((string) dr["Length"]);
				passengers = bool.Parse((string) dr["Passengers"]);
				SwitchSide = bool.Parse((string) dr["Switch"]);
				Log.AddMessage("Train class "+id+":"+maxSpeed+" "+maxAcceleration);
			} catch (Exception ex) {
				Log.AddMessage(ex);
			}
		}

		public string Id {get {return id;}}
		public string Name {get {return name;}}
		public float MaxSpeed {get {return maxSpeed;}}
		public bool Passengers {get {return passengers;}}
		
		/// <summary>
		/// The percentage as a fraction, so 15 gives 0.15.
		/// </summary>
		public double AllowedOverspeed {get {return percentOverspeed/100.0;}}
		public int PercentOverspeed {get {return percentOverspeed;}}

		public float MaxAcc {get {return maxAcceleration;}}
		public bool IsElectric {get {return electric;}}
		public bool NormalWidth {get {return normalWidth;}}
	}

	[Serializable]public class TrainDataManager {
		Hashtable trainNumbers = new Hashtable();
		ArrayList timeTables = new ArrayList();
		Hashtable trainClasses = new Hashtable();
		
		
		public TrainDataManager(string trainDataFile, string trainClassFile) {
			try {
				using ( DataSet ds = new DataSet()) {
					ds.ReadXml(trainDataFile, XmlReadMode.InferSchema);
					ds.ReadXml(trainClassFile, XmlReadMode.InferSchema);
					loadObjects (ds);
				}
			} catch (Exception ex) {
				Log.AddMessage(ex);
			}
		}

		public Hashtable TrainNumbers {get {return trainNumbers;}}
		public Hashtable TrainClasses {get {return trainClasses;}}
		public ArrayList Timetables {get {return timeTables;}}

		public TrainClassData GetTrainClass(string id) {
			return (TrainClassData) trainClasses[id];
		}
		
		/// <summary>
		/// Hashtable.Add throws on a repeated key, and a missing Tågklass or Train table makes
		/// Tables[name] null. Either ends the whole load in the catch, keeping the entries added so
		/// far.
		/// </summary>
		private void loadObjects(DataSet ds) {
			Log.AddMessage("Loading train data...");
//			Load trainclasses			
			try {
				foreach (DataRow dr in ds.Tables["Tågklass"].Rows) {
					TrainClassData trcls = new TrainClassData(dr);
					trainClasses.Add(trcls.Id, trcls);
				}

				foreach (DataRow dr in ds.Tables["Train"].Rows) {
					// Ids starting with "0", such as "0123", are logged and skipped.
					if (!((string)dr["Id"]).StartsWith("0")) {
						TrainNumberData trnm = new TrainNumberData(this, dr);
						trainNumbers.Add(trnm.Number, trnm);
					}
					else 
						Log.AddMessage ("Skip train - id starts with 0 "+(string) dr["Id"]);
				}
			} catch (Exception ex) {
				Log.AddMessage(ex);
			}
		}
	}



	public class TrainNumberData : IComparable  {
		public int Number;
		public LeaveSide Direction=LeaveSide.Auto;
		public int NewNumber;
		public ArrayList timetable; //Timetable
		public int CoupleTo=0;
		public string Type="GT";
		public string TrainClassId="";
		public string Text="";
		public ArrayList Levels = new ArrayList();
		public string StartTrack="";
		public string Route="";

		/// <summary>
		/// Number is parsed first, so a row that fails later is still added under its number. A row
		/// that fails on Id keeps 0, and a second such row collides on key 0.
		/// </summary>
		public TrainNumberData(TrainDataManager tdmgr, DataRow dr) {
			try {
				Number = int.Parse((string) dr["Id"]);
				// A blank or whitespace-only CoupleTo keeps 0.
				if (!(dr["CoupleTo"] is DBNull) && ((string)dr["CoupleTo"]).Trim().Length > 0)
					CoupleTo = int.Parse((string) dr["CoupleTo"]);
				Type = (string) dr["Type"];
				Text = (string) dr["Text"];
				Levels.Add(1);


				if (!(dr["Direction"] is DBNull)) {
					string dir = ((string) dr["Direction"]).Trim();
					// Case-insensitive: "n" or "N" gives Right, "s" or "S" gives Left, and
					// anything else keeps Auto.
					switch (dir.ToUpper()) {
						case "N" : Direction = LeaveSide.Right;
							break;
						case "S" : Direction = LeaveSide.Left;
							break;
					}
				}
				if (!(dr["NewId"] is DBNull)) {
					// A NewId that fails to parse is ignored without a log entry, and NewNumber
					// stays 0.
					try {
						NewNumber = int.Parse((string) dr["NewId"]);
					} catch {}
				}

				if (!(dr["Class"] is DBNull))
					TrainClassId = ((string) dr["Class"]).Trim();

				if (dr.Table.Columns.Contains("StartRoute") && !(dr["StartRoute"] is DBNull))
					Route = (string) dr["StartRoute"];

				if (dr.Table.Columns.Contains("StartTrack") && !(dr["StartTrack"] is DBNull))
					StartTrack = (string) dr["StartTrack"];





				// Uses the table's first child relation, inferred from nested elements; if there
				// is none, indexing throws and timetable stays null.
				DataRow[] timerows = dr.GetChildRows(dr.Table.ChildRelations[0]);
				timetable = new ArrayList();
				foreach (DataRow dr2 in timerows) {
					TrainTimetableData ttde = new TrainTimetableData(dr2, this);
					tdmgr.Timetables.Add(ttde);
					timetable.Add(ttde);
				}
			} catch (Exception ex) {
				Log.AddMessage(ex);
			}
		}
		
		/// <summary>
		/// Orders by Number, ascending; any other object, including null, compares as equal.
		/// </summary>
		public int CompareTo(object obj) {
			if (obj is TrainNumberData) {
				TrainNumberData tnd = (TrainNumberData) obj;
				if (this.Number > tnd.Number)
					return 1;
				if (this.Number < tnd.Number)
					return -1;
			}
			return 0;
		}
		
	}
}
