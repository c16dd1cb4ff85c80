/*
 * Reads DataRow columns that hold strings, giving false, 0 or an empty string when the column is
 * missing or DBNull.
 */
using System;
using System.Data;

namespace Simulator
{
	/// <summary>
	/// Summary description for Utilities.
	/// </summary>
	public class Utilities
	{
		/// <summary>
		/// Any parse or cast failure, such as "yes" or a non-string value, is swallowed and returns
		/// false.
		/// </summary>
		public static bool GetBoolean(DataRow dr, string column)
		{
			bool ret = false;
			try
			{
				if (dr.Table.Columns.Contains(column))
				{
					if (!(dr[column] is DBNull))
						ret = bool.Parse((string)dr[column]);
				}
			}
			catch{}
			return ret;
		}

		/// <summary>
		/// A failed parse, e.g. "12a", or a non-string value returns 0.
		/// </summary>
		public static int GetInt(DataRow dr, string column)
		{
			int ret = 0;
			try
			{
				if (dr.Table.Columns.Contains(column))
				{
					if (!(dr[column] is DBNull))
						ret = int.Parse((string)dr[column]);
				}
			}
			catch{}
			return ret;
		}

		/// <summary>
		/// Unlike the other two readers, this one does not catch a failed cast.
		/// </summary>
		public static string GetString(DataRow dr, string column)
		{
			string ret = "";
			if (dr.Table.Columns.Contains(column) && !(dr[column] is DBNull))
				ret = (string)dr[column];
			return ret;
		}
	}
}
