/*
 * Holds messages in first-in, first-out order so callers can add them and later take them one at a
 * time.
 */
using System;
using System.Collections;

namespace MessageHandler
{
	[Serializable()]
	public class MessageHandler : IMessageHandler
	{
		private Queue queue;
		
		public MessageHandler() 
		{
			this.queue = new Queue();
		}

		public IMessage GetNextMessage()
		{
			IMessage msg;

			// Checking Count first makes an empty queue return null instead of letting Dequeue
			// throw.
			if (this.queue.Count > 0)
				msg = (IMessage)this.queue.Dequeue();
			else
				msg = null;

			return msg;			
		}

		public void AddMessage(IMessage msg)
		{
			// Nulls are dropped here, so a null from GetNextMessage means the queue was empty.
			if (msg == null)
				return;

			this.queue.Enqueue(msg);			
		}

		public void ClearMessages() 
		{
			this.queue.Clear();
		}

	}
}
