/*
 * Each test gets a fresh Game whose persistentDataPath holds the scene and component configs
 * below, started with only the version file served. The helper open loads a TestScene for a config
 * id through the shared SceneManager and runs frames before asserting. The tests cover camera
 * fitting, building and reusing kept components, tab choice, focus, closing with and without a
 * tween, help, tips and floating UI hints. Dispose resets the static GameCache and destroys every
 * root object, so no scene carries over into the next test.
 */
using System.Collections.Generic;
using System.IO;
using com.think.data.cache;
using com.think.data.cache.task;
using com.think.messages;
using UnityEngine;
using Xunit;

// A screen as the game builds one: a kept frame (component 11), an object that it hides, an event camera
// on layer 9 and a tip position for index 1.
public class TestScene : SceneViewer, ITaskUpdater
{
	public readonly List<int> switched = new List<int>();
	public GameObject hidden;
	public UICamera eventCamera;
	public TipItemPosition tip;
	public bool tipsEnded;

	private GameObject child(string name, int layer)
	{
		GameObject go = new GameObject(name) { layer = layer };
		go.transform.parent = transform;
		return go;
	}

	/// <summary>
	/// The fields are set before base._OnAwake so the base finds them. ComponentIds and
	/// ComponentParents match by index, so component 11 is placed under frame.
	/// </summary>
	protected override void _OnAwake()
	{
		ComponentIds = new[] { 11 };
		ComponentParents = new[] { child("frame", 0).transform };
		hidden = child("hidden", 0);
		hideGameObjects = new[] { hidden };
		// With callHide set, hideGameObjects are turned off when a scene opens above this one. The
		// tests expect OnRevert of that upper scene to turn them on again, but not OnBack.
		callHide = true;
		eventCamera = child("camera", 9).AddComponent<UICamera>();
		tip = child("tip", 0).AddComponent<TipItemPosition>();
		tip.index = 1;
		base._OnAwake();
	}

	protected override void OnSwitch(int index)
	{
		switched.Add(index);
	}

	protected override void EndViewTips()
	{
		tipsEnded = true;
	}
}

public class SceneViewerTests : System.IDisposable
{
	/// <summary>
	/// Scene 1 carries help text and is closed without a tween in the tests, while scene 2 is
	/// closed with one; the third entry's prefab holds the HelpViewer.
	/// </summary>
	private const string SCENES = "[{\"Id\":1,\"Path\":\"test/Scene\",\"Help\":\"how to play\"},{\"Id\":2,\"Path\":\"test/TweenScene\"},{\"Id\":60054,\"Path\":\"prefabs/HelpViewer\"}]";
	/// <summary>
	/// Keep 1 marks component 11, the frame, as kept, so OnBack parks it for reuse; 10002 is
	/// Param.OTHER_Tip2.
	/// </summary>
	private const string COMPONENTS = "[{\"Id\":10002,\"Keep\":0,\"Path\":\"prefabs/Tip2\"},{\"Id\":11,\"Keep\":1,\"Path\":\"test/Frame\"}]";
	private readonly Game game = new Game();
	private readonly SceneManager manager;

	public SceneViewerTests()
	{
		File.WriteAllText(Path.Combine(Application.persistentDataPath, "SceneConfig.json"), SCENES);
		File.WriteAllText(Path.Combine(Application.persistentDataPath, "PrefabComponentConfig.json"), COMPONENTS);
		game.Serve("checktest.txt", "version=9.9.9").Start();
		manager = SceneManager.Instance;
	}

	public void Dispose()
	{
		// GameCache fields are static, so without this reset the next test would inherit a task
		// jump or a saved tab.
		GameCache.cachedSceneInfoFromTask = null;
		GameCache.SceneNavipaneIndexs.Clear();
		game.Dispose();
	}

	private TestScene open(int sceneId)
	{
		TestScene scene = manager.loadScene<TestScene>(sceneId);
		Player.Run(10000);
		return scene;
	}

	[Fact]
	public void Opened_scene_fits_its_camera_builds_its_components_registers_and_takes_the_focus()
	{
		Camera camera = new GameObject("camera").AddComponent<Camera>();
		UICamera other = new GameObject("other").AddComponent<UICamera>();
		GameCache.SceneNavipaneIndexs[1] = 2;

		TestScene scene = open(1);
		FrameWorkViewScript frame = scene.GetComponentView<FrameWorkViewScript>();
		// The scene sets the plain camera's orthographicSize to 1. The unrelated UICamera loses
		// every event layer (mask 0), while the scene's own camera keeps only layer 9, that is 1
		// << 9 = 512.
		Assert.Equal(1f, camera.orthographicSize);
		Assert.Same(manager, scene.SceneManager);
		Assert.Equal(1, scene.Config.Id);
		Assert.Same(scene.ComponentParents[0], frame.transform.parent);
		Assert.Equal(1, frame.SceneId);
		Assert.Equal(new[] { 2, 2 }, scene.switched);
		Assert.Contains(scene, TaskManager.instance.updaters);
		Assert.Equal(1 << 9, scene.eventCamera.eventReceiverMask.value);
		Assert.Equal(0, other.eventReceiverMask.value);

		TestScene above = open(2);
		// Opening scene 2 above hides scene 1's hideGameObjects and clears its event mask. The new
		// scene's root UICamera gets mask 1, which is layer 0 alone.
		Assert.False(scene.hidden.activeSelf);
		Assert.Equal(0, scene.eventCamera.eventReceiverMask.value);
		Assert.Equal(1, above.gameObject.GetComponent<UICamera>().eventReceiverMask.value);
		Assert.Equal(1 << 9, above.eventCamera.eventReceiverMask.value);
	}

	[Fact]
	public void Navipane_index_comes_from_the_task_that_opened_the_scene()
	{
		GameCache.SceneNavipaneIndexs[1] = 2;
		// Task {1, 3} asks for scene 1 on tab 3, which overrides the saved tab 2; {1} gives tab 0;
		// {2} is for another scene, so no switch is made at all.
		int[][] tasks = { new[] { 1, 3 }, new[] { 1 }, new[] { 2 } };
		int[][] switched = { new[] { 3 }, new[] { 0 }, new int[0] };
		for (int i = 0; i < tasks.Length; i++)
		{
			GameCache.cachedSceneInfoFromTask = tasks[i];
			TestScene scene = open(1);
			Assert.Equal(switched[i], scene.switched);
			scene.OnBack();
		}
	}

	[Fact]
	public void Back_without_tween_removes_at_once_and_the_next_scene_reuses_the_kept_frame()
	{
		TestScene scene = open(1);
		GameObject frame = scene.GetComponentView<FrameWorkViewScript>().gameObject;

		scene.OnBack();
		// A destroyed UnityEngine.Object converts to false, so this checks that OnBack destroyed
		// the scene at once.
		Assert.False(scene);
		Assert.DoesNotContain(scene, TaskManager.instance.updaters);
		// The kept frame waits, inactive, under cachedComponentParent and is handed to the next
		// scene 1 instead of a new one being built.
		Assert.Same(manager.cachedComponentParent, frame.transform.parent);
		Assert.False(frame.activeSelf);

		TestScene next = open(1);
		Assert.Same(frame, next.GetComponentView<FrameWorkViewScript>().gameObject);
		Assert.True(frame.activeSelf);
		Assert.Same(next.ComponentParents[0], frame.transform.parent);
	}

	[Fact]
	public void Back_and_revert_with_tween_remove_when_played_and_focus_the_scene_below()
	{
		TestScene below = open(1);
		TestScene scene = open(2);
		scene.OnBack();
		// With a tween, OnBack hides the components at once, but the scene is destroyed only after
		// frames run the tween. Afterwards the scene below gets layer 9 back, while its hidden
		// object stays off.
		Assert.False(scene.GetComponentView<FrameWorkViewScript>().gameObject.activeSelf);
		Assert.True(scene);
		Player.Run(10000);
		Assert.False(scene);
		Assert.Equal(1 << 9, below.eventCamera.eventReceiverMask.value);
		Assert.False(below.hidden.activeSelf);

		scene = open(2);
		scene.OnRevert();
		Player.Run(10000);
		Assert.False(scene);
		Assert.True(below.hidden.activeSelf);

		scene = open(2);
		Object.Destroy(scene.gameObject);
		// Destroying the upper scene outright also returns the focus, with no further frames run.
		Assert.Equal(1 << 9, below.eventCamera.eventReceiverMask.value);
	}

	[Fact]
	public void Help_opens_the_help_scene_with_the_scenes_help_text()
	{
		TestScene scene = open(1);
		scene.OnHelp();
		HelpViewer help = Object.FindObjectsOfType<HelpViewer>()[0];
		Assert.Same(scene, help.ParentView);
		Assert.Equal("how to play", help.HelpText);

		open(2).OnHelp();
		Assert.Single(Object.FindObjectsOfType<HelpViewer>());
	}

	[Fact]
	public void Tips_show_one_at_a_time_on_the_position_of_their_index()
	{
		TestScene scene = open(1);
		scene.appendTip("first", 1);
		scene.appendTip("second", 1);
		Assert.Equal("first", scene.tip.Message.label);
		// Tips for one index are shown one at a time: after 101 frames the second has replaced the
		// first, and later the position is free again.
		Player.Run(101);
		Assert.Equal("second", scene.tip.Message.label);
		Player.Run(10000);
		Assert.True(scene.tip.IsFree);

		scene.appendTip("elsewhere", 2);
		// No position has index 2, so this tip never takes position 1.
		Assert.True(scene.tip.IsFree);
	}

	[Fact]
	public void UI_hints_float_up_one_each_half_second_then_end()
	{
		TestScene scene = open(1);
		UIHintResponse first = new UIHintResponse { WarningContent = "first" };
		UIHintResponse second = new UIHintResponse { WarningContent = "second" };
		scene.ResponseHint = new UIHintListResponse { UiHintList = new List<UIHintResponse> { first, second } };
		// After 26 frames both hints are floating, in the order they arrived, and the sequence has
		// not yet ended.
		Player.Run(26);
		MoveUpAlphaTip[] tips = scene.gameObject.GetComponentsInChildren<MoveUpAlphaTip>();
		Assert.Equal(new[] { "first", "second" }, System.Array.ConvertAll(tips, tip => tip.Msg));
		Assert.False(scene.tipsEnded);

		Player.Run(10000);
		Assert.True(scene.tipsEnded);
		Assert.Empty(scene.gameObject.GetComponentsInChildren<MoveUpAlphaTip>());
	}
}
