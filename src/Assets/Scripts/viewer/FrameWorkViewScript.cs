/*
 * Passes the chosen tab index to OnSwitch on every component of the parent viewer's object.
 */
using UnityEngine;

//场景的框架: 背景和标签页
public class FrameWorkViewScript : ComponentViewer
{
	public GameObject background;

	//选中标签页, 通知所在的场景
	public void SetNavipaneIndex(int index)
	{
		ParentViewer.gameObject.SendMessage("OnSwitch", index);
	}
}
