/*
 * A single shared instance, built once, that keeps the logged-in player's user id.
 */
namespace com.think.data.cache.player
{
	public class PlayerManager
	{
		private PlayerManager()
		{
		}

		public static readonly PlayerManager instance = new PlayerManager();

		//登录玩家的id
		public int Player_UserId { get; set; }
	}
}
