using SoundManager;
using System;

namespace MessageHandler
{
	/// <summary>
	/// This class is simple a wrapper around IMessage,
	/// which provides serialization.
	/// </summary>
	[Serializable()]
	public class Message : IMessage
	{
		private string text;
		private ISound sound;

		public Message(string text, ISound sound)
		{
			this.text = text;
			this.sound = sound;
		}

		public String GetText()
		{
			return this.text;
		}

		public ISound GetSound()
		{
			return this.sound;
		}

	}
}
