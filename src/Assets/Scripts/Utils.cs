/*
 * Small Unity helpers; getInst instantiates a prefab and puts it under parent on the parent's
 * layer, at zero local position and unit scale.
 */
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
		// E.g. 86400000 is 1970-01-02 00:00:00 UTC, printed shifted to the machine's time zone.
		return DateTimeOffset.FromUnixTimeMilliseconds(time).LocalDateTime.ToString("yyyy-MM-dd HH:mm:ss");
	}

	public static void SetActive(GameObject go, bool state)
	{
		go.SetActive(state);
	}

	//在parent下实例化prefab
	public static GameObject getInst(GameObject parent, UnityEngine.Object prefab)
	{
		GameObject go = (GameObject)UnityEngine.Object.Instantiate(prefab);
		go.layer = parent.layer;
		go.transform.parent = parent.transform;
		go.transform.localPosition = Vector3.zero;
		go.transform.localScale = new Vector3(1, 1, 1);
		return go;
	}
}
