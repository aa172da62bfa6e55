/*
 * Start builds one object holding both SceneManager and VersionController, links them, hangs the
 * kept-component holder under it, registers itself as listener and starts the version check;
 * progress and completion only reach the log.
 */
using UnityEngine;

//第一个场景上的启动脚本: 创建SceneManager和VersionController, 开始版本更新
public class GameStart : MonoBehaviour, VersionController.UINotify
{
	void Start()
	{
		GameObject go = new GameObject("SceneManager");
		SceneManager sceneManager = go.AddComponent<SceneManager>();
		VersionController versionController = go.AddComponent<VersionController>();
		sceneManager.versionController = versionController;
		sceneManager.cachedComponentParent = new GameObject("CachedComponents").transform;
		sceneManager.cachedComponentParent.parent = go.transform;
		versionController.Notify = this;
		versionController.startCheckVersion();
	}

	public void onVersionUpdate(string message, float percent)
	{
		Logger.Log(message);
	}

	public void onVersionUpdateFinished()
	{
		Logger.Log("版本更新完成");
	}
}
