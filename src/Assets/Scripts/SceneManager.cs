using UnityEngine;
using com.think.manager;

public class SceneManager : MonoBehaviour
{
	public static SceneManager Instance { get; private set; }
	public IVersionControl versionController;

	void Awake()
	{
		Instance = this;
	}
}
