/*
 * Takes one switch out of traffic for a while, with a message box and a message history entry at
 * both start and end. The start waits until the switch is free and open. The finish succeeds only
 * if the switch is still closed.
 */
using System;
using System.Windows.Forms;
using Simulator;
using Simulator.Railway;
using Simulator.Trains;
using Simulator.Drawing;


namespace Simulator.Events
{
	[Serializable()]
	public class PointEvent : AbstractEvent
	{
		private	SwitchNode n;
		private string infoStart;
		private string infoEnd;

		public PointEvent(DateTime start, int minutes,SwitchNode n, string infoStart, string infoEnd, Simulation sim)
			:base(start,minutes,sim)
		{
			this.n = n;
			this.infoEnd = infoEnd;
			this.infoStart = infoStart;

			Log.AddMessage(this.ToString(),true);
		}


		protected override bool startEvent(Simulation sim)
		{
			try
			{
				if (n.IsFree && n.IsOpenForTraffic())
				{
					n.SetOpenForTraffic(false);
					string mess = infoStart;
					MessageBox.Show(mess);
					sim.AddToMessageHistory(mess);
					return true;
				}
				return false;
			}
			catch (Exception ex)
			{
				Log.AddMessage(ex);
				return false;
			}
		}

		protected override bool finishEvent(Simulation sim)
		{
			try
			{
				if (!n.IsOpenForTraffic())
				{
					n.SetOpenForTraffic(true);
					string mess = infoEnd;
					MessageBox.Show(mess);
					sim.AddToMessageHistory(mess);
					return true;
				}
				return false;

			}
			catch (Exception ex)
			{
				Log.AddMessage(ex);
				return false;
			}
		}
		public override string ToString()
		{
			if (n==null)
				return base.ToString();
			else
				return "Create point event "+infoStart+" "+start.ToString("HH:mm")+". Duration "+minutes + " min";
		}

	}
}
