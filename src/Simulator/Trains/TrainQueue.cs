/*
 * Keeps the departures waiting at one enter signal in a list ordered by time, with the earliest at
 * index 0. Insert keeps that order on the way in. GetMin and DeleteMin treat the front as the next
 * departure. The query methods return copies, so callers cannot reorder the queue. Merge builds a
 * new queue by reinserting both inputs. Every insert or removal at index 0 calls minimumChanged.
 */
using System;
using System.Collections;
using Simulator.Signals;
using System.Diagnostics;
using System.Windows.Forms;
namespace Simulator.Trains
{
    [Serializable]
	public class TrainQueue
	{
        private ArrayList list;
        private EnterSignal mySignal;
        public TrainQueue(EnterSignal signal)
		{
            list = new ArrayList();
			mySignal=signal;
		}
		public void MakeEmpty()
		{
			list.Clear();
		}
        public bool IsEmpty() { return list.Count == 0; }
        public void Print()
        {
            try
            {
                foreach (object obj in list)
                {
                    TrainDeparture tdd = (TrainDeparture)obj;
                    // The timetable number is zero-padded to five digits, for example 42 becomes
                    // "00042 - 08:15".
                    Trace.WriteLine(tdd.TrainObject.Timetable.Number.ToString().PadLeft(5, '0') + " - " + tdd.Time.ToString("HH:mm"));
                }
            }
            catch (Exception err)
            {
                Log.AddMessage(err);
            }
        }
        /// <summary>
        /// Returns the first departure belonging to the train, or null if there is none.
        /// </summary>
        public TrainDeparture GetDeparture(Train train)
        {
            try
            {
                foreach (TrainDeparture td in this.list)
                {
                    if (td.TrainObject == train)
                        return td;
                }
            }
            catch (Exception err)
            {
                Log.AddMessage(err);
			}
			return null;
        }
        public void Remove(TrainDeparture td)
        {
            this.remove(td);
        }
        /// <summary>
        /// Only the first departure of the train is removed. A missing train is ignored, because
        /// remove skips null.
        /// </summary>
        public void Remove(Train train)
        {
            try
            {
                remove(this.GetDeparture(train));
            }
            catch (Exception err)
            {
                Log.AddMessage(err);
            }

        }
        public void Add(TrainQueue pq)
        {
            try
            {
                foreach (TrainDeparture td in pq.list)
                    this.Insert(td);
            }
            catch (Exception err)
            {
                Log.AddMessage(err);
            }
        }
        /// <summary>
        /// The new queue uses a's signal. Entries from both queues are reinserted by time, and
        /// neither input is changed. A departure present in both appears twice.
        /// </summary>
        public static TrainQueue Merge(TrainQueue a, TrainQueue b)
        {
            TrainQueue newQueue = new TrainQueue(a.mySignal);
            newQueue.Add(a);
            newQueue.Add(b);
            return newQueue;
        }
        public ArrayList GetAllDepartures()
        {
            // ArrayList.Clone is shallow: callers may change the returned list, but the departure
            // objects are shared.
            ArrayList returnList = (ArrayList)this.list.Clone();
            returnList.Sort();
            return returnList;
        }
        /// <summary>
        /// Selects departures due at or before maxTime and sorts them by CompareTo, earliest first.
        /// </summary>
        public ArrayList GetActualDepartures(DateTime maxTime)
        {
            ArrayList returnList = new ArrayList();
            try
            {
                foreach (TrainDeparture td in list)
                {
                    if (td.Time <= maxTime)
                        returnList.Add(td);
                }
                returnList.Sort();
            }
            catch (Exception err)
            {
                Log.AddMessage(err);
            }
            return returnList;
        }        
		private void insert(TrainDeparture elem, int index)
		{
			try
			{
				list.Insert(index,elem);
                if (index == 0)
                    minimumChanged();
			}
			catch(Exception err)
			{
				Log.AddMessage(err);
			}
		}
        private void remove(TrainDeparture elem)
        {
            try
            {
                if (elem == null)
                    return;
                // The index is read before removal so the code can tell whether the front entry
                // changed.
                int index = this.list.IndexOf(elem);
                list.Remove(elem);
                if (index == 0)
                    minimumChanged();
            }
            catch (Exception err)
            {
                Log.AddMessage(err);
            }

        }
        /// <summary>
        /// Inserts before the first entry whose time is not earlier. Equal times therefore go ahead
        /// of existing ones: into 08:00, 09:00, 09:00 a new 09:00 lands at index 1. An empty list
        /// or a later time appends.
        /// </summary>
        public void Insert(TrainDeparture elem)
        {
            try
            {
                // A zero time is only logged. The entry is still inserted, which puts it at the
                // front.
                if (elem.Time.Ticks == 0)
                    Log.AddMessage("Bad time");
                int count = list.Count;
                for (int i = 0; i <= count; i++)
                {
                    if (i == count)
                    {
                        insert(elem, i);
                        break;
                    }
                    TrainDeparture objElem = (TrainDeparture)list[i];
                    if (elem.Time <= objElem.Time)
                    {
                        insert(elem, i);
                        break;
                    }
                }
            }
            catch (Exception err)
            {
                Log.AddMessage(err);
            }
        }
        public ArrayList GetList()
        {
            try
            {
                return (ArrayList)this.list.Clone();
            }
            catch (Exception err)
            {
                Log.AddMessage(err);
            }
            return new ArrayList();
        }
		public void DeleteMin()
		{
			try
			{
				if(IsEmpty())
					return;
                list.RemoveAt(0);
                minimumChanged();
			}
			catch(Exception err)
			{
				Log.AddMessage(err);
			}
		}
        private void minimumChanged()
        {
        }
		public TrainDeparture GetMin()
		{			
			TrainDeparture td=null;
			try
			{
                if (!IsEmpty())
                    td = (TrainDeparture)list[0];
			}
			catch(Exception err)
			{
				Log.AddMessage(err);
			}
			return td;
		}
        public int Length()
        {
            return list.Count;
        }
	}
}
