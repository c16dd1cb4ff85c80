/*
 * Closes one station track for works, with a message box and a history entry at both ends. The
 * start is tried only while the track is free and not already closed. The finish reopens the track
 * only if it is still closed, and otherwise returns false so the base class retries.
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
	public class WorkEvent : AbstractEvent
	{
		private StationTrack tk;
		private string info;

		public WorkEvent(DateTime start, int minutes, StationTrack tk, Simulation sim, string info)
			:base(start,minutes,sim)
		{
			this.tk = tk;
			this.info = info;
			Log.AddMessage(this.ToString(),true);
		}


		protected override bool startEvent(Simulation sim)
		{
			try
			{
				if (tk.IsFree() && !tk.IsClosed())
				{
					tk.SetClosed(true);
					string mess = "Banarbete påbörjat vid "+Simulation.GetFullPlaceName(tk.StationName) +" spår " + tk.Number + "  ("+info+")";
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
				if (tk.IsClosed())
				{
					tk.SetClosed(false);
					string mess = "Banarbete slutfört vid "+tk.StationName;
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
			if (tk==null)
				return base.ToString();
			else
				return "Create work event at "+tk.StationName+" "+start.ToString("HH:mm")+". Duration "+minutes + " min";
		}

	}
}
