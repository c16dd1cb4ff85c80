/*
 * Keeps up to five high scores in a static list. The list is loaded from data/highscores.xml in
 * the static constructor and written back by Store.
 */
using System;
using System.Collections;
using System.Data;
using System.Xml;
using System.Text;
using Simulator.Configuration;

namespace Simulator.GameControl
{
	public class HighScoreManager
	{
		private const int MaxItems = 5;

		private static  string file;
		private static ArrayList list;


		static HighScoreManager()
		{
			file = Config.AppDirectory+"/data/highscores.xml";
			list = new ArrayList();

			try
			{
				DataSet data = new DataSet();
				data.ReadXml(file);

				// A missing Entry table or an unparsable number throws, and any entries read
				// before that stay in the list.
				foreach (DataRow row in data.Tables["Entry"].Rows)
				{
					AddEntry(row["Name"].ToString(),int.Parse(row["Level"].ToString()),int.Parse(row["Score"].ToString()));
					Log.AddMessage("Add entry");
				}

			}
			catch (Exception ex)
			{
				Log.AddMessage(ex);
			}
		}


		public static ICollection GetList()
		{
			list.Sort();
			Log.AddMessage(list.Count);
			return list;
		}

		public static HighScoreEntry LowestScore
		{
			get 
			{
				HighScoreEntry lowest = null;

				foreach (HighScoreEntry e in list)
				{
					if (lowest==null || e.Score<lowest.Score)
						lowest = e;
				}

				return lowest;
			}
		}

		public static bool IsHighScore(int score)
		{
			try
			{
				// Negative scores never qualify. Below five entries any other score does, and at
				// five it must be strictly higher than the lowest, so a tie does not count.
				return (score>=0) && ( (list.Count<MaxItems) || ((LowestScore!=null) && (score>LowestScore.Score)) );
			}
			catch
			{
				return false;
			}
		}

		public static void AddEntry(string player, int level, int score)
		{
			// When the list is full the lowest entry is dropped, even if the new score is lower,
			// so callers check IsHighScore first.
			if (list.Count>=MaxItems)
				list.Remove(LowestScore);

			HighScoreEntry entry = new HighScoreEntry(player,level,score);
			list.Add(entry);

		}

		public static void Store()
		{
			try
			{
				// The sort puts the highest scores first, so the file lists them in that order.
				list.Sort();
				Log.AddMessage(file);
				XmlTextWriter writer = new XmlTextWriter(file,Encoding.UTF8);
				writer.Formatting = Formatting.Indented;

				writer.WriteStartDocument(true);
				writer.WriteStartElement("Highscores");

				foreach (HighScoreEntry p in list)
				{
					writer.WriteStartElement("Entry");
					writer.WriteElementString("Name",p.Player);
					writer.WriteElementString("Score",p.Score.ToString());
					writer.WriteElementString("Level",p.Level.ToString());
					writer.WriteEndElement();
				}

				writer.WriteEndElement();
				writer.WriteEndDocument();
				writer.Flush();
				writer.Close();

			}
			catch (Exception ex)
			{
				Log.AddMessage(ex);
			}
		}

	}
}
