using System;

namespace Simulator.Trains
{
	#region TrainError Enum
	/// <summary>
	/// NoError is the default, so a new train has no fault.
	/// </summary>
	public enum TrainError{NoError, AtcError, EngineError}
	#endregion
}
