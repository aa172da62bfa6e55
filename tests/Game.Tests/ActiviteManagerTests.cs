/*
 * Checks the shared ActiviteManager through its Response setter, GetLastSkipHintItem,
 * RemoveSkipHintItem and listener registration, with the test class itself as a listener that logs
 * each call as its type and id. The hint with the highest Level is the last item, a Type 2
 * response deletes its id, and a repeated id replaces the earlier item. Each test calls clear
 * first because both tests share ActiviteManager.instance.
 */
using System.Collections.Generic;
using com.think.manager.activite_Server;
using com.think.messages;
using Xunit;

public class ActiviteManagerTests : IActiviteUpdater
{
	private readonly List<string> told = new List<string>();
	private readonly ActiviteManager manager = ActiviteManager.instance;

	void IActiviteUpdater.UpdateActiviteUpdate(SkipHintItem item, ActiviteType type)
	{
		told.Add(type + " " + item.Response.Id);
	}

	private static SkipHintResponse hint(int id, int level, int time, int type = 1)
	{
		return new SkipHintResponse { Id = id, Level = level, Time = time, Type = type };
	}

	private void set(params SkipHintResponse[] responses)
	{
		foreach (SkipHintResponse response in responses)
		{
			manager.Response = response;
		}
	}

	[Fact]
	public void Hints_are_kept_by_level_replaced_removed_and_announced()
	{
		manager.clear();
		manager.regist(this, false);
		set(hint(1, 1, 0), hint(2, 3, 0), hint(3, 2, 0));
		Assert.Equal(2, manager.GetLastSkipHintItem().Response.Id);

		set(hint(2, 3, 0, 2));
		Assert.Equal(3, manager.GetLastSkipHintItem().Response.Id);
		set(hint(1, 1, 50));
		manager.RemoveSkipHintItem(3);
		Assert.Equal(50, manager.GetLastSkipHintItem().Response.Time);
		Assert.Equal(new[] { "Add 1", "Add 2", "Add 3", "Del 2", "Add 1", "Add 1" }, told);

		ActiviteManagerTests screen = new ActiviteManagerTests();
		manager.regist(screen, true);
		// Registering with true replays only the current last hint, id 1, to the new listener.
		Assert.Equal(new[] { "Add 1" }, screen.told);
		manager.unregist(this);
		manager.unregist(screen);
	}

	[Fact]
	public void Count_down_on_the_game_clock_drops_hints_that_ran_out()
	{
		manager.clear();
		Game.Wait(1);
		set(hint(1, 2, 2), hint(2, 1, 5));
		Game.Wait(1.5f);
		// Hint 1 (Level 2, Time 2) is last, and 1.5 seconds on its Time reads 1.
		Assert.Equal(1, manager.GetLastSkipHintItem().Response.Time);
		Game.Wait(1.6f);
		// At 3.1 seconds hint 1 has run out and been dropped, which leaves hint 2 with 5 - 3 = 2.
		SkipHintItem last = manager.GetLastSkipHintItem();
		Assert.Equal(2, last.Response.Id);
		Assert.Equal(2, last.Response.Time);
	}
}
