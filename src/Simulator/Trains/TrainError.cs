using System;

namespace Simulator.Trains
{
	#region TrainError Enum
	/// <summary>
	/// None is the default, so a new train has no fault.
	/// </summary>
	public enum TrainError{None, AtcError, EngineError}
	#endregion
}
