/*
 * Plain data for one activity hint, read by ActiviteManager and shown in order of Level.
 */
namespace com.think.messages
{
	//服务器发来的活动跳转提示, Type为2时删除
	public class SkipHintResponse
	{
		public int Id { get; set; }
		public int Type { get; set; }
		public int Level { get; set; }
		//剩余秒数
		public int Time { get; set; }
	}
}
