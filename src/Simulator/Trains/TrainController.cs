/*
 * Moves one train along its reserved route each simulation step. Update checks that the train can
 * move and calls move. move decides whether to wait, stop or run. When running, it uses
 * CurrentAcceleration to look ahead for speed limits and stop signals, accelerate to change the
 * speed, and updatePosition to advance the offset and hand the train over to the next track.
 * Tracks the train has left stay occupied in TracksBehind until the train's length has cleared
 * them. StopTrain and HaltTrain end or pause a run and release what the train holds.
 */
using System.Collections;
using System;
using System.Windows.Forms;
using Simulator.Railway;
using Simulator.Signals;
namespace Simulator.Trains
{
    [Serializable]
	internal class TrainController
	{
		private Train train;
		private double speed;		
		private Train.TrainDirection direction;
        /// <summary>
        /// Tracks left behind, oldest first. Each is still held for this train until clearLastTrack
        /// or clearTracksBehind releases it.
        /// </summary>
        private ArrayList TracksBehind = new ArrayList();
        /// <summary>
        /// Per-train multiplier on the consist's top speed, set once in the constructor.
        /// </summary>
        private double speedFactor = 1;
		public TrainController(Train train)
		{
            speedFactor = Statistics.GaussianRand(1.02, 0.1);
            // The drawn factor is clamped to 0.98..1.03, so trains of the same consist reach
            // slightly different top speeds.
            speedFactor = Math.Max(speedFactor, 0.98);
            speedFactor = Math.Min(speedFactor, 1.03);
			this.train = train;
		}
		public Train.TrainDirection Direction
		{
			get 
			{
				return direction;
			}
			set 
			{
				direction=value;
			}
		}

        private TrackPosition pos = new TrackPosition();
		public TrackPosition Position
		{
			get
			{
				return pos;
			}
		}
        
        public Track CurrentTrack
        {
            get
            {
                return pos.CurrentTrack;
            }
		}

        public void SetTrack(Track tk, double offs)
        {
            try
            {
                // Placement on a track held by another train is refused. The exception is logged
                // and the position stays unchanged.
                if (tk.GetTrain() != null && tk.GetTrain() != train)
					throw new Exception("Spår är redan blockerat!");
                // The old track is released first, along with any trailing tracks and the locks on
                // its end nodes, so the train never holds two placements.
                if (CurrentTrack != null)
					ClearPosition();
                if(tk!=null)
                    tk.LetEnter(train);
                pos.CurrentTrack=tk;
                pos.Offset = offs;
                if (tk is StationTrack)
                {
                    StationTrack current = tk as StationTrack;

                    // The condition reduces to "platform track, or not a passenger train".
                    // Passenger trains therefore register arrival only at platforms, while other
                    // trains register it on any named station track.
                    if(current.StationName.Length > 0 && ((!train.PassengerTrain && !current.Platform) || current.Platform))
                            train.Timetable.SetArr(current.StationName, train.SimulationObject.Time);
                }
                    
            }
            catch (Exception err)
            {
                Log.AddMessage(err);
            }

        }
        public void ClearPosition()
        {
            try
            {
                // Releasing goes from trailing tracks to the current track and then both end
                // nodes. After that the position is emptied, which makes CurrentTrack null.
                if (this.CurrentTrack == null) return;
                clearTracksBehind();
                CurrentTrack.LetLeave(train);
                CurrentTrack.North.Unlock();
                CurrentTrack.South.Unlock();
                pos.CurrentTrack=null;
                pos.Offset = 0;
            }
            catch(Exception err)
            {
                Log.AddMessage(err);
            }
        }

		private TrainRoute trainRoute
		{
			get
			{
				return train.Route;
			}
		}
		private string trainNumber
		{
			get
			{
                return train.TrainNum;
			}
		}
        public double Speed
        {
            get
            {
                return speed;
            }
            set
            {
                // Negative speeds are rejected, so callers such as accelerate clamp at zero before
                // assigning.
                if(value<0)
                    throw new Exception("Fart måste vara >= 0");
                speed=value;
            }
		}
		private enum Acceleration {Neutral, IncreaseSpeed, Brake};
		
		/// <summary>
		/// Chooses Brake, IncreaseSpeed or Neutral by scanning the route up to 1400 units ahead for
		/// the first lower limit or stop signal. Neutral leaves the speed unchanged. Any exception
		/// also yields Neutral.
		/// </summary>
		private Acceleration CurrentAcceleration()
		{
			Acceleration returnValue=Acceleration.Neutral;
			try
			{
				if(CurrentTrack!=null)
				{
					// Planning rate of 11 distance units per km/h of speed to shed. It sets how
					// early braking starts, not how hard the train brakes.
					double retardation=11; // in km/h per sec
					double targetSpeed=speed;
                    double trMax = GetCurrentMaxSpeed(CurrentTrack);
                    // Running above the current track's limit always brakes, whatever lies ahead.
                    if(Math.Abs(speed)>trMax)
                        return Acceleration.Brake;

                    IEnumerator iterator= train.Route.GetEnumerator();
                    Track next=null;
                    TrackNode prevNode=null;
                    double retardMax=0;
                    // Distance left on the current track in the direction of travel. Heading north
                    // the train moves toward Length, so the remainder is Length minus Offset.
                    double dist = (this.direction == Train.TrainDirection.North)
                        ? this.CurrentTrack.Length - this.Position.Offset
                        : this.Position.Offset;
                    while(iterator.MoveNext())
                    {
						
                        TrackNode node=(TrackNode)iterator.Current;
                        if(prevNode!=null)
                            next=prevNode.GetTrackTo(node);
                        if(next!=null)
                        {
                            dist+=next.Length;
                            if(dist>1400)
                                break;
                            double max=GetCurrentMaxSpeed(next);
                            // Reversing trains, and tracks at stations where the timetable stops,
                            // are planned at 30.
                            if(this.train.IsReversing())
                                max=30;
                            if(next is StationTrack)
                            {
                                string stationName=(next as StationTrack).StationName.Trim();
                                if(stationName!=""&&train.Timetable.IsStop(stationName))
                                    max=30;
                            }
                            // A limit more than 5 below the current speed becomes the braking
                            // target. The distance is pulled back to the middle of that track. For
                            // example, at speed 90 with a 60 limit, retardMax is -30.
                            if(targetSpeed>max+5)
                            {
                                retardMax=max-targetSpeed;
                                dist-=next.Length/2;
                                break;
                            }
                        }
                        if(node.MySignal!=null)
                        {
                            // A signal that does not let this direction proceed sets the target to
                            // a full stop, so retardMax equals minus the current speed.
                            if(!node.MySignal.Proceed(this.direction))
                            {								
                                retardMax=-targetSpeed;
                                break;
                            }
                        }
                        prevNode=node;
                    }
                    double retardLimit=Math.Abs(retardMax*retardation);
                    // Braking starts only above 40 with more than 3 to shed, once within
                    // retardLimit+50. For example, speed 90 approaching a stop gives retardLimit
                    // 990, so braking begins at 1040 or less. Below 40 the train only stops
                    // accelerating.
                    if(targetSpeed>40&&(Math.Abs(retardMax)>3)&&(dist<=retardLimit+50))
                    {
                        returnValue=Acceleration.Brake;
                    }
                    else if(trMax>targetSpeed)
                    {
                        returnValue=Acceleration.IncreaseSpeed;
                    }

                }
			}
            catch(Exception err)
            {
                Log.AddMessage(err);
            }
            return returnValue;
		}

        /// <summary>
        /// Limit for a track: the consist's top speed times speedFactor, capped by the track's Sth
        /// plus the allowed overspeed. For example, consist 160 at factor 1.02 gives 163.2, while
        /// Sth 80 with 10% gives 88, so the result is 88.
        /// </summary>
        private double GetCurrentMaxSpeed(Track tk)
        {
            double maxallowed = this.train.Consist.MaxSpeed * this.speedFactor;
            if (tk != null)
            {
                maxallowed = Math.Min(tk.Sth * (1 + this.train.Consist.AllowedOverspeed), maxallowed);
            }
            return maxallowed;
        }

        /// <summary>
        /// Changes Speed by one time step in the direction chosen by CurrentAcceleration. The
        /// result is capped by the track limit and by any train error, and kept non-negative.
        /// </summary>
        private void accelerate( TimeSpan deltaT)
        {
            try
            {
                if (CurrentTrack == null)
                    return;
                Acceleration currentAcceleration = CurrentAcceleration();

                if (currentAcceleration == Acceleration.Neutral)
                    return;

                double currentSpeed = train.Speed;				
                double totalDeltaV = 0;
                if (currentAcceleration == Acceleration.Brake)
                {
                    // The factor 3.6 turns a rate per second in metres into km/h. For example, 2 s
                    // braking at 1 lowers the speed by 7.2.
                    totalDeltaV = -deltaT.TotalSeconds * train.Consist.GetRetardation(speed) * 3.6; 
                }
                else if (currentAcceleration == Acceleration.IncreaseSpeed)
                {
                    totalDeltaV = deltaT.TotalSeconds * train.Consist.GetAcceleration(speed) * 3.6; 
                }

                double newSpeed = currentSpeed + totalDeltaV;

                // last safeguard, probably never executed
                // under normal circumstances.
                double maxSpeed = GetCurrentMaxSpeed(CurrentTrack);
                if ( newSpeed > maxSpeed )
                    newSpeed = maxSpeed;
	            
                // An ATC error caps speed at 80. An engine error caps it at 60% of the track
                // limit. For example, a limit of 100 becomes 60.
                if (this.train.MyError == TrainError.AtcError &&  newSpeed > 80.0)
                            newSpeed = 80.0;
                else if (this.train.MyError == TrainError.EngineError && newSpeed > maxSpeed*0.6)
                        newSpeed = maxSpeed*0.6;

                if (newSpeed < 0) 
                    newSpeed = 0.0;

                                       
                this.Speed = newSpeed;
            }
            catch(Exception err)
            {
                Log.AddMessage(err);
            }
		}
		/// <summary>
		/// Returns the track on the far side of ext. Null input or a node outside track is logged
		/// and yields null.
		/// </summary>
		private Track nextTrack(Track track,TrackNode ext)
		{
			try
			{
				if(track==null||ext==null) 
					throw new NullReferenceException();
				if(!track.Contains(ext)) 
					throw new ArgumentException("Nod tillhör inte nuvarande spår!");
				return (Track)ext.GetNext(track);
			}
			catch(Exception err)
			{
				Log.AddMessage(err);
				return null;
			}
		}
		/// <summary>
		/// With mayClearRoute, a train whose route is empty, or which stands at a signalled station
		/// containing its route destination, is stopped for good through StopTrain. Otherwise it
		/// only stands still: the route is kept and trailing tracks are released.
		/// </summary>
		public void HaltTrain(bool mayClearRoute)
		{
            try
            {
                StationTrack curTrack = CurrentTrack as StationTrack;
                // end train's journey if this is the last stop before going to a pool area

                if (mayClearRoute == true && // caller allows clearing route
                    (this.train.EmptyRoute == true || // it is already empty
                    (curTrack != null &&           // this train is at a station
                    curTrack.IsSignalled() &&     // station is signalled
                    this.train.Route.Dest != null &&  // there is route destination
                    curTrack.Contains(
                    this.train.Route.Dest.Node)
                    ) // route destination
                    )
                ) // the train is somewhere in this station and route destination says stop here
                {
                    this.StopTrain();
                }
                else
                {
                    Log.AddMessage(trainNumber + " halts");
                    Speed = 0;
                    pos.Reset();
                    clearTracksBehind();
                }
            }
                
            catch(Exception err)
            {
                Log.AddMessage(err);
            }
		}
        /// <summary>
        /// Ends the run. It sets speed to 0, clears the route marks on the current track, resets
        /// the start time and direction, empties the whole route and releases the trailing tracks.
        /// </summary>
        public void StopTrain()
        {
            try
            {
                Speed = 0;
                if (CurrentTrack != null)
                {
                    if (CurrentTrack.IsInRoute())
                        CurrentTrack.ClearRoute(train);
                    pos.Reset();
                }
                train.ResetTimeShouldStart();
                direction = Train.TrainDirection.Undefined;
                trainRoute.Clear();
                clearTracksBehind();
            }
            catch(Exception err)
            {
                Log.AddMessage(err);
            }
        }
        /// <summary>
        /// Adds deltaS to the offset, then loops while the offset lies outside the current track.
        /// One large step can therefore cross several short tracks, each handed over through
        /// moveToNext.
        /// </summary>
        private void updatePosition(TrackPosition pos, double deltaS)
        {
            try
            {
                pos.Offset+=deltaS;
                while(pos.CurrentTrack!=null&&(pos.Offset<0||pos.Offset>pos.CurrentTrack.Length))
                {
                    TrackNode ext=null;
                    // A negative offset leaves through the South node, and one beyond Length
                    // leaves through the North node.
                    if(pos.Offset<0)
                    {
                        ext=pos.CurrentTrack.South;
                    }
                    else if(pos.Offset>pos.CurrentTrack.Length)
                    {
                        ext=pos.CurrentTrack.North;
                    }
                    // Reaching an enter signal hands the train to that station and ends its run
                    // here.
                    if(ext.MySignal is EnterSignal)
                    {
                        this.train.EnterStation(ext.MySignal as EnterSignal);
                        this.StopTrain();
                        break;
                    }
                    Track next=nextTrack(pos.CurrentTrack, ext);
                    if(next!=null)
                    {
                        // The next track must already be held by this train and be in its route.
                        // Otherwise the train halts, keeping its route, when leaving a non-line
                        // track at a border signal or when on a line track. In the remaining cases
                        // it is stopped.
                        if(next.GetTrain()!=train||!next.IsInRoute())
                        {
                            if(next.GetTrain()!=train)
                                Log.AddMessage("Not this train object"+trainNumber);
                            if(!next.IsInRoute())
                                Log.AddMessage("Next track is not in route "+trainNumber+" "+next.ToString());
                            Log.AddMessage("No more track "+trainNumber+" "+next.ToString());
                            if(ext!=null&&!(CurrentTrack is LineTrack)&&
                                ext.MySignal is BorderSignal)
                            {
                                this.HaltTrain(false);
                                break;
                            }
                            else if(ext!=null&&CurrentTrack is LineTrack)
                            {
                                this.HaltTrain(false);
                                break;
                            }
                            else
                            {
                                this.StopTrain();
                                break;
                            }
                        }
                        else
                        {
                            moveToNext(pos,ext,next);
                        }
                    }
                    else
                    {
                        Log.AddMessage("Next is null. Route ends here?");
                        StopTrain();
                        break;
                    }
                }
			}
			catch(Exception err)
			{
				Log.AddMessage(err);
			}
		}
		

		/// <summary>
		/// Releases the oldest trailing track. Index 0 is the oldest because moveToNext appends.
		/// </summary>
		private void clearLastTrack()
		{
			try
			{				
                if(TracksBehind.Count>0)
                {
                        ((Track)TracksBehind[0]).LetLeave(train);
                        TracksBehind.RemoveAt(0);
                }
			}
			catch(Exception err)
			{
				Log.AddMessage(err);
			}
            
		}
		private void clearTracksBehind()
		{
			try
			{
                foreach(Track tk in TracksBehind)
                    tk.LetLeave(train);
                TracksBehind.Clear();
			}
			catch(Exception err)
			{
				Log.AddMessage(err);
			}
		}
		/// <summary>
		/// Length of track still occupied behind the head. It is the distance covered on the
		/// current track plus the full length of every trailing track. Heading north, the entry was
		/// at offset 0, so Offset is the distance covered.
		/// </summary>
		private int getTotalTrackLen()
		{
			int len=0;
			if(CurrentTrack!=null)
			{
                if(direction==Train.TrainDirection.North)
                    len=(int)pos.Offset;
                else
                    len=CurrentTrack.Length-(int)pos.Offset;
                if(len<0)
                    len=0;
			}
			foreach(Track tk in TracksBehind)
				len+=tk.Length;
			return len;
		}
        /// <summary>
        /// Carries the overshoot into the next track. Entering at next's South node gives offset
        /// delta heading north. Entering at its North node gives Length minus delta heading south.
        /// For example, offset 105 on a track of length 100, entering a 300-long track at North,
        /// gives 295 heading south.
        /// </summary>
        private void moveToNext(TrackPosition pos, Node ext, Track next)
        {
            try
            {
				double delta=0;
                if(pos.Offset<0)
					delta=Math.Abs(pos.Offset);
                else if(pos.Offset>pos.CurrentTrack.Length)
					delta=pos.Offset-pos.CurrentTrack.Length;

                Train.TrainDirection olddir=direction;

                if(next.South==ext)
                {
					pos.Offset=delta;
                    direction=Train.TrainDirection.North;
                }
                else if(next.North==ext)
                {
                    direction=Train.TrainDirection.South;
                    pos.Offset=next.Length-delta;
                }
				else
					throw new Exception("Nod tillhör inte spår");
                // A reversal of direction at the handover switches the engine to the other end.
                if(olddir!=direction)
                    train.SwitchEngineSide(false);
				// The route drops the node just crossed. The old track goes into TracksBehind
				// before CurrentTrack changes, so getTotalTrackLen counts it.
				train.Route.MoveToNext();
                TracksBehind.Add(pos.CurrentTrack);
                pos.CurrentTrack=next;
				// One trailing track is released once occupancy exceeds the consist length plus
				// 50. For example, a 200-long consist with 260 behind releases the oldest.
				if(getTotalTrackLen() > train.Consist.Length+50)
					clearLastTrack();
                next.LetEnter(train);
                train.ChangedTrack(pos.CurrentTrack);
            }
            catch(Exception err)
            {
                Log.AddMessage(err);
            }
		}
		/// <summary>
		/// True when the signal at the exit end in the direction of travel lets the train proceed,
		/// or when there is no signal there. With an undefined direction no signal is looked up, so
		/// the result is true. No track, an empty route or an exception gives false.
		/// </summary>
		private bool canProceed()
		{
			try
			{
                if(CurrentTrack==null || this.train.EmptyRoute)
                {
                    Log.AddMessage("No track or route");
                    return false;
                }
                ISignal signal=null;
                if(direction==Train.TrainDirection.North)
                    signal=CurrentTrack.North.MySignal;
                else if(direction==Train.TrainDirection.South)
                    signal=CurrentTrack.South.MySignal;

                if(signal!=null)
						return signal.Proceed(direction);
				else
				{
					Log.AddMessage("no signal");
					return true;
				}
			}
			catch(Exception err)
			{
				Log.AddMessage(err);
			}
			return false;
		}
		protected virtual void move(TimeSpan deltaT)
		{
			try
            {
                // A moving train whose route has emptied is stopped at once.
                if(speed>0 && this.train.EmptyRoute==true)
                {
                    this.StopTrain();
                    return;
                }
                if(CurrentTrack==null || this.train.EmptyRoute==true)
					return;

				StationTrack current=CurrentTrack as StationTrack;
				// A standing train facing a signal that does not let it proceed waits 30.
				if(speed==0 && !canProceed())
					train.Wait(30);
				else if(current!=null&& trainRoute.Cancelling
					&&  current.StopTrack && Speed<40)
				{
					Log.AddMessage("Stop train. Route cancelled.");
					StopTrain();
                }
                else if (this.train.MayMove == false)
                {
                    return;
				} 
				else
				{
					// When starting from rest at a station where the timetable records a stop, the
					// departure is recorded. Speed is then set to a small non-zero value before
					// accelerating.
					if(speed==0)
					{
                        if (current != null &&
							current.StationName.Length>0 && 
							train.Timetable.HasStopped(current.StationName))
                        {
                            train.Timetable.SetDep(current.StationName, train.SimulationObject.Time);
                        }
						this.Speed = 0.4;
					}
					accelerate(deltaT);
					// Converts km/h over the step into distance; the integer value of direction
					// sets the sign. For example, 72 km/h over 500 ms gives 10 in magnitude.
					double delta_s=(int)direction*(train.Speed/3.6*deltaT.TotalMilliseconds)/1000;
					if(delta_s==0) return;
					updatePosition(pos,delta_s);
					// Independent of consist length, trailing occupancy above 600 releases one
					// oldest track per step.
					if(this.getTotalTrackLen()>600) 
						clearLastTrack();
				}
			}
			catch(Exception err)
			{
				Log.AddMessage(err);
			}
		}
		/// <summary>
		/// Moves the train only when its route is non-empty, the time step is positive, it stands
		/// on a track and it may move.
		/// </summary>
		public void Update(TimeSpan deltaT)
		{
			try
			{
                if (!this.train.Route.Empty
                    && deltaT.Ticks>0
                    && CurrentTrack!=null
                    && this.train.MayMove == true)
				{
                    move(deltaT);
				}
			}
			catch(System.StackOverflowException)
			{
                Log.AddMessage("Stack overflow för "+trainNumber);
			}
		}
	}
}
