/*
 * Declares two side enums: Site for signals, and EnterSignalSite for configuration, which adds
 * Center.
 */
namespace Simulator.Signals
{
	public enum Site
	{
		North, South
	}
}

namespace Simulator.Configuration
{
	public enum EnterSignalSite
	{
		North, South, Center
	}
}
