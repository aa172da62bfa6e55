/*
 * Chat listener reporting its channel byte and receiving chat responses.
 */
using com.think.messages;

namespace com.think.manager.chat
{
	public interface IChatUpdater
	{
		byte getChatType();
		void UpdateChat(ChatResponse response);
	}
}
