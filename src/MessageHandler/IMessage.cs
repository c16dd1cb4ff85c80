/*
 * Contract for a queued message that pairs display text with a playable sound.
 */
using SoundManager;

namespace MessageHandler
{
	public interface IMessage
	{
		string GetText();
		ISound GetSound();
	}
}
