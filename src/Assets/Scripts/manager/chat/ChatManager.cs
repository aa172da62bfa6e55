/*
 * Singleton that stores incoming chat messages and passes them to registered IChatUpdater
 * listeners. Friend and simple-friend messages are grouped per other user in friendChats, with
 * that user's id kept in items_Friend; other channels go into one bounded list. RemoveFriendChat
 * trims a friend's cache to the newest MAX_FRIEND_CHAT_NUM messages, moving older ones into
 * oldFriendChats, and writes them to a per-friend JSON log file once enough pile up.
 * AllFriendChatLogSave writes every friend's messages to those files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using com.think.data.cache.player;
using UnityEngine;
using com.think.messages;
using LitJson;

namespace com.think.manager.chat
{
	//聊天管理器
	public class ChatManager
	{
		private ChatManager()
		{
		}

		public static readonly ChatManager instance = new ChatManager();
		/// <summary>
		/// One entry in a saved log file; the property names match TAG_CONTENT and TAG_TIME, which
		/// serialize reads back.
		/// </summary>
		public class ChatLog
		{
			public ChatLog(){
			}
			public string chatCont{ get; set;}
			public string chatTime{ get; set;}
		}

		/// <summary>
		/// Trimmed only when it already holds more than MAX_OTHER_CHAT_NUM: with 101 entries the
		/// oldest is dropped before the next is added.
		/// </summary>
		private List<ChatResponse> items_Other = new List<ChatResponse>();
		/// <summary>
		/// Ids of users with friend messages not yet cleared by RemoveFriendChat, each id at most
		/// once.
		/// </summary>
		private List<int> items_Friend = new List<int>();
		private List<IChatUpdater> updaters = new List<IChatUpdater>();
		private int MAX_OTHER_CHAT_NUM = 100;
		private int MAX_FRIEND_CHAT_NUM = 20;

		private Dictionary<int,List<ChatResponse>> friendChats = new Dictionary<int, List<ChatResponse>> ();
		/// <summary>
		/// Messages trimmed from a friend's cache but not yet written to file, kept until at least
		/// MAX_FRIEND_CHAT_NUM build up.
		/// </summary>
		private Dictionary<int,List<ChatResponse>> oldFriendChats = new Dictionary<int, List<ChatResponse>> ();

		public void regist(IChatUpdater _updater,bool getValueNow)
		{
			if (!updaters.Contains(_updater))
			{
				updaters.Add(_updater);
				if (getValueNow)
				{
					// Replays only the non-friend list, filtered by isValidChatType; friend caches
					// are not replayed.
					List<ChatResponse> _items = getItems(_updater.getChatType());
					if (_items != null&&_items.Count>0)
					{
						foreach(ChatResponse it in _items){
							_updater.UpdateChat(it);
						}
					}
				}
			}
		}

		public void unregist(IChatUpdater _updater)
		{
			if (updaters.Contains(_updater))
			{
				updaters.Remove(_updater);
			}
		}

		public ChatResponse Response
		{
			set
			{
				ChatResponse response = value;
				if (response.ChatType == (byte)ChatChanel.CHAT_FRIEND || response.ChatType == (byte)ChatChanel.SIMPLE_FRIEND) {
					bool hasFriend = false;
					// The friend is the other party: the recipient when the local player sent the
					// message, otherwise the sender.
					int frdId = response.User_id == PlayerManager.instance.Player_UserId ?  response.To_user_id : response.User_id;
					foreach(int u in items_Friend){
						if(u == frdId){
							hasFriend = true;
							break;
						}
					}
					if (!hasFriend) {
						items_Friend.Add(frdId);
					}
					AddCacheChat (response);
				} else {
					if(items_Other.Count > MAX_OTHER_CHAT_NUM){
						items_Other.RemoveAt(0);
					}
					items_Other.Add(response);
				}

				// Live delivery uses isValidChatType2, where a CHAT_ALL listener gets every
				// channel; replay uses isValidChatType instead.
				foreach (IChatUpdater it in updaters)  {
						if (isValidChatType2(it.getChatType(), response)) {
								it.UpdateChat(response);
						}
				}

			}

		}

		/// <summary>
		/// Returns null for an unknown id and also for an empty cache, unlike getItemByUserId,
		/// which returns the empty list.
		/// </summary>
		public List<ChatResponse> friendCacheChats (int userId)
		{
			List<ChatResponse> caches = null;
			if (friendChats.TryGetValue(userId,out caches)) {
					if (caches.Count > 0) {
							return caches;
					}
			}
			return null;
		}

		public bool IsHasUnreadChatsByFriendId(int userId){
			return !(items_Friend.IndexOf (userId) == -1);
		}

		public void RemoveFriendChat (int userId)
		{
				if (items_Friend != null) {
						items_Friend.Remove (userId);
				}
				List<ChatResponse> caches = null;
				if (friendChats.TryGetValue(userId,out caches)) {
						// With 25 cached, the 5 oldest move to the old list; if it then holds 20
						// or more, for example 17 plus 5, they go to the log file and are dropped.
						if (caches.Count > MAX_FRIEND_CHAT_NUM) {
								List<ChatResponse> oldCaches = null;
								if (!oldFriendChats.TryGetValue(userId,out oldCaches)) {
										oldCaches = new List<ChatResponse> ();
								}
								while(caches.Count> MAX_FRIEND_CHAT_NUM){
										oldCaches.Add(caches[0]);
										caches.RemoveAt(0);
								}
								if(oldCaches.Count >= MAX_FRIEND_CHAT_NUM){
										ChatLogSave(userId,oldCaches);
										oldCaches.Clear();
										oldFriendChats.Remove(userId);
								}else{
										oldFriendChats[userId] = oldCaches;
								}
						}
				}
		}

		/// <summary>
		/// Old overflow is put in front of the newer cache, so the file gets messages oldest first;
		/// each cache is then emptied, but its key stays.
		/// </summary>
		public void AllFriendChatLogSave ()
		{
				foreach (int key in friendChats.Keys) {
						List<ChatResponse> caches = friendChats[key];
						List<ChatResponse> oldCaches = null;
						if (oldFriendChats.TryGetValue(key,out oldCaches)) {
								caches.InsertRange(0,oldCaches);
						}
						ChatLogSave (key,caches);
						caches.Clear();
				}
				oldFriendChats.Clear();
		}
		
		//聊天项目操作
		private void AddCacheChat(ChatResponse response){
			List<ChatResponse> caches = null;
			int frdId = response.User_id == PlayerManager.instance.Player_UserId ?  response.To_user_id : response.User_id;

			if (friendChats.TryGetValue (frdId, out caches)) {
				caches.Add (response);
				friendChats[frdId] = caches;
			} else{
				caches = new List<ChatResponse> ();
				caches.Add (response);
				friendChats.Add(frdId,caches);
			}
		}

		public List<ChatResponse> getItems(byte type)
		{
			List<ChatResponse> list = new List<ChatResponse>();
			foreach (ChatResponse response in items_Other)
			{
				if (isValidChatType(type, response))
				{
					list.Add(response);
				}
			}
			
			return list;
		}

		public List<ChatResponse> getItemByUserId(int user_id)
		{
			List<ChatResponse> list = null;
			friendChats.TryGetValue (user_id,out list);
			return list;
		}
		
		private bool isValidChatType2(byte chatType, ChatResponse response)
		{
			if(chatType == (byte)ChatChanel.CHAT_FRIEND && response.ChatType == (byte)ChatChanel.SIMPLE_FRIEND){
				return true;
			}else if(chatType == (byte)ChatChanel.CHAT_ALL || chatType == response.ChatType){
				return true;
			}
			return false;
		}
		
		private bool isValidChatType(byte chatType, ChatResponse response)
		{
			return (chatType == (byte)ChatChanel.CHAT_FRIEND && response.ChatType == (byte)ChatChanel.SIMPLE_FRIEND)
				|| chatType == response.ChatType
					||(chatType==(byte)ChatChanel.CHAT_ROOM&&response.ChatType == (byte)ChatChanel.CHAT_SYS);
		}

		private static readonly string TAG_CONTENT = "chatCont";
		private static readonly string TAG_TIME = "chatTime";
		/// <summary>
		/// Loads any existing log for the user, appends the new entries after the old ones, and
		/// writes the combined JSON array back to ChatLogs/ChatLog-&lt;userID&gt;.txt.
		/// </summary>
		private void ChatLogSave(int userID,List<ChatResponse> chatList){
			//判断是否存在日志
			string logTextPath = Application.persistentDataPath+"/ChatLogs";
			DirectoryInfo direction = new DirectoryInfo (logTextPath); 
			if(!direction.Exists){
				Directory.CreateDirectory(logTextPath);
			}
			string path = logTextPath + "/ChatLog-"+userID+".txt";
			List<ChatLog> items = null;
			if (File.Exists(path))
			{
				StreamReader reader = File.OpenText(path);
				string LogJson = reader.ReadToEnd();
				reader.Close();
				reader = null;
				items = serialize (LogJson);
				File.Delete(path);
			}
			if (items == null) {
				items =new List<ChatLog> ();
			}
			// Only content and a time string from Utils.GetDataByLong are kept; sender and channel
			// are not saved.
			foreach (ChatResponse response in chatList) {
				ChatLog chatLog = new ChatLog ();
				chatLog.chatCont=response.Content;
				chatLog.chatTime = Utils.GetDataByLong(response.ChatTime);
				items.Add (chatLog);
			}
			string newLogJson = deserialize (items);
			if (!string.IsNullOrEmpty (newLogJson)) {
				File.WriteAllText (path, newLogJson);
			}
		}

		/// <summary>
		/// Returns null if reading either field throws, and the list parser then skips that entry.
		/// </summary>
		private ChatLog serialize(JsonData jd)
		{
			try
			{
				string chatCont = jd[TAG_CONTENT].ToString();
				string chatTime = jd[TAG_TIME].ToString();
				return new ChatLog { chatCont = chatCont,
					chatTime = chatTime
				};
			}
			catch (Exception ex)
			{
				Logger.Error(ex.Message);
			}
			return null;
		}
		
		private string deserialize(List<ChatLog> items)
		{
			try {
				return JsonMapper.ToJson(items);
			}catch(Exception ex) {
				Logger.Log(ex.Message);
			}
			return null;
		}
		/// <summary>
		/// Returns an empty list, never null, when the text is not a JSON array or fails to parse.
		/// </summary>
		private List<ChatLog> serialize(string text)
		{
			List<ChatLog> list = new List<ChatLog>();
			try
			{
				JsonData node = JsonMapper.ToObject(text);
				if (node.IsArray)
				{
					for (int i = 0, count = node.Count; i < count; i++)
					{
						ChatLog item = serialize(node[i]);
						if (item != null)
						{
							list.Add(item);
						}
					}
				}
				node.Clear();
				node = null;
			}
			catch (Exception ex)
			{
				Logger.Error(ex.Message);
			}
			return list;
		}
	}
}
