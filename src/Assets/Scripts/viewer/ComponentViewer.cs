/*
 * Base for a scene's UI parts, recording the owning scene, a keep flag and the parent viewer.
 */
using UnityEngine;

//场景里的界面组件
public class ComponentViewer : MonoBehaviour
{
	public int SceneId { get; set; }
	//场景关闭后保留
	public bool IsKeep { get; set; }
	public SceneViewer ParentViewer { get; set; }
}
