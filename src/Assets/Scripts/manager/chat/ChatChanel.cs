/*
 * Chat channels stored in one byte, CHAT_ALL 0 through SIMPLE_FRIEND 4.
 */
namespace com.think.manager.chat
{
	//聊天频道
	public enum ChatChanel : byte
	{
		CHAT_ALL,
		CHAT_ROOM,
		CHAT_SYS,
		CHAT_FRIEND,
		SIMPLE_FRIEND
	}
}
