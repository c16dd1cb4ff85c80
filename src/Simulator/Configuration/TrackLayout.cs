/*
 * Builds plain data objects for the track layout from two XML files. The manager reads the layout
 * file into a DataSet with inferred schema, adds a NodeData for every Node row and a TrackData for
 * every Track row to one mixed objects list, then reads the connections file and adds a
 * ConnectionData for each connection row. Each record class parses its row in its constructor,
 * logging errors and keeping defaults for fields not reached. Subclasses read their own fields
 * after the base constructor has run.
 */
namespace Simulator.Configuration {
	using System;
	using System.Collections;
	using System.Data;
	using System.Data.SqlClient;
	
	/// <summary>
	/// Loads the track layout from file
	/// </summary>
	[Serializable]
	public class TrackLayoutDataManager {
		public ArrayList objects=new ArrayList();
		public ArrayList connections = new ArrayList();
		/// <summary>
		/// An exception from reading either file, or from a ConnectionData constructor, lands in
		/// this one catch: the remaining connections are skipped, and items already added stay.
		/// </summary>
		public TrackLayoutDataManager(string layoutFile, string connectionsFile) {
			try {
				using (DataSet ds = new DataSet()) {
					ds.ReadXml(layoutFile, XmlReadMode.InferSchema);
					loadObjects (ds);
				}

				using (DataSet ds = new DataSet()) {
					ds.ReadXml(connectionsFile, XmlReadMode.InferSchema);
					foreach (DataTable dt in ds.Tables) {
						foreach (DataRow dr in dt.Rows) {
							switch (dr.Table.TableName ) {
								case "connection": 
									connections.Add(new ConnectionData(dr));
									break;
							}
						}
					}
				}
			} catch (Exception ex) {
				Log.AddMessage(ex);
			}
		}

		public ArrayList Objects {get {return objects;}}
		public ArrayList Connections {get {return this.connections;}}
		
		
		
		private void loadObjects(DataSet ds) {
			objects.Clear();
			Log.AddMessage("Load objects");
			try {
				foreach (DataTable dt in ds.Tables) {
					foreach (DataRow dr in dt.Rows) {
						switch (dr.Table.TableName ) {
							case "Node": 
								objects.Add(new NodeData(dr));
								break;
							case "Track":
								objects.Add(new TrackData(dr));
								break;
						}
					}
				}
			} catch (Exception ex) {
				Log.AddMessage(ex);
			}
		}
	}


	public class ConnectionData {
		public string Start="";
		public string Dest="";
		public int MinTime=5;

		/// <summary>
		/// Unlike the other records, this has no try/catch, so a missing start or dest column, or a
		/// null value, throws out to the manager. MinTime stays 5 because no column sets it.
		/// </summary>
		public ConnectionData(DataRow dr) {
			Start = (string) dr["start"];
			Dest = (string) dr["dest"];
		}
	}


	public class NodeData {
		public int Id;
		public int X;
		public int Y;
		
		/// <summary>
		/// Stays "FKT" with the parameterless constructor or when parsing stops before NodeType;
		/// otherwise the row supplies it.
		/// </summary>
		public string NodeType = "FKT";
		public string Direction="";
		public string Text="";
		public string PlaceId="";
		public string Alias="";
		public string Connection="";

		public NodeData() {}

		/// <summary>
		/// Id, X, Y and NodeType are required. The DBNull checks make the rest optional per row,
		/// but each column must exist in the inferred schema: indexing an absent column throws and
		/// stops the remaining fields.
		/// </summary>
		public NodeData(DataRow dr) {
			try {
				Id = int.Parse((string) dr["Id"]);
				X = int.Parse((string) dr["X"]);
				Y = int.Parse((string) dr["Y"]);

				NodeType = (string) dr["NodeType"];
				if (!(dr["Direction"] is DBNull))
					Direction = (string) dr["Direction"];
				if (!(dr["Text"] is DBNull))
					Text = (string) dr["Text"];
				if (!(dr["PlaceId"] is DBNull))
					PlaceId = (string) dr["PlaceId"];
				// Alias is stored in upper case, so "hb" becomes "HB".
				if (!(dr["Alias"] is DBNull))
					Alias = ((string) dr["Alias"]).ToUpper();
				if (!(dr["Connection"] is DBNull))
					Connection = (string) dr["Connection"];
			} catch (Exception ex) {
				Log.AddMessage(ex);
			}
		}
	}

	public class SimpleNodeData : NodeData {
		public SimpleNodeType Type;
		/// <summary>
		/// The base constructor runs first, so the common node fields are set even if Type fails.
		/// Only the five known words set Type. Any other word, or an absent column, leaves the
		/// enum's default value; a null value throws on the cast and is logged.
		/// </summary>
		public SimpleNodeData(DataRow dr) : base(dr) {
			try {
				if (dr.Table.Columns.Contains("Type"))
					switch ((string)dr["Type"]) {
						case "trackswitch" : 
							Type = SimpleNodeType.Switch;
							break;
						case "springswitch" :
							Type = SimpleNodeType.SpringSwitch;
							break;
						case "fictive":
							Type = SimpleNodeType.Fictive;
							break;
						case "bufferstop":
							Type = SimpleNodeType.BufferStop;
							break;
						case "blocksignal":
							Type = SimpleNodeType.BlockSignal;
							break;
					}
				
			} catch (Exception ex) {
				Log.AddMessage(ex);
			}
		}
		
	}
	
	public class BorderNodeData : NodeData  {
		public  int Number;
		public string Station="";
		/// <summary>
		/// Station is required. Number is parsed only when the column exists, and a null in it
		/// throws and is logged.
		/// </summary>
		public BorderNodeData(DataRow dr) : base(dr) {
			try {
				Station = (string) dr["Station"];
				if (dr.Table.Columns.Contains("Number"))
					Number = int.Parse((string)dr["Number"]);
				
			} catch (Exception ex) {
				Log.AddMessage(ex);
			}
		}
	}

	public class TextBoxData : NodeData  {
		public bool Highlight = false;
		/// <summary>
		/// Reads Text again without the null check, so here a null Text throws. Highlight is
		/// optional, but must be true/false text when present.
		/// </summary>
		public TextBoxData(DataRow dr) : base(dr) {
			try {
				Text = (string) dr["Text"];
				if (dr.Table.Columns.Contains("Highlight") && !(dr["Highlight"] is DBNull))
					Highlight = bool.Parse((string)dr["Highlight"]);
				
			} catch (Exception ex) {
				Log.AddMessage(ex);
			}
		}
	}

	public class StationSignData : TextBoxData {		
		public StationSignData(DataRow dr) : base(dr) {}
	}
	
	public class EnterSignalData : SimpleNodeData  {
		public string Station="";
		public EnterSignalSite Site = EnterSignalSite.Center;
		public TrackType TrackDirection = TrackType.Single;
		public System.Collections.ArrayList AcceptedTrainClasses = new System.Collections.ArrayList();
		public bool FreighYard=false;
		public bool NarrowWidth = false;
		public bool WithinStation = false;

		/// <summary>
		/// Station and Site are required; Site "N" or "S" selects North or South, and any other
		/// text keeps Center.
		/// </summary>
		public EnterSignalData(DataRow dr) : base(dr) {
			try {
				Station = (string) dr["Station"];
				switch((string)dr["Site"]) {
					case "N" : 
						Site = EnterSignalSite.North; 
						break;
					case "S" : 
						Site = EnterSignalSite.South;
						break;
				}

				// This re-reads Direction as the track direction. "both", unknown and missing values
				// give Single.
				switch (dr["Direction"] as string) {
					case "up":
						TrackDirection = TrackType.Up;
						break;
					case "down":
						TrackDirection = TrackType.Down;
						break;
					case "both":
						TrackDirection = TrackType.Single;
						break;
					
				}

				// If the Freight column holds a value, it must parse. A bad value throws and skips
				// the remaining fields.
				FreighYard = dr.Table.Columns.Contains("Freight") && !(dr["Freight"] is DBNull) && bool.Parse((string)dr["Freight"]);
				if (dr.Table.Columns.Contains("NarrowWidth") && !(dr["NarrowWidth"] is DBNull))
					NarrowWidth = bool.Parse((string) dr["NarrowWidth"]);
				if (dr.Table.Columns.Contains("WithinStation") && !(dr["WithinStation"] is DBNull))
					WithinStation = bool.Parse((string) dr["WithinStation"]);

				// Comma-separated ids are trimmed and empty entries dropped, so " IC, RC ,,X2"
				// gives IC, RC and X2.
				if (dr.Table.Columns.Contains("TrainClasses") && !(dr["TrainClasses"] is DBNull)) {
					string classes = ((string) dr["TrainClasses"]).Trim();
					foreach(string t in classes.Split(split)) {
						string id = t.Trim();
						if (id != "") {
							AcceptedTrainClasses.Add(id);
						}
					}
				}
			} catch (Exception ex) {
				Log.AddMessage(ex);
			}
		}
		
		static char[]split = new char[] {','};
		
	}

	public class TrackData {
		public int NodeSouth=-1;
		public int NodeNorth=-1;
		public bool IsLine=false;
		public int Length=1000;
		public bool NormalWidth=true;
		public bool NarrowWidth;
		public bool Electrified=true;
		public bool IsViaduct = false;
		public string Traffic="E";
		public int MaxSpeed=130;
		public int LineBlocks=1;
		public bool PassengerTrainsAllowed = true;
		public bool IsSignalled = false;
		public string Number="";
		public string PlaceId="";
		public string Alias="";

		public TrackData() {}

		/// <summary>
		/// Length, South, North, Speed, Electrified and Line must be present and parse, in that
		/// order. A failure leaves later fields at their defaults: if Speed fails, MaxSpeed stays
		/// 130 and IsLine false. The Number, Traffic and Place columns must also exist.
		/// </summary>
		public TrackData(DataRow dr) {
			try {
				Length = int.Parse((string) dr["Length"]);
				NodeSouth = int.Parse((string) dr["South"]);
				NodeNorth = int.Parse((string) dr["North"]);
				MaxSpeed = int.Parse((string) dr["Speed"]);
				Electrified = bool.Parse((string) dr["Electrified"]);
				// A Viaduct column that exists but is null on this row makes the cast throw.
				IsViaduct = dr.Table.Columns.Contains("Viaduct") && bool.Parse((string)dr["Viaduct"]);
				IsLine = bool.Parse((string) dr["Line"]);
				// Blocks is read only when IsLine is true; other tracks keep LineBlocks at 1.
				if (IsLine && dr.Table.Columns.Contains("Blocks") && !(dr["Blocks"] is DBNull))
					LineBlocks = int.Parse((string) dr["Blocks"]);
				
				if (!(dr["Number"] is DBNull))
					Number = (string) dr["Number"];
				if (!(dr["Traffic"] is DBNull))
					Traffic = (string) dr["Traffic"];
				if (!(dr["Place"] is DBNull))
					PlaceId = (string) dr["Place"];

				if (dr.Table.Columns.Contains("Alias") && !(dr["Alias"] is DBNull))
					Alias = (string) dr["Alias"];

				if (dr.Table.Columns.Contains("Signalled"))
					IsSignalled = bool.Parse((string)dr["Signalled"]);
			} catch (Exception ex) {
				Log.AddMessage(ex);
			}
		}
	}

	public class StationTrackData : TrackData {
		public bool StopTrack;
		public string Station="";
		public bool ChangeEngineSide = false;
		public bool HasPlatformAbove = false;
		public bool HasPlatformBelow = false;
		/// <summary>
		/// Number is required here, and "0" becomes empty. StopTrack reads the same Signalled
		/// column the base constructor used for IsSignalled, so the two agree when parsing
		/// succeeds. PlatformAbove and PlatformBelow are required.
		/// </summary>
		public StationTrackData(DataRow dr) : base(dr)  {
			try {
				Station = (string) dr["Station"];
				Number = (string) dr["Number"];
				if (Number == "0")
					Number = "";
				StopTrack = bool.Parse((string) dr["Signalled"]);
				HasPlatformAbove = bool.Parse((string) dr["PlatformAbove"]);
				HasPlatformBelow = bool.Parse((string) dr["PlatformBelow"]);
			} catch (Exception ex) {
				Log.AddMessage(ex);
			}
		}
	}

	public class LineTrackData : TrackData {
		/// <summary>
		/// The default stays lowercase "e", while any value read is upper-cased, so a row with "e"
		/// gives "E".
		/// </summary>
		public string TrackType="e";
		public LineTrackData() {}
		public LineTrackData(DataRow dr) : base(dr) {
			try {
				if (dr.Table.Columns.Contains("Type") && !(dr["Type"] is DBNull))
					TrackType = ((string)dr["Type"]).ToUpper();
			} catch (Exception ex) {
				Log.AddMessage(ex);
			}
		}
	}

	public class DataHelper {
		/// <summary>
		/// val gets the column's value, or "" when the flag is false.
		/// </summary>
		public bool GetString(DataRow dr, string column, ref string val) {
			bool ret = false;
			try {
				val = "";
				// Also false when the column is absent or null. A non-string value throws on the
				// cast and is logged, leaving val empty and the result false.
				if (dr.Table.Columns.Contains(column))
					if (!(dr[column] is DBNull)) {
						val = (string) dr[column];
						ret = true;
					}
			} catch (Exception ex) {
				Log.AddMessage(ex);
			}
			return ret;
		}
	}
}
