using SoundManager;
using System;

namespace MessageHandler
{
	/// <summary>
	/// This class holds a call message with a train number.
	/// It's used by the phone queue
	/// </summary>
	[Serializable()]
	public class PhoneCall : IPhoneCall
	{
		private string text;
		private int trainNumber;
		private DateTime time;

		public PhoneCall(string text, int trainNumber, DateTime time)
		{
			this.text = text;
			this.trainNumber = trainNumber;
			this.time = time;
		}

		public int GetTrainNumber() {
			return this.trainNumber;
		}

		public String GetMessage() {
			return this.text;
		}

		public DateTime GetTime() {
			return this.time;
		}
	}
}
