/*
 * Builds the session's list of disruptions once, at construction, using random start times within
 * the shift. It then passes the simulation time to each of them on every Update. One switch event
 * occurs with 80% chance, or always above level 1. Three track work events are tried at 100%, and
 * the Töreboda bridge events grow with level, next to one Motala bridge event.
 */
using System;
using System.Collections;
using Simulator.Railway;
using Simulator.Time;


namespace Simulator.Events
{
	[Serializable()]
	public class EventController
	{
		private Simulation sim;
		private ArrayList events = new ArrayList();

		public EventController(Simulation sim)
		{
			this.sim = sim;
			createEvents();
		}

		private DateTime getRandomTime()
		{
			DateTime dt = Clock.StartOfShift;
			
			// Example for a 06:00–14:00 shift: 13:00 minus 07:30 is 330 minutes, plus one gives
			// 331. The result is 07:00 plus UniformRand(331) minutes.
			int shift = (int)Math.Abs((Clock.EndOfShift.AddMinutes(-60)-Clock.StartOfShift.AddMinutes(90)).TotalMinutes+1);
			dt = dt.AddMinutes(60+Statistics.UniformRand(shift));
			return dt;
		}
		
		private bool eventOccurs(int prob)
		{
			if (!(prob>0))
				throw new ArgumentException();

			// prob is a percentage compared with a draw from UniformRand(1,100). Zero or negative
			// throws.
			return prob >= Statistics.UniformRand(1,100);
		}

		private void addEvent(AbstractEvent ev)
		{
			Log.AddMessage("Event created:  "+ev.ToString());
			events.Add(ev);
		}

		private void createEvents()
		{
			try
			{
				if (eventOccurs(80) || sim.Game.Level>1)
				{
					// If this node is not a SwitchNode the cast throws, and the outer catch then
					// skips every event still to be created below.
					SwitchNode n = (SwitchNode)sim.Layout.GetNode("AÄ_VXL");

					if (n!=null)
						addEvent(new PointEvent(getRandomTime(),25,n,
							"Höghastighetsväxeln i Alväng är under reparation. Under tiden som reparationen pågår måste tåg mellan Hovsta och Arboga gå via Frövi-Fellingsbro.",
							"Höghastighetsväxeln i Alväng är nu lagad.",
							sim));
				}

				tryCreateWorkEvent("VR_P1",100,"Kontaktledning");
				tryCreateWorkEvent("GO_1",100,"Signalfel");
				tryCreateWorkEvent("HPBG_123",100,"Signalfel");

				// At level 1 this creates 5 + 2 = 7 Töreboda bridge events, each at its own random
				// time.
				for (int i=0;i<(5+sim.Game.Level*2);i++)
				{
					addEvent(new BridgeEvent(getRandomTime(),8,"T","Bron i Töreboda öppnas","Bron i Töreboda har stängts.",sim));
				}
				addEvent(new BridgeEvent(getRandomTime(),8,"Mot","Bron i Motala öppnas","Bron i Motala har stängts.",sim));
			}
			catch (Exception ex)
			{
				Log.AddMessage(ex.StackTrace+" "+ex.Message,true);
			}

		}

		private void tryCreateWorkEvent(string alias, int probability, string info)
		{
			try
			{
				// Errors here are caught per alias, so one bad track does not stop the other work
				// events.
				if (eventOccurs(probability))
				{
					DateTime dt = getRandomTime();
					// The duration is 23 minutes plus UniformRand(12).
					createWorkEvent(alias,dt,23+Statistics.UniformRand(12),info);
				}
			}
			catch (Exception ex)
			{
				Log.AddMessage(ex);
			}

		}

		private void createWorkEvent(string alias, DateTime start, int duration, string info)
		{
			StationTrack t = (StationTrack)sim.Layout.GetTrack(alias);

			if (t==null) 
				return;

			WorkEvent e = new WorkEvent(start,duration,t,sim,info);

			Log.AddMessage("Event created at "+t.StationName+" "+e);

			events.Add(e);

		}


		public void Update()
		{
			try
			{
				// An exception from one event stops the remaining events for this tick. They are
				// reached again on the next Update.
				foreach (AbstractEvent e in events)
				{
					e.Update(sim.Time);
				}
			}
			catch (Exception ex)
			{
				Log.AddMessage(ex.StackTrace+" "+ex.Message,true);
			}
		}

	} //End class EventController
} //End namespace Simulator.Events
