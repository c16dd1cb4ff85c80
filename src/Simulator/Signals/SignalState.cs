/*
 * Enumerates signal states: passive, or go and stop facing right or left.
 */
namespace Simulator.Signals
{
	public enum SignalState
	{
		Passive, GoRight, GoLeft, StopRight, StopLeft
	}
}
