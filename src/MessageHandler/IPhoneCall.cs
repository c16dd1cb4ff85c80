/*
 * Contract for a phone call carrying a train number, message text and time.
 */
using System;

namespace MessageHandler
{
	public interface IPhoneCall
	{
		int GetTrainNumber();
		string GetMessage();
		DateTime GetTime();
	}
}
