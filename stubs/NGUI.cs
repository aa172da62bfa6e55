// Stand-in for NGUI: only the members that the game's scripts call.
using System.Collections;
using UnityEngine;

public class UIFont : MonoBehaviour
{
	public Font dynamicFont;
	public int dynamicFontSize = 16;
	public FontStyle dynamicFontStyle = FontStyle.Normal;

	public bool isDynamic
	{
		get { return dynamicFont != null; }
	}
}

public class UICamera : MonoBehaviour
{
	public LayerMask eventReceiverMask = new LayerMask { value = -1 };
}

// plays for duration on the game clock, then sends callWhenFinished to eventReceiver
public class UITweener : MonoBehaviour
{
	public float duration = 0.3f;
	public GameObject eventReceiver;
	public string callWhenFinished;

	public void Play(bool forward)
	{
		StartCoroutine(play());
	}

	private IEnumerator play()
	{
		yield return new WaitForSeconds(duration);
		if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
		{
			eventReceiver.SendMessage(callWhenFinished);
		}
	}
}

public static class NGUITools
{
	// the first camera that draws the layer
	public static Camera FindCameraForLayer(int layer)
	{
		foreach (Camera camera in Object.FindObjectsOfType<Camera>())
		{
			if ((camera.cullingMask & (1 << layer)) != 0)
			{
				return camera;
			}
		}
		return null;
	}

	public static void SetLayer(GameObject go, int layer)
	{
		foreach (Transform child in go.GetComponentsInChildren<Transform>())
		{
			child.gameObject.layer = layer;
		}
	}
}
