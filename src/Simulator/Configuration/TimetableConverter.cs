/*
 * Converts a tab-separated text timetable into the XML train file format. Convert reads the text
 * line by line, groups rows into TrainData objects that each collect TimetableRow stops, and keys
 * each finished train by its parsed number in a Hashtable. At the end of input it passes that
 * table to Store, which writes one Train element per entry with a fixed set of child elements and
 * one Stop element per row. Blank lines and lines starting with '#' separate blocks and reset the
 * row counter, so a row right after one of them starts a new train if it has more than five
 * columns.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Xml;

namespace Simulator.Configuration
{
	/// <summary>
	/// Summary description for TimetableConverter.
	/// </summary>
	public class TimetableConverter
	{
		/// <summary>
		/// Collects one train's header fields and its stops while Convert reads the text; Store
		/// writes most of these fields back out.
		/// </summary>
		private class TrainData
		{
			/// <summary>
			/// Holds TimetableRow entries in the order they were read; Store writes them as Stop
			/// elements in the same order.
			/// </summary>
			public ArrayList rows = new ArrayList();
			public string consist = "GT";
			public string type = "GT";
			public string number = "1";
			public string direction = "S";
			/// <summary>
			/// Convert appends each non-empty eighth column of the train's rows followed by a
			/// space, so a non-empty value ends in a space.
			/// </summary>
			public string info = "";
			public string newNumber = "0";
			public string startTrack = "";
			public string route = "";
		}

		/// <summary>
		/// One stop as text; Convert fills either dep or arr on a row, never both, with colons
		/// removed, e.g. "7:05" becomes "705".
		/// </summary>
		private class TimetableRow
		{
			public string station = "";
			public string arr = "";
			public string dep = "";
		}

		/// <summary>
		/// Returns the trimmed field, or logs and returns an empty string when the index is past
		/// the end or the field is null, so optional columns can be read without checking the array
		/// length.
		/// </summary>
		private string GetString(string[] arr, int index)
		{
			string ret = "";
			try
			{
				ret = arr[index].Trim();
			}
			catch(Exception err)
			{
				Log.AddMessage(err);
			}
			return ret;
		}

		public void Store(string file, Hashtable trains)
		{
			// Closing the writer ends the document and releases the file.
			XmlTextWriter tw = new XmlTextWriter(file, System.Text.Encoding.UTF8);
			tw.WriteStartDocument();
			tw.Formatting = Formatting.Indented;
			tw.WriteComment("Generated data " + DateTime.Now.ToString());
			tw.WriteStartElement("Trains");

			// The keys are cast to int, matching the table Convert builds; Hashtable order is not
			// defined, so trains can come out in any order.
			foreach (int key in trains.Keys)
			{
				TrainData data = (TrainData)trains[key];
				tw.WriteStartElement("Train");

				tw.WriteElementString("Id", data.number.ToString());
				// NewId, CoupleTo, StartTrack, StartRoute, Levels and Halts are written as fixed
				// values, not from the TrainData.
				tw.WriteElementString("NewId", "0");
				tw.WriteElementString("CoupleTo", "");
				tw.WriteElementString("Type", data.type);
				tw.WriteElementString("Text", data.info);
				tw.WriteElementString("Class", data.consist);
				tw.WriteElementString("Direction", data.direction);
				tw.WriteElementString("StartTrack", "");
				tw.WriteElementString("StartRoute", "");
				tw.WriteElementString("Levels", "1,2");
				tw.WriteElementString("Halts", "");

				foreach (TimetableRow row in data.rows)
				{
					tw.WriteStartElement("Stop");
					tw.WriteElementString("Stn", row.station);
					tw.WriteElementString("Arr", row.arr);
					tw.WriteElementString("Dep", row.dep);
					tw.WriteEndElement();
				}
				tw.WriteEndElement();
			}
			tw.WriteEndElement();
			tw.Flush();
			tw.Close();
		}

		/// <summary>
		/// Reads textFile, logs every distinct station name, then writes the trains to xmlFile
		/// through Store.
		/// </summary>
		public void Convert(string textFile, string xmlFile)
		{
			Hashtable trains = new Hashtable();
			// Used only as a set of station names, so each one is logged once after reading.
			Hashtable places = new Hashtable();

			StreamReader sr = new StreamReader(textFile, Encoding.GetEncoding(1252));

			// Position of the current line within its block; only the value 1 is tested.
			int pos = 0;

			// Number of the current train, used only in log messages.
			string number = "";

			TrainData currentTrainData = null;

			while (sr.Peek() >= 0)
			{
				string line = sr.ReadLine();

				if (line.StartsWith("#") || line.Trim().Length == 0)
				{
					pos = 0;
					continue;
				}

				pos++;
				string[] arr = line.Split('\t');

				// Rows with six or fewer columns still advance pos but add nothing.
				if (arr.Length > 5)
				{
					string number1 = this.GetString(arr,2);
					// A new train starts on the first row of a block, or when a non-empty number
					// column differs from the current train's; an empty number continues the
					// current train. For example, rows numbered 101, "", 102 give train 101 with
					// the stops of the first two rows, then train 102.
					if (pos == 1 || (currentTrainData != null && number1 != "" && number1 != currentTrainData.number))
					{
						pos = 1;

						// New train. One whose number is missing or already taken is left out.
						if (currentTrainData != null)
							try
							{
								trains.Add(int.Parse(currentTrainData.number), currentTrainData);
							}
							catch(Exception err)
							{
								Log.AddMessage(err);
							}

						currentTrainData = new TrainData();

						// The header comes from columns 0 to 2 of the row that starts the train,
						// and direction is set to "auto" instead of the class default.
						currentTrainData.consist = this.GetString(arr,0);
						currentTrainData.type = this.GetString(arr,1);
						currentTrainData.number = number1;
						currentTrainData.newNumber = "0";
						currentTrainData.direction = "auto";
						

						number = number1;
					}

					if (arr.Length >= 8)
					{
						if (this.GetString(arr,7).Length > 0)
							currentTrainData.info += this.GetString(arr,7) + " ";
					}

					// Columns 3 and 4 hold a departure station and time, and columns 5 and 6 an
					// arrival; a row with both yields two stops, departure first.
					if (this.GetString(arr,3).Length > 0)
					{
						// Departs
						TimetableRow row = new TimetableRow();
						row.station = this.GetString(arr,3);
						if (!places.ContainsKey(row.station))
							places.Add(row.station, "");
						row.dep = this.GetString(arr,4).Replace(":","");
						// A time shorter than four characters after removing colons, such as
						// "7:05" giving "705", is logged but still kept.
						if (row.dep.Length < 4)
							Log.AddMessage("Invalid arr " + number);
						currentTrainData.rows.Add(row);
					}
					if (this.GetString(arr,5).Length > 0)
					{
						// Arrives
						TimetableRow row = new TimetableRow();
						row.station = this.GetString(arr,5);
						if (!places.ContainsKey(row.station))
							places.Add(row.station, "");
						row.arr = this.GetString(arr,6).Replace(":","");
						if (row.arr.Length < 4)
							Log.AddMessage("Invalid arr " + number);
						currentTrainData.rows.Add(row);

					}
				}
			}
			sr.Close();

			// The last train has no following row to trigger its Add, so it is added here, with
			// the same handling of a bad or duplicate number.
			if (currentTrainData != null)
				try
				{
					trains.Add(int.Parse(currentTrainData.number), currentTrainData);
				}
				catch(Exception err)
				{
					Log.AddMessage(err);
				}

			foreach (string place in places.Keys)
			{
				Log.AddMessage("Place: " + place);
			}

			
			Store(xmlFile, trains);

		}
	}
}
