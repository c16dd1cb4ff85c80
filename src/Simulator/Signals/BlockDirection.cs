/*
 * Enumerates block directions, with Undefined as the default zero value.
 */
namespace Simulator.Signals
{
	public enum BlockDirection
	{
		Undefined, Up, Down
	}
}
