/*
 * Enumerates the kinds of simple track node, with Fictive as the default.
 */
namespace Simulator.Configuration
{
	public enum SimpleNodeType
	{
		Fictive, BlockSignal, SpringSwitch, Switch, BufferStop, Platform, Tunnel
	}
}
