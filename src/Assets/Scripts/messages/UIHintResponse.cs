/*
 * Plain data for UI hints: each entry is one warning text, and they arrive as a list.
 */
using System.Collections.Generic;

namespace com.think.messages
{
	//服务器发来的界面提示
	public class UIHintResponse
	{
		public string WarningContent { get; set; }
	}

	public class UIHintListResponse
	{
		public List<UIHintResponse> UiHintList { get; set; }
	}
}
