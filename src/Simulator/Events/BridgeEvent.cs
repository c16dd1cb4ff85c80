/*
 * Opens every bridge that shares one id for a while and closes them all again when the event
 * finishes. One static timestamp is shared by all bridge events and enforces a 50-minute gap
 * between openings. A start is refused, and so retried later, while any of those bridges is open
 * or not free.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using Simulator;
using Simulator.Railway;
using Simulator.Trains;
using Simulator.Drawing;


namespace Simulator.Events
{
	[Serializable()]
	public class BridgeEvent : AbstractEvent
	{
		private string bridgeId;
		private string infoStart;
		private string infoEnd;
		/// <summary>
		/// Static, so it is shared by every bridge event, whatever its bridge id. Each constructor
		/// resets it to zero.
		/// </summary>
		private static DateTime lastOpen = new DateTime(0);

		public BridgeEvent(DateTime start, int minutes, string bridgeId, string infoStart, string infoEnd, Simulation sim):base(start,minutes,sim)
		{
			this.bridgeId = bridgeId;
			this.infoEnd = infoEnd;
			this.infoStart = infoStart;
			lastOpen = new DateTime(0);
			Log.AddMessage(this.ToString(),true);
		}

		protected override bool startEvent(Simulation sim)
		{
			try
			{
				ArrayList bridges = sim.Layout.GetBridges(bridgeId);
				bool openBridge = true;

				// Example: if a bridge opened at 10:00, a request at 10:30 is refused and retried
				// until the time is past 10:50.
				if (sim.Time<lastOpen.AddMinutes(50))
					openBridge = false;

				foreach (Bridge b in bridges)
				{
					// All bridges are checked before any opens, so they open together or not at
					// all.
					if ((b.IsOpen) || !b.IsFree)
						openBridge = false;
				}

				if (!openBridge)
					return false;

				lastOpen = sim.Time;

				// Each bridge gets a time eight minutes ahead of the simulation clock.
				foreach (Bridge b in bridges)
					b.Open(sim.Time.AddMinutes(8));

				// Shows a modal message box. Update can run again during it, and the isStarting
				// flag in the base class stops a second start.
				MessageBox.Show(infoStart,"Broöppning");
				sim.AddToMessageHistory(infoStart);
				return true;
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
				ArrayList bridges = sim.Layout.GetBridges(bridgeId);

				foreach (Bridge b in bridges)
					b.Close();


				return true;
			}
			catch (Exception ex)
			{
				Log.AddMessage(ex);
				return false;
			}
		}


		public override string ToString()
		{
			return "Create bridge event "+bridgeId+" "+start.ToString("HH:mm")+". Duration "+minutes + " min";
		}


	}
}
