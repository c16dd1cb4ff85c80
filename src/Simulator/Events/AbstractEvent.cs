/*
 * Runs a timed disruption in two phases driven by Update with the simulation time. Once that time
 * passes start, startEvent is tried on every call until it returns true. The finish is timed from
 * when the start actually succeeded, not from start, and finishEvent is then retried until it
 * returns true. After that the event does nothing more.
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
	public abstract class AbstractEvent
	{

		//Properties which define how the event acts
		protected DateTime	 	start;
		protected DateTime		actualStart;
		protected int		 	minutes;
		private	Simulation		sim;
		private bool			hasStarted;
		private bool			hasFinished;
		/// <summary>
		/// Set only while startEvent runs, so a nested Update call during that time cannot start
		/// the event a second time.
		/// </summary>
		private bool			isStarting;

		//  Abstract methods
		protected abstract bool startEvent(Simulation sim);
		protected abstract bool finishEvent(Simulation sim);


		public AbstractEvent(DateTime start, int minutes, Simulation sim)
		{
			this.start = start;
			this.minutes = minutes;
			this.sim = sim;
		}

		public void Update(DateTime dt)
		{
			if (hasFinished)
				return;

			//Start the event ...
			if (!hasStarted && (dt>start) && !isStarting)
			{
				isStarting = true;
				// A refused start leaves hasStarted false, so the next Update tries again.
				if (hasStarted = startEvent(sim))
					actualStart = dt;
				isStarting = false;

			}
			else if (hasStarted && !hasFinished && (dt>actualStart.AddMinutes(minutes)))
				hasFinished = finishEvent(sim);
		}


		public override string ToString()
		{
			return "Create event "+start.ToString("HH:mm")+". Duration "+minutes + " min";
		}


	} //End class AbstractEvent
} //End namespace Simulator.Events
