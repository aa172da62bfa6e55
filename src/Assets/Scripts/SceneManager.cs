/*
 * Keeps open scenes as an id stack plus a map by id. loadScene instantiates the configured prefab
 * under this object, hides the covered top when the new scene sets callHide, then pushes and
 * resets it; RemoveScene destroys a scene after keeping its components and resets the new top;
 * revertScene shows and resets the top.
 */
using System.Collections.Generic;
using UnityEngine;
using com.think.manager;
using com.think.data.switchScene;

public class SceneManager : MonoBehaviour
{
	public static SceneManager Instance { get; private set; }
	public IVersionControl versionController;
	//保留的组件在场景之间放在这里
	public Transform cachedComponentParent;
	public Dictionary<int, GameObject> CachedComponents = new Dictionary<int, GameObject>();
	private Dictionary<int, SceneViewer> scenes = new Dictionary<int, SceneViewer>();
	//打开的场景id, 最上面的在最后
	private List<int> sceneIds = new List<int>();

	void Awake()
	{
		Instance = this;
	}

	public T loadScene<T>(int sceneId) where T : SceneViewer
	{
		SceneItem item = SceneSwitchManager.instance.GetSceneItem(sceneId);
		T scene = Utils.getInst(gameObject, Resources.Load(item.Path)).GetComponent<T>();
		scene.SceneManager = this;
		scene.Config = item;
		scene.SceneId = sceneId;
		// Read before the push, so this is the scene being covered.
		SceneViewer top = topScene();
		if (scene.callHide && top != null)
		{
			top.hideGameObject();
		}
		scenes[sceneId] = scene;
		// Loading an id that is already open overwrites its entry in scenes but adds a second
		// entry here.
		sceneIds.Add(sceneId);
		scene._OnReset();
		return scene;
	}

	public void RemoveSceneId(int sceneId)
	{
		// Changes only the order list; the scene stays in scenes and is not destroyed.
		sceneIds.Remove(sceneId);
	}

	//删除场景, 保留它的组件, 下面的场景得到焦点
	public void RemoveScene(int sceneId)
	{
		SceneViewer scene;
		if (scenes.TryGetValue(sceneId, out scene))
		{
			scenes.Remove(sceneId);
			sceneIds.Remove(sceneId);
			scene.IsCallRemove = true;
			scene.keepComponent();
			Destroy(scene.gameObject);
		}
		SceneViewer top = topScene();
		if (top != null)
		{
			top._OnReset();
		}
	}

	//恢复下面的场景
	public void revertScene()
	{
		SceneViewer top = topScene();
		if (top != null)
		{
			top.showGameObject();
			top._OnReset();
		}
	}

	private SceneViewer topScene()
	{
		return sceneIds.Count > 0 ? scenes[sceneIds[sceneIds.Count - 1]] : null;
	}
}
