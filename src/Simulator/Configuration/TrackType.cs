/*
 * Enumerates the track types Single, Up and Down, with Single as the default.
 */
using System;

namespace Simulator.Configuration
{
	public enum TrackType
	{
		Single, Up, Down
	}
	
}
