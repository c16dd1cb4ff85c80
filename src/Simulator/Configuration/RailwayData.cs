/*
 * Loads place and auto-route records from two XML files and looks places up by id or name. The
 * manager reads both files into one DataSet with inferred schemas, then turns each Plats row into
 * PlaceData and each AutoRoute row into AutoRouteData; rows of other tables are ignored. Load
 * errors are logged, and whatever was added before the failure is kept.
 */
namespace Simulator.Configuration {
	using System;
	using System.Collections;
	using System.Data;
	using System.Data.SqlClient;
	
	[Serializable]public class RailwayDataManager {
		ArrayList places = new ArrayList();
		
		ArrayList autoRoutes = new ArrayList();
		
		public RailwayDataManager(string placeFile, string autoroutefile) {
			using (DataSet ds = new DataSet()) {
				try {
					ds.ReadXml(placeFile, XmlReadMode.InferSchema);
					// If the first file fails to read, the second is skipped and both lists stay
					// empty.
					ds.ReadXml(autoroutefile, XmlReadMode.InferSchema);

					loadObjects (ds);
				} catch (Exception ex) {
					Log.AddMessage(ex);
				}
			}
		}

		


		public ArrayList Places {get {return places;}}
		
		public ArrayList AutoRoutes {get {return autoRoutes;}}
		

		/// <summary>
		/// Exact, case-sensitive match on Name; the first match wins, and null means none was
		/// found.
		/// </summary>
		public PlaceData GetPlaceDataFromName(string name) {
			try {
				PlaceData returnVal = null;
				foreach (PlaceData pll in places) {
					if (pll.Name==name) {
						returnVal = pll;
						break;
					}
				}
				return returnVal;
			} catch (Exception ex) {
				Log.AddMessage(ex);
				return null;
			}			
		}

		/// <summary>
		/// The Id comparison ignores case, so "hb" matches "HB"; a miss is logged with the id and
		/// returns null.
		/// </summary>
		public PlaceData GetPlaceData(string id) {
			try {
				PlaceData returnVal = null;
				foreach (PlaceData pll in places) {
					if (string.Compare(pll.Id, id, true) == 0) {
						returnVal = pll;
						break;
					}
				}
				if (returnVal == null) 
					Log.AddMessage("Hittar ej namninfo för '" + id + "'");
				return returnVal;
			} catch (Exception ex) {
				Log.AddMessage(ex);
				return null;
			}
		}


		
		
		private void loadObjects(DataSet ds) {
			places.Clear();
			Log.AddMessage("Load railway data");
			try {
				foreach (DataTable dt in ds.Tables) {
					foreach (DataRow dr in dt.Rows) {
						switch (dr.Table.TableName ) {
							case "Plats": 
								places.Add(new PlaceData(dr));
								break;
							case "AutoRoute":
								autoRoutes.Add(new AutoRouteData(dr));
								break;
						}
					}
				}
			} catch (Exception ex) {
				Log.AddMessage(ex);
			}
		}
	}
	
	public class PlaceData {
		public bool passengers;
		public string Id="";
		public string Name="";
		/// <summary>
		/// A missing Id or Namn column, or a PU value other than true/false text, is logged; fields
		/// set before the failure keep their values.
		/// </summary>
		public PlaceData(DataRow dr) {
			try {
				Id = (string) dr["Id"];
				Name = (string) dr["Namn"];
				if (dr.Table.Columns.Contains("PU") && !(dr["PU"] is DBNull))
					passengers = bool.Parse((string) dr["PU"]);
			} catch (Exception ex) {
				Log.AddMessage(ex);
			}
		}
	}

	public class LocalStationData {
		public bool FreightStation;
		public bool Border;
		public string Name="";
		public LocalStationData(DataRow dr) {
			try {
				Name = (string) dr["Namn"];
				FreightStation = bool.Parse((string) dr["Gods"]);
				Border = bool.Parse((string) dr["Border"]);
			} catch (Exception ex) {
				Log.AddMessage(ex);
			}
		}
	}

	public class AutoRouteData {
		public string Station="";
		public AutoRouteData(DataRow dr) {
			try {
				Station = (string) dr["Station"];

			} catch (Exception ex) {
				Log.AddMessage(ex);
			}
		}
	}
}
