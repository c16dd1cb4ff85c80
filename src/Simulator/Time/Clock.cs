/*
 * Holds a simulated time that moves only when Step adds a span to it, plus a pause flag and a
 * speed factor that the clock stores but never applies itself. ShiftIsOver compares the current
 * time with the fixed EndOfShift instant.
 */
using System;
using Simulator.Configuration;

namespace Simulator.Time
{
	[Serializable]
	public class Clock
	{
		public readonly static DateTime StartOfDay   = new DateTime( 2004, 6, 1, 00, 00, 0 );
		public readonly static DateTime StartOfShift = new DateTime( 2004, 6, 1, 04, 00, 0 );	// 04.00
		public readonly static DateTime EndOfShift   = new DateTime( 2004, 6, 1, 22, 00, 0 );	// 22.00
		private bool paused = false;
		private DateTime time;
		private int simSpeed;  // simulator speed factor

		public Clock( DateTime dt )
		{
			time = dt;
			simSpeed = Config.DefaultGameSpeed;
		}
		
		public DateTime Time
		{
			get { return time; }
		}
		
		public void Step( TimeSpan span )
		{
			time = time.Add( span );
		}

		public bool ShiftIsOver
		{
			// DateTime comparison includes the date, so a clock started on another day compares by
			// date before time of day.
			get { return time >= EndOfShift; }
		}

		public override string ToString()
		{
			return time.ToString( "HH:mm" );
		}

		public bool Paused
		{
			get { return paused; }
			set { paused = value; }
		}

		public int TimeFactor
		{
			get { return simSpeed; }
			set { simSpeed = value; }
		}
	}
}
