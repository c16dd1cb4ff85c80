/*
 * Enumerates the three leave-side settings, with Auto as the default zero value.
 */
namespace Simulator.Configuration
{
	public enum LeaveSide
	{
		Auto, Right, Left
	} 
}
