/*
 * Registers with its nearest SceneViewer on Start; setting Message occupies the slot and schedules
 * endTip after showTime seconds, which frees it and sends the scene's end-tip message.
 */
using UnityEngine;

//场景里显示提示的位置, 一次显示一条
public class TipItemPosition : MonoBehaviour
{
	public int index;
	public float showTime = 2f;
	private SceneViewer scene;
	private TipScript.TipMessage message;

	public bool IsFree
	{
		get { return message == null; }
	}

	public TipScript.TipMessage Message
	{
		get { return message; }
		set
		{
			message = value;
			Invoke("endTip", showTime);
		}
	}

	void Start()
	{
		// Starts at this object itself; without a SceneViewer ancestor, scene stays null and
		// registTipItem throws.
		for (Transform parent = transform; parent != null && scene == null; parent = parent.parent)
		{
			scene = parent.gameObject.GetComponent<SceneViewer>();
		}
		scene.registTipItem(this);
	}

	void endTip()
	{
		message = null;
		scene.gameObject.SendMessage(SceneViewer.EndTipFunctionName);
	}
}
