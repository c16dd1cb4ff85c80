/*
 * Static random helpers that share one generator seeded from the current time; the private
 * constructor prevents instances.
 */
using System;

namespace Simulator
{
	/// <summary>
	/// Summary description for Statistics.
	/// </summary>
	[Serializable]
	public class Statistics
	{
		private Statistics()
		{
		}

		private static readonly Random randomGen = new Random((int)System.DateTime.Now.Ticks);

		/// <summary>
		/// Returns one of 1000 values from 0.000 to 0.999 in steps of 0.001, never 1.
		/// </summary>
		public static double UniformRand()
		{
			return randomGen.Next(1000) / 1000.0;
		}

		public static int UniformRand(int max)
		{
			return randomGen.Next(max);
		}

		public static  int UniformRand(int min, int max)
		{
			return randomGen.Next(min, max);
		}

		/// <summary>
		/// Polar Box-Muller method: points are redrawn until they fall inside the unit circle and
		/// off the origin, then one normal value is scaled by sigm and shifted by mean.
		/// </summary>
		public static double GaussianRand(double mean, double sigm)
		{
			double x1, x2, w, y1;
			do
			{
				x1 = 2.0 * UniformRand() - 1.0;
				x2 = 2.0 * UniformRand() - 1.0;
				w = x1 * x1 + x2 * x2;
			}
			while (w > 1.0 || w == 0.0);
			y1 = x2*Math.Sqrt((-2.0 * Math.Log(w))/w);
			return ((sigm*y1)+mean);

		}
	}
}
