/*
 * Shows a station as its full place name in capitals above its id, looking up the name from the id
 * through Simulation.GetFullPlaceName. Setting ShortText to the id makes the station appear in the
 * overview, unlike a plain TextBox. Constructor failures are only logged.
 */
using System;
using System.Drawing;
using Simulator.Configuration;
using Simulator.Drawing;

namespace Simulator.Railway
{
	/// <summary>
	/// Summary description for StationSign.
	/// </summary>
	[Serializable]
	public class StationSign : TextBox
	{
		public string StationId
		{
			get { return this.stationId;}
		}

		private string stationId = "";
		private string stationName = "";

		public StationSign(NodeData data) : base(data)
		{
			try
			{
				this.italic = false;
				this.stationId = data.Text;
				this.stationName = Simulation.GetFullPlaceName(this.stationId).ToUpper();
				Text  = this.stationName;
				ShortText  = this.stationId;
			}
			catch(Exception ex)
			{
				Log.AddMessage(ex);
			}
		}

		public override void Draw(Graphics g, Point offs)
		{
			try
			{
				Font fnt = myFont;
				string t = stationName + Environment.NewLine 
					+ stationId??"";
				
				StringFormat format = new StringFormat();
				format.Alignment = StringAlignment.Center;
				format.LineAlignment = StringAlignment.Center;
				
				Point p = GetScreenPoint(offs);
				// Shifted 2 pixels down, where the base TextBox shifts 2 pixels up.
				p.Y += 2; // Base correction!!!
				g.DrawString(t, fnt, Config.StationSignPen.Brush, p, format);
				format.Dispose();
			}
			catch
			{}
		}
	}
}
