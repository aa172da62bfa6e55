// Plays the Unity player's part: points the update server at the address given, loads the first scene's
// start script and runs frames until nothing is pending.
using UnityEngine;

public static class Program
{
	public static void Main(string[] args)
	{
		string server = args.Length > 0 ? args[0] : "http://127.0.0.1:8000/";
		VersionUrl.version_check_Url = server + "checktest.txt";
		VersionUrl.mVersionConfigUrl = server;
		VersionUrl.mUpdateApkUrl = server + "publisher_#/checkversion.txt";
		VersionUrl.tUpdateApkUrl = server + "test/publisher_#/checkversion.txt";
		new GameObject("GameStart").AddComponent<GameStart>();
		Player.Run(100000);
		Debug.Log("persistentDataPath: " + Application.persistentDataPath);
	}
}
