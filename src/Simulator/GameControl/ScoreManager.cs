/*
 * Keeps the running score total for one simulation. The overload that takes a message also passes
 * that message to the simulation's GUI messages.
 */
using System;
using Simulator.Trains;


namespace Simulator.GameControl
{
	[Serializable()]
	public class ScoreManager
	{
		private int score;
		private Simulation sim;

		public ScoreManager(Simulation sim)
		{
			this.sim = sim;
		}

		public void UpdateScore(int change)
		{
			score += change;
		}

		public void UpdateScore(int change, MessageHandler.IMessage guimessage)
		{
			UpdateScore(change);
			sim.AddGuiMessage(guimessage);
		}


		public int Score
		{
			get { return score; }
		}
	}
}
