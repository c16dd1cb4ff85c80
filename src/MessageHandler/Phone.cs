using System;
using System.Collections;

namespace MessageHandler
{
	[Serializable()]
	public class Phone
	{
		/// <summary>
		/// Calls in arrival order; index 0 is answered first.
		/// </summary>
		private ArrayList callQueue = new ArrayList();

		public Phone()
		{
		}
		
		/*
		 * Adds a call to the phone queue.
		 * Returns false if there's an active call on the queue and
		 * the call may not be added to the queue.
		 */
		public bool Call(IPhoneCall call, bool addToQueue)
		{
			// With addToQueue true a call is always added, even with others waiting; false only
			// when busy and not queueing.
			if(this.IsCall() && !addToQueue) return false;

			this.callQueue.Add(call);

			return true;
		}

		public bool IsCall() {
			if (this.callQueue.Count == 0) return false;
			return true;
		}

		public void Clear() 
		{
			this.callQueue.Clear();
		}

		/// <summary>
		/// Returns the first queued call for the train, or null. Several calls for one train may be
		/// queued.
		/// </summary>
		private IPhoneCall getCall(int train)
		{			
			IPhoneCall call = null;
			
			try
			{
				foreach(IPhoneCall i in this.callQueue)
				{
					if(i.GetTrainNumber() == train)
					{
						call = i;
						break;
					}
				}
			}
			catch
			{
				Console.WriteLine("Exception in Phone.getCall(int)");
			}

			return call;
		}

		/*
		 * Returns boolean telling if there's a call on the queue
		 * for a specific train.
		 */
		public bool IsCall(int train) {
			if(this.getCall(train) == null) return false;
			return true;
		}

		/* 
		 * Determines if there's a call on the queue for a specific
		 * train.
		 * If there's a call it hangs it up.
		 */ 
		public void HangUp(int train)
		{
			IPhoneCall c = this.getCall(train);
			if (c == null) return;
			
			// Removes only the first call for that train; later ones stay queued.
			this.callQueue.Remove(c);
		}

		/*
		 * Returns the first call on the queue and removes it
		 * from the queue.
		 */ 		
		public IPhoneCall Answer()
		{
			// Null when no call waits.
			IPhoneCall call = null;
			
			if (this.callQueue.Count > 0)
			{
				call = (IPhoneCall)callQueue[0];

				callQueue.RemoveAt(0);
			}

			return call;
		}		
	}	
}
