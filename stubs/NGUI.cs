// Stand-in for NGUI: only the members that the game's scripts call.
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
