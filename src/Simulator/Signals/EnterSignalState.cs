/*
 * Enumerates entry-signal route states: no route, route in, or route out.
 */
namespace Simulator.Signals
{
	public enum EnterSignalState
	{
		NoRoute, RouteIn, RouteOut
	}
}
