/*
 * Contract for a message store where callers can add a message, take the next one or clear them
 * all.
 */
namespace MessageHandler
{
	public interface IMessageHandler
	{
		IMessage GetNextMessage();
		void AddMessage(IMessage msg);
		void ClearMessages();
	}
}
