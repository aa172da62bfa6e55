/*
 * Thin static wrappers that send messages to Unity's Debug log.
 */
using UnityEngine;

public class Logger
{
	public static void Log(object message)
	{
		Debug.Log(message);
	}

	public static void Error(object message)
	{
		Debug.LogError(message);
	}
}
