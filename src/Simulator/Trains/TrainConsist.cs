/*
 * Holds a train set's fixed performance figures (top speed, acceleration, length, traction and
 * gauge flags, tolerated overspeed) and derives speed-dependent acceleration and braking from
 * them. The constructor stores its arguments, scaling the acceleration down by ten, and read-only
 * properties expose the values to the controller that moves the train.
 */
using System;

namespace Simulator.Trains
{
	/// <summary>
	/// Summary description for TrainConsist.
	/// </summary>
	[Serializable]
	public class TrainConsist
	{
		private string name="";
		private float maxSpeed=100.0f;
		private float maxAcceleration=0.4f;
		private bool electric=true;
		private bool normalWidth=true;
		private int percentOverspeed;
		private int length=200;
		public bool SwitchDirOK;
		
		public TrainConsist(string name, float maxSpeed, float maxAcc, bool electric, bool normalWidth, int percentOverspeed, int length, bool switchDir)
		{
			try
			{
				this.name=name;
				this.maxSpeed=maxSpeed;
				// The stored acceleration is a tenth of the argument, so passing 4 gives 0.4, the
				// same as the field default.
				maxAcceleration=maxAcc/10.0f;
				this.electric=electric;
				this.normalWidth=normalWidth;
				this.percentOverspeed=percentOverspeed;
				this.length=length;
				this.SwitchDirOK=switchDir;
			}
			catch(Exception e)
			{
				Log.AddMessage(e);
			}
		}
		public float MaxSpeed 
		{
			get
			{
				return maxSpeed;
			}
		}
		public string Name
		{
			get
			{
				return name;
			}
		}
		public int Length
		{
			get
			{
				return length;
			}
		}
		public double AllowedOverspeed
		{
			get
			{
				// Turns a percentage into a fraction: 10 becomes 0.1, which GetCurrentMaxSpeed
				// adds to 1 to scale a track's speed limit.
				return percentOverspeed/100.0;
			}
		}
		public float MaxAcc
		{
			get
			{
				return maxAcceleration;
			}
		}
		public double GetAcceleration(double speed)
		{
			// Acceleration falls in steps as speed rises relative to top speed. With maxSpeed 100
			// and maxAcceleration 0.4, speed 15 gives 0.4, 30 gives 0.28, 60 gives 0.16 and 80
			// gives 0.08.
			if(speed<=maxSpeed*0.2) 
				return maxAcceleration;
			else if(speed<=maxSpeed*0.4) 
				return maxAcceleration*0.7;
			else if(speed<=maxSpeed*0.7) 
				return maxAcceleration*0.4;
			else 
				return maxAcceleration*0.2;
		}
		public double GetRetardation(double speed)
		{
			// Braking is 1.4 times the stored acceleration, floored at 1, and does not change with
			// speed. With 0.4 the result is 1; with 1.0 it is 1.4.
			return Math.Max(1.4*maxAcceleration,1);
		}
        public bool IsElectric
        {
            get
            {
                return electric;
            }
        }
        public bool NormalWidth
        {
            get
            {
                return normalWidth;
            }
        }
	}
}
