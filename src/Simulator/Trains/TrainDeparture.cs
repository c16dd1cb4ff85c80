/*
 * Pairs a train with the time it is due to enter through an enter signal. CompareTo orders these
 * entries by time, so lists of them sort earliest first.
 */
using System;
using Simulator.Signals;
namespace Simulator.Trains
{
    [Serializable]
	public class TrainDeparture : IComparable
	{
		private Train train;		
		private DateTime time;
		private EnterSignal signal;
		
		public TrainDeparture(Train train, DateTime time, EnterSignal si)
		{
			this.train=train;			
			this.time=time;
			this.signal=si;
		}
		public Train TrainObject
		{
			get
			{
				return train;
			}
		}
		override public string ToString()
		{
			return "departure: "+train.NumberStr+" "+time.ToString();
		}
		public EnterSignal Signal
		{
			get
			{
				return signal;
			}
		}
		public DateTime Time
		{
			get
			{
				return time;
			}
		}
        /// <summary>
        /// Earlier times sort first; for example, 08:00 against 09:00 returns -1. Equal times, and
        /// objects that are not TrainDeparture, compare as 0.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj is TrainDeparture)
            {
                TrainDeparture b = obj as TrainDeparture;

                if (b.Time < this.Time)
                    return 1;
                else if (b.Time > this.Time)
                    return -1;
                
            }
            return 0;
        }    
	}
}
