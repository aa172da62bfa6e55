// Stand-in for the Unity engine (UnityEngine): only what the game's scripts call, so that they run on .NET.
// Player.Run plays the host's part: it runs frames (Start, coroutines) on a game clock of fixed steps.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Text;

namespace UnityEngine
{
	public class Object
	{
		public string name;
		internal bool destroyed;

		public static void DontDestroyOnLoad(Object target)
		{
		}
	}

	public class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();

		public GameObject(string name)
		{
			this.name = name;
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type type)
		{
			Component component = (Component)Activator.CreateInstance(type);
			component.gameObject = this;
			component.name = name;
			components.Add(component);
			Player.Message(component, "Awake");
			Player.Message(component, "OnEnable");
			if (component is MonoBehaviour)
			{
				Player.starting.Add((MonoBehaviour)component);
			}
			return component;
		}

		// as the engine's: reaches public and private methods of every component
		public void SendMessage(string methodName)
		{
			foreach (Component component in components.ToArray())
			{
				Player.Message(component, methodName);
			}
		}
	}

	public class Component : Object
	{
		public GameObject gameObject;
	}

	public class MonoBehaviour : Component
	{
		public void StartCoroutine(IEnumerator routine)
		{
			Player.StartCoroutine(this, routine);
		}
	}

	public static class Player
	{
		private class Routine
		{
			public MonoBehaviour owner;
			public IEnumerator body;
			public float until;
		}

		private const float FRAME_TIME = 0.02f;
		internal static readonly List<MonoBehaviour> starting = new List<MonoBehaviour>();
		private static readonly List<Routine> routines = new List<Routine>();

		// runs frames until nothing is pending (or maxFrames ran); returns the frames run
		public static int Run(int maxFrames)
		{
			int frames = 0;
			while ((starting.Count > 0 || routines.Count > 0) && frames < maxFrames)
			{
				frames++;
				Time.time += FRAME_TIME;
				MonoBehaviour[] toStart = starting.ToArray();
				starting.Clear();
				foreach (MonoBehaviour behaviour in toStart)
				{
					if (!behaviour.destroyed)
					{
						Message(behaviour, "Start");
					}
				}
				foreach (Routine routine in routines.ToArray())
				{
					if (Time.time + 0.0001f >= routine.until)
					{
						step(routine);
					}
				}
			}
			return frames;
		}

		internal static void StartCoroutine(MonoBehaviour owner, IEnumerator body)
		{
			Routine routine = new Routine { owner = owner, body = body };
			routines.Add(routine);
			step(routine);
		}

		private static void step(Routine routine)
		{
			if (routine.owner.destroyed || !routine.body.MoveNext())
			{
				routines.Remove(routine);
				return;
			}
			WaitForSeconds wait = routine.body.Current as WaitForSeconds;
			routine.until = wait == null ? 0 : Time.time + wait.seconds;
		}

		// calls the named method, public or private, declared on the target's class or a base class
		internal static void Message(object target, string methodName)
		{
			for (Type type = target.GetType(); type != null; type = type.BaseType)
			{
				MethodInfo method = type.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				if (method != null)
				{
					try
					{
						method.Invoke(target, null);
					}
					catch (TargetInvocationException e)
					{
						ExceptionDispatchInfo.Capture(e.InnerException).Throw();
					}
					return;
				}
			}
		}
	}

	public static class Time
	{
		public static float time { get; internal set; }
	}

	public class WaitForSeconds
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			Console.WriteLine(message);
		}

		public static void LogError(object message)
		{
			Console.WriteLine("Error: " + message);
		}
	}

	public static class Application
	{
		private static string path = Path.GetFullPath("persistentData");

		public static string persistentDataPath
		{
			get
			{
				Directory.CreateDirectory(path);
				return path;
			}
			set { path = value; }
		}
	}

	// kept in memory for the run
	public static class PlayerPrefs
	{
		private static readonly Dictionary<string, string> values = new Dictionary<string, string>();

		public static string GetString(string key, string defaultValue)
		{
			string value;
			return values.TryGetValue(key, out value) ? value : defaultValue;
		}

		public static void SetString(string key, string value)
		{
			values[key] = value;
		}

		public static void DeleteKey(string key)
		{
			values.Remove(key);
		}
	}

	public class TextAsset : Object
	{
		public string text;
	}

	// assets from the Resources folder copied beside the program
	public static class Resources
	{
		public static Object Load(string path)
		{
			string folder = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
			string[] files = Directory.Exists(folder) ? Directory.GetFiles(folder, Path.GetFileName(path) + ".*") : new string[0];
			if (files.Length == 0)
			{
				return null;
			}
			return new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(files[0]) };
		}
	}

	// a plain HTTP GET, done when made
	public class WWW
	{
		private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
		public readonly byte[] bytes = new byte[0];
		public readonly string error;

		public WWW(string url)
		{
			try
			{
				using (HttpResponseMessage response = client.GetAsync(url).Result)
				{
					bytes = response.Content.ReadAsByteArrayAsync().Result;
					if (!response.IsSuccessStatusCode)
					{
						error = (int)response.StatusCode + " " + response.ReasonPhrase;
					}
				}
			}
			catch (Exception e)
			{
				error = e.GetBaseException().Message;
			}
		}

		public string text
		{
			get { return Encoding.UTF8.GetString(bytes); }
		}
	}

	public enum FontStyle
	{
		Normal
	}

	public class Font : Object
	{
		public void RequestCharactersInTexture(string characters, int size, FontStyle style)
		{
		}
	}
}
