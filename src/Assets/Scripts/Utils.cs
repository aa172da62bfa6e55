using System;
using UnityEngine;

public static class Utils
{
	//游戏时钟, 秒
	public static float getCurrentTime()
	{
		return Time.time;
	}

	//1970年起的毫秒数转为本地时间
	public static string GetDataByLong(long time)
	{
		return DateTimeOffset.FromUnixTimeMilliseconds(time).LocalDateTime.ToString("yyyy-MM-dd HH:mm:ss");
	}
}
