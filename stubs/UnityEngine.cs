// Stand-in for the Unity engine (UnityEngine): only what the game's scripts call, so that they run on .NET.
// Player.Run plays the host's part: it runs frames (Start, coroutines) on a game clock of fixed steps.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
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

		/// <summary>
		/// Does nothing here; Unity keeps the target alive across scene loads.
		/// </summary>
		public static void DontDestroyOnLoad(Object target)
		{
		}

		// a prefab from Resources.Load becomes a live object with components of the same classes
		public static Object Instantiate(Object original)
		{
			// Only component classes are copied: fields keep their defaults and children are not
			// cloned, whereas Unity copies the whole hierarchy with its values; anything but a
			// GameObject throws here.
			GameObject prefab = (GameObject)original;
			GameObject go = new GameObject(prefab.name);
			go.layer = prefab.layer;
			foreach (Component component in prefab.components)
			{
				if (!(component is Transform))
				{
					go.AddComponent(component.GetType());
				}
			}
			return go;
		}

		// at once: OnDisable and OnDestroy of each component, then the children
		public static void Destroy(Object target)
		{
			// Unity defers destruction to the end of the frame and also removes a component passed
			// in; here a component target is ignored.
			GameObject go = target as GameObject;
			if (go == null || go.destroyed)
			{
				return;
			}
			go.destroyed = true;
			Player.objects.Remove(go);
			foreach (Component component in go.components)
			{
				component.destroyed = true;
				Player.Message(component, "OnDisable");
				Player.Message(component, "OnDestroy");
			}
			foreach (Transform child in go.transform.children.ToArray())
			{
				Destroy(child.gameObject);
			}
			go.transform.parent = null;
		}

		public static T[] FindObjectsOfType<T>()
		{
			// Inactive objects are included here; Unity's default skips them.
			return Player.objects.SelectMany(go => go.components.OfType<T>()).ToArray();
		}

		public static implicit operator bool(Object exists)
		{
			return !ReferenceEquals(exists, null) && !exists.destroyed;
		}
	}

	public class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		private readonly bool asset;
		public readonly Transform transform;
		public int layer;
		public bool activeSelf { get; private set; }

		public GameObject(string name) : this(name, false)
		{
		}

		internal GameObject(string name, bool asset)
		{
			this.name = name;
			this.asset = asset;
			activeSelf = true;
			transform = new Transform { gameObject = this };
			components.Add(transform);
			if (!asset)
			{
				Player.objects.Add(this);
			}
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		public void SetActive(bool value)
		{
			// Only stores the flag: no OnEnable or OnDisable runs and coroutines keep going,
			// unlike Unity.
			activeSelf = value;
		}

		public T GetComponent<T>()
		{
			return components.OfType<T>().FirstOrDefault();
		}

		public Component GetComponent(Type type)
		{
			return components.FirstOrDefault(type.IsInstanceOfType);
		}

		// on this object and all below it
		public T[] GetComponentsInChildren<T>()
		{
			// Includes inactive children, which Unity's default leaves out.
			List<T> found = new List<T>(components.OfType<T>());
			foreach (Transform child in transform.children)
			{
				found.AddRange(child.gameObject.GetComponentsInChildren<T>());
			}
			return found.ToArray();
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
			if (asset)
			{
				return component;
			}
			Player.Message(component, "Awake");
			Player.Message(component, "OnEnable");
			if (component is MonoBehaviour)
			{
				Player.starting.Add((MonoBehaviour)component);
			}
			return component;
		}

		// as the engine's: reaches public and private methods of every component
		public void SendMessage(string methodName, params object[] args)
		{
			// A message with no receiver is silently ignored here; Unity logs an error by default.
			foreach (Component component in components.ToArray())
			{
				Player.Message(component, methodName, args);
			}
		}
	}

	public class Component : Object
	{
		public GameObject gameObject;

		public Transform transform
		{
			get { return gameObject.transform; }
		}
	}

	public class Transform : Component
	{
		internal readonly List<Transform> children = new List<Transform>();
		private Transform mParent;
		public Vector3 localPosition;
		public Vector3 localScale = new Vector3(1, 1, 1);

		public Transform parent
		{
			get { return mParent; }
			set
			{
				if (mParent != null)
				{
					mParent.children.Remove(this);
				}
				mParent = value;
				if (value != null)
				{
					value.children.Add(this);
				}
			}
		}
	}

	public struct Vector3
	{
		public static readonly Vector3 zero = new Vector3(0, 0, 0);
		public float x, y, z;

		public Vector3(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}
	}

	public struct LayerMask
	{
		public int value;
	}

	public class Camera : Component
	{
		public float orthographicSize = 5;
		public int cullingMask = -1;
	}

	public static class Screen
	{
		public static int width { get; private set; } = 1280;
		public static int height { get; private set; } = 720;

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			Screen.width = width;
			Screen.height = height;
		}
	}

	public class MonoBehaviour : Component
	{
		public void StartCoroutine(IEnumerator routine)
		{
			Player.StartCoroutine(this, routine);
		}

		public void Invoke(string methodName, float time)
		{
			StartCoroutine(invoke(methodName, time));
		}

		private IEnumerator invoke(string methodName, float time)
		{
			yield return new WaitForSeconds(time);
			Player.Message(this, methodName);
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
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> starting = new List<MonoBehaviour>();
		private static readonly List<Routine> routines = new List<Routine>();

		// runs frames until nothing is pending (or maxFrames ran); returns the frames run
		public static int Run(int maxFrames)
		{
			// Only Start and coroutines run each frame; Update and LateUpdate are never called,
			// unlike Unity.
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
		internal static void Message(object target, string methodName, params object[] args)
		{
			for (Type type = target.GetType(); type != null; type = type.BaseType)
			{
				foreach (MethodInfo method in type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (method.Name == methodName && method.GetParameters().Length == args.Length)
					{
						try
						{
							method.Invoke(target, args);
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
	}

	public static class Time
	{
		/// <summary>
		/// Advances only inside Player.Run, 0.02 s a frame, not with real time as in Unity.
		/// </summary>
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
			// A folder under the working directory, also settable; Unity's path is per platform
			// and read-only.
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

	// assets from the Resources folder copied beside the program: a .prefab file names a component class a line
	// (lines starting with # are comments) and loads as a GameObject; any other file loads as a TextAsset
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
			if (files[0].EndsWith(".prefab"))
			{
				GameObject prefab = new GameObject(Path.GetFileName(path), true);
				foreach (string line in File.ReadAllLines(files[0]))
				{
					if (line.Trim() != "" && !line.StartsWith("#"))
					{
						prefab.AddComponent(AppDomain.CurrentDomain.GetAssemblies().Select(assembly => assembly.GetType(line.Trim())).First(type => type != null));
					}
				}
				return prefab;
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
		/// <summary>
		/// Empty here; Unity adds the glyphs to the font texture.
		/// </summary>
		public void RequestCharactersInTexture(string characters, int size, FontStyle style)
		{
		}
	}
}
