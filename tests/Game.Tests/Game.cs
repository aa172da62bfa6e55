/*
 * Each test builds one Game, registers files with Serve and calls Start. Start points the
 * VersionUrl fields at the given server, adds GameStart and runs frames while Console.Out is
 * redirected into output. A background task answers requests from files and logs each path in
 * requested. Dispose destroys all root objects and closes the listener. Parallel runs are turned
 * off because persistentDataPath, PlayerPrefs, Console.Out and the manager instances are shared
 * across the whole process.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The Unity player's part for a test: an update server on 127.0.0.1 serving the given files,
// a fresh persistentDataPath, then the first scene's GameStart run until idle.
public class Game : IDisposable
{
	public readonly List<string> requested = new List<string>();
	public readonly string url;
	public string output;
	private readonly HttpListener listener = new HttpListener();
	private readonly Dictionary<string, byte[]> files = new Dictionary<string, byte[]>();

	public Game()
	{
		TcpListener free = new TcpListener(IPAddress.Loopback, 0);
		free.Start();
		// Port 0 lets the OS choose a free port, which is then released for HttpListener; an
		// HttpListener prefix must end in a slash.
		url = "http://127.0.0.1:" + ((IPEndPoint)free.LocalEndpoint).Port + "/";
		free.Stop();
		listener.Prefixes.Add(url);
		listener.Start();
		Task.Run(serve);
		Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "game-" + Guid.NewGuid());
		// Clears the version state and the recorded Java calls that an earlier test may have left
		// behind.
		PlayerPrefs.DeleteKey("version_control");
		AndroidJavaClass.calls.Clear();
	}

	public Game Serve(string path, string text)
	{
		return Serve(path, Encoding.UTF8.GetBytes(text));
	}

	public Game Serve(string path, byte[] bytes)
	{
		// Keys get a leading slash so that they match Request.Url.AbsolutePath in serve.
		files["/" + path] = bytes;
		return this;
	}

	public Game Start()
	{
		return Start(url);
	}

	public Game Start(string server)
	{
		VersionUrl.version_check_Url = server + "checktest.txt";
		VersionUrl.mVersionConfigUrl = server;
		VersionUrl.mUpdateApkUrl = server + "publisher_#/checkversion.txt";
		VersionUrl.tUpdateApkUrl = server + "test/publisher_#/checkversion.txt";
		TextWriter console = Console.Out;
		StringWriter writer = new StringWriter();
		Console.SetOut(writer);
		try
		{
			new GameObject("GameStart").AddComponent<GameStart>();
			Player.Run(10000);
		}
		finally
		{
			// Restored in finally so that a failing frame cannot leave later console output
			// captured.
			Console.SetOut(console);
		}
		output = writer.ToString();
		return this;
	}

	// lets the game clock run on for the given seconds
	public static void Wait(float seconds)
	{
		// The waiting coroutine keeps something pending, so Player.Run carries the game clock
		// forward by that many seconds.
		new GameObject("clock").AddComponent<MonoBehaviour>().StartCoroutine(wait(seconds));
		Player.Run(10000);
	}

	private static IEnumerator wait(float seconds)
	{
		yield return new WaitForSeconds(seconds);
	}

	private void serve()
	{
		while (listener.IsListening)
		{
			HttpListenerContext context;
			try
			{
				context = listener.GetContext();
			}
			catch (HttpListenerException)
			{
				// Closing the listener interrupts GetContext with this exception, which ends the
				// serving task.
				return;
			}
			byte[] bytes;
			// Locked because this task adds paths while a test may be reading the list.
			lock (requested)
			{
				requested.Add(context.Request.Url.AbsolutePath);
			}
			if (files.TryGetValue(context.Request.Url.AbsolutePath, out bytes))
			{
				context.Response.OutputStream.Write(bytes, 0, bytes.Length);
			}
			else
			{
				context.Response.StatusCode = 404;
			}
			context.Response.Close();
		}
	}

	public void Dispose()
	{
		foreach (Transform root in UnityEngine.Object.FindObjectsOfType<Transform>())
		{
			if (root.parent == null)
			{
				UnityEngine.Object.Destroy(root.gameObject);
			}
		}
		listener.Close();
	}
}
