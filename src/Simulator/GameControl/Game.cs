/*
 * Ties one simulation to its difficulty level and a score manager, and passes timing, rendering,
 * pause and speed requests to the simulation. It also builds the end-of-game report text.
 */
using System;
using System.Drawing;
using Simulator;
using Simulator.Drawing;

namespace Simulator.GameControl
{
	//Class representing an instance of the game
	[Serializable()]
	public class Game
	{
		private int		level;
		private Simulation  sim;
		private ScoreManager scoreManager;

		public Game(int level)
		{
			this.level = level;
			sim = new Simulation(this);
			scoreManager = new ScoreManager(sim);
		}

		public void UpdateSimulation(TimeSpan realtimechange)
		{
			// Real elapsed time is multiplied by the speed factor. For example, 100 ms at speed 10
			// advances the simulation by one second.
			sim.Update(new TimeSpan(sim.SimSpeed*realtimechange.Ticks));
		}

		public DateTime GetSimulationTime()
		{
			return sim.Time;
		}

		public string GetReport()
		{
			return GetReportString(Score);
		}

		private string GetReportString(int score)
		{

			int ratingNumber;
			string opinion;

			//Decide rating and opinion
			if (score<200)
			{
				ratingNumber = 1;
				opinion = "Du får sparken!";
			}
			else if (score<800)
			{
				ratingNumber = 2;
				opinion = "Vi får skicka dig på en fortbildningskurs!";
			}
			else if (score<1400)
			{
				ratingNumber = 3;
				opinion = "Bra! Med lite övning kan det gå ännu bättre.";
			}
			else if (score<2000)
			{
				ratingNumber = 4;
				opinion = "Utmärkt! Du är en skicklig tågklarerare.";
			}
			else 
			{
				ratingNumber = 5;
				opinion = "Suveränt! Du står i tur att bli befordrad!";
			}


			string info = String.Format("Poäng:  {0:D}"+Environment.NewLine,score) +
						  String.Format("Betyg:  {0:D} av 5"+Environment.NewLine,ratingNumber) +
						  String.Format("Omdöme: {0}",opinion) + Environment.NewLine +
						  "*****************" + Environment.NewLine +
						  "Meddelandehistorik:" + Environment.NewLine;

			//Print message history
			foreach (string message in sim.MessageHistory)
				info += message + Environment.NewLine;

			return info;
		}

		public int Score
		{
			get {return scoreManager.Score;}
		}

		public void UpdateScore(int change)
		{
			scoreManager.UpdateScore(change);
		}

		public bool Paused
		{
			get {return sim.Paused;}
			set { sim.Paused = value;}
		}

		public int SimulationSpeed
		{
			get {return sim.SimSpeed;}
			set { sim.SimSpeed = value;}
		}

		public Simulation Simulation
		{
			get { return sim;}
		}

		public int Level
		{
			get { return level; }
		}

		public void Render(Graphics g, Rectangle clipRect, Point offset, Rectangle screenRect, bool overview)
		{
			try 
			{
				if (overview)
					sim.UpdateOverview(g,clipRect,offset,screenRect);
				else
					sim.UpdateScreen(g,clipRect,offset,screenRect);

				// Forces a full garbage collection after each render, whether overview or normal.
				GC.Collect();
			}
			catch (Exception ex)
			{
				Log.AddMessage(ex);
			}
		}

	} //End class Game
} //End namespace Simulator.GameControl
