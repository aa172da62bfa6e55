/*
 * Plain property bag for one chat: a channel byte, the sender and receiver ids, the text and the
 * time.
 */
namespace com.think.messages
{
	//服务器发来的聊天消息
	public class ChatResponse
	{
		public byte ChatType { get; set; }
		public int User_id { get; set; }
		public int To_user_id { get; set; }
		public string Content { get; set; }
		//发送时间, 1970年起的毫秒数
		public long ChatTime { get; set; }
	}
}
