/*
 * Builds a route record from a data row, holding the two station names and the stop node names
 * parsed from a comma-separated field. Any failure, such as a missing column or a non-string
 * value, is logged, and fields not yet set keep their defaults.
 */
using System;
using System.Collections;
using System.Data;

namespace Simulator.Configuration
{
	public class RouteData
	{
		public string Station1="";
		public string Station2="";
		public ArrayList	StopNodes=new ArrayList();
		
		public RouteData(DataRow dr)
		{
            try
            {
                Station1 = (string)dr["Stn1"];
                Station2 = (string)dr["Stn2"];

                // Rensa bort mellanslag och trimma
                string str = ((string)dr["Stopp"]).Trim();
                // This removes every space, not just the outer ones, so " A , B " yields the
                // entries A and B.
                str = str.Replace(" ", "");

                char[] chars ={','};
                string[] list = str.Split(chars);

                foreach (string s in list)
                {
                    // Empty entries from doubled or trailing commas, as in "A,,B,", are skipped.
                    if (s != "")
                        StopNodes.Add(s);
                }
            }
			catch(Exception e)
			{
                Log.AddMessage(e);
			}
			
		}
	}
}
