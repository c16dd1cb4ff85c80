/*
 * Holds one player's high-score record. CompareTo puts higher scores first, so sorting gives
 * descending order. Any object that is not an entry compares as equal.
 */
using System;

namespace Simulator.GameControl
{
	public class HighScoreEntry : IComparable
	{
		private string player;
		private int    level;
		private int    score;
		public HighScoreEntry(string player, int level, int score)
		{
			this.player = player;
			this.level = level;
			this.score = score;
		}

		public int CompareTo(object obj)
		{
			if (obj is HighScoreEntry)
			{
				HighScoreEntry item = obj as HighScoreEntry;
				if (item.score>this.score)
					return 1;
				else if (item.score<this.score)
					return -1;
				else return 0;
			}
			else
			{
				return 0;
			}
		}

		public string Player
		{
			get { return player; }
		}

		public int Level
		{
			get { return level; }
		}

		public int Score
		{
			get { return score; }
		}
	}
}
