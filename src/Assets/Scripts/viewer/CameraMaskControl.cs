/*
 * Clears every UICamera's event mask first, so cameras outside scene stay blocked; then those
 * under scene get their own layer bit, e.g. layer 5 gives 1 << 5 = 32.
 */
using UnityEngine;

public class CameraMaskControl
{
	//只有scene的UICamera接收事件(各自的layer), scene为null时都不接收
	public static void SetFocus(GameObject scene)
	{
		foreach (UICamera eventCamera in Object.FindObjectsOfType<UICamera>())
		{
			eventCamera.eventReceiverMask.value = 0;
		}
		if (scene != null)
		{
			foreach (UICamera eventCamera in scene.GetComponentsInChildren<UICamera>())
			{
				eventCamera.eventReceiverMask.value = 1 << eventCamera.gameObject.layer;
			}
		}
	}
}
