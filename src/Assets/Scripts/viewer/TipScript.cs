/*
 * Holds TipMessage: one tip's text and the position index it is shown at.
 */
using UnityEngine;

public class TipScript : MonoBehaviour
{
	public class TipMessage
	{
		public string label;
		//显示在index相同的TipItemPosition
		public int index;
	}
}
