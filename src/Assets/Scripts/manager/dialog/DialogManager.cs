/*
 * Keeps one dialog at a time: OpenDialog stores the text, receiver and callback names, replacing
 * any dialog still open; OnOk and OnCancel close it and send the matching name to the receiver.
 */
using UnityEngine;

namespace com.think.manager.dialog
{
	//对话框管理器: 一次一个对话框, 确定和取消把回调发给接收者后关闭
	public class DialogManager
	{
		private DialogManager()
		{
		}

		public static readonly DialogManager instance = new DialogManager();
		private GameObject receiver;
		private string okFunctionName;
		private string cancelFunctionName;

		//打开中的对话框的内容, 关闭时为null
		public string Message { get; private set; }

		public void OpenDialog(string message, GameObject receiver, string okFunctionName, string cancelFunctionName)
		{
			this.Message = message;
			this.receiver = receiver;
			this.okFunctionName = okFunctionName;
			this.cancelFunctionName = cancelFunctionName;
		}

		//确定按钮
		public void OnOk()
		{
			close(okFunctionName);
		}

		//取消按钮
		public void OnCancel()
		{
			close(cancelFunctionName);
		}

		private void close(string functionName)
		{
			// State is cleared before sending, so a callback may open another dialog; with none
			// open, go is null and SendMessage throws.
			GameObject go = receiver;
			Message = null;
			receiver = null;
			go.SendMessage(functionName);
		}
	}
}
