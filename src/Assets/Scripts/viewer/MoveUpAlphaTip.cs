/*
 * Invoke removes the object duration seconds after Start, 1 s by default; Msg is only stored.
 */
using UnityEngine;

//向上飘并淡出的提示, 结束后删除自己
public class MoveUpAlphaTip : MonoBehaviour
{
	public float duration = 1f;
	public string Msg { get; set; }

	void Start()
	{
		Invoke("done", duration);
	}

	void done()
	{
		Destroy(gameObject);
	}
}
