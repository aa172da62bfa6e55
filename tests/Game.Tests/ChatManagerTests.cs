/*
 * Exercises the shared ChatManager with user 1 as the logged-in player and a fresh temporary
 * persistentDataPath for each test, so every test's ChatLogs folder starts empty. Screen
 * implements IChatUpdater for one channel and records the Content of each chat it is handed. The
 * first test covers delivery by channel and the unread friend cache. The other two cover archiving
 * friend chats to ChatLogs/ChatLog-<friend id>.txt, a JSON array of entries with chatCont and
 * chatTime.
 */
using System;
using System.Collections.Generic;
using System.IO;
using com.think.data.cache.player;
using com.think.manager.chat;
using com.think.messages;
using LitJson;
using UnityEngine;
using Xunit;

public class ChatManagerTests
{
	private class Screen : IChatUpdater
	{
		public readonly List<string> chats = new List<string>();
		private readonly ChatChanel type;

		public Screen(ChatChanel type)
		{
			this.type = type;
		}

		public byte getChatType()
		{
			return (byte)type;
		}

		public void UpdateChat(ChatResponse response)
		{
			chats.Add(response.Content);
		}
	}

	private readonly ChatManager manager = ChatManager.instance;

	public ChatManagerTests()
	{
		// With user 1 logged in, chats both from and to user 1 are filed under the other user's
		// id, as the asserts for 101 show.
		PlayerManager.instance.Player_UserId = 1;
		Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "game-" + Guid.NewGuid());
	}

	private static ChatResponse chat(ChatChanel type, int from, int to, string content)
	{
		return new ChatResponse { ChatType = (byte)type, User_id = from, To_user_id = to, Content = content, ChatTime = 0 };
	}

	[Fact]
	public void Chats_reach_the_screens_of_their_channel_and_friend_chats_are_kept_unread()
	{
		Screen all = new Screen(ChatChanel.CHAT_ALL), room = new Screen(ChatChanel.CHAT_ROOM), friend = new Screen(ChatChanel.CHAT_FRIEND);
		manager.regist(all, false);
		manager.regist(room, false);
		manager.regist(friend, false);
		manager.Response = chat(ChatChanel.CHAT_ROOM, 2, 0, "room");
		manager.Response = chat(ChatChanel.CHAT_SYS, 0, 0, "sys");
		manager.Response = chat(ChatChanel.SIMPLE_FRIEND, 1, 101, "to 101");
		manager.Response = chat(ChatChanel.CHAT_FRIEND, 101, 1, "from 101");
		manager.unregist(all);
		manager.unregist(room);
		manager.unregist(friend);

		// CHAT_ALL receives every channel, including system and simple friend chats, while the
		// friend screen takes both kinds of friend chat.
		Assert.Equal(new[] { "room", "sys", "to 101", "from 101" }, all.chats);
		Assert.Equal(new[] { "room" }, room.chats);
		Assert.Equal(new[] { "to 101", "from 101" }, friend.chats);
		Assert.True(manager.IsHasUnreadChatsByFriendId(101));
		Assert.Equal(2, manager.getItemByUserId(101).Count);
		Assert.Same(manager.getItemByUserId(101), manager.friendCacheChats(101));
		// An id with no cached chats gives null rather than an empty list.
		Assert.Null(manager.friendCacheChats(199));

		Screen roomNow = new Screen(ChatChanel.CHAT_ROOM);
		manager.regist(roomNow, true);
		manager.unregist(roomNow);
		// Registering with true replays cached chats. Only the last two are checked because the
		// shared manager may already hold chats from earlier tests.
		Assert.Equal(new[] { "room", "sys" }, roomNow.chats.GetRange(roomNow.chats.Count - 2, 2));
	}

	[Fact]
	public void Reading_a_friend_archives_all_but_the_newest_20_once_20_are_old()
	{
		string path = Application.persistentDataPath + "/ChatLogs/ChatLog-102.txt";
		Directory.CreateDirectory(Path.GetDirectoryName(path));
		// One earlier entry already in the file shows that archiving appends after what is there.
		File.WriteAllText(path, "[{\"chatCont\":\"earlier\",\"chatTime\":\"2026-01-01 00:00:00\"}]");
		for (int i = 0; i < 30; i++)
		{
			manager.Response = chat(ChatChanel.CHAT_FRIEND, 102, 1, "m" + i);
		}

		manager.RemoveFriendChat(102);
		Assert.False(manager.IsHasUnreadChatsByFriendId(102));
		// After 30 unread chats, reading the friend leaves m10 at the head of the list, yet the
		// file still holds only the earlier entry.
		Assert.Equal("m10", manager.getItemByUserId(102)[0].Content);
		Assert.Equal(1, JsonMapper.ToObject(File.ReadAllText(path)).Count);

		for (int i = 30; i < 40; i++)
		{
			manager.Response = chat(ChatChanel.CHAT_FRIEND, 102, 1, "m" + i);
		}
		manager.RemoveFriendChat(102);
		JsonData log = JsonMapper.ToObject(File.ReadAllText(path));
		// Ten more chats and a second read write m0 to m19 after the earlier entry, 21 entries in
		// all.
		Assert.Equal(21, log.Count);
		Assert.Equal("earlier", log[0]["chatCont"].ToString());
		Assert.Equal("m19", log[20]["chatCont"].ToString());
		// chatTime is the chat's ChatTime, 0 here, formatted by Utils.GetDataByLong.
		Assert.Equal(Utils.GetDataByLong(0), log[20]["chatTime"].ToString());
	}

	[Fact]
	public void Saving_all_logs_writes_every_friends_chats_once_with_the_old_ones()
	{
		for (int i = 0; i < 25; i++)
		{
			manager.Response = chat(ChatChanel.CHAT_FRIEND, 103, 1, "m" + i);
		}
		manager.RemoveFriendChat(103);

		manager.AllFriendChatLogSave();
		// The second save must not write the chats again: the file holds m0 to m24 exactly once.
		manager.AllFriendChatLogSave();
		JsonData log = JsonMapper.ToObject(File.ReadAllText(Application.persistentDataPath + "/ChatLogs/ChatLog-103.txt"));
		Assert.Equal(25, log.Count);
		Assert.Equal("m0", log[0]["chatCont"].ToString());
		Assert.Equal("m24", log[24]["chatCont"].ToString());
	}
}
