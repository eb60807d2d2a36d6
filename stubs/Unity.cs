// Stand-in for the Unity engine: only the members the plug-in and its host call, no rendering.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		public string name { get; set; }

		/// <summary>
		/// Unity's bool conversion is also false for an object that has been destroyed; this stub
		/// checks only for null, so a destroyed object still tests true.
		/// </summary>
		public static implicit operator bool(Object o) => o is not null;

		/// <summary>
		/// Unity's Destroy removes the object at the end of the frame; this stub only calls
		/// OnDestroy, at once, and leaves the object in use.
		/// </summary>
		public static void Destroy(Object o) => Call(o, "OnDestroy");

		internal static void Call(object o, string message) =>
			o.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(o, null);
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }

		public T GetComponent<T>() => gameObject.GetComponent<T>();
	}

	public class Behaviour : Component { }

	public class MonoBehaviour : Behaviour { }

	public class GameObject : Object
	{
		private readonly List<Component> components = new List<Component>();
		private readonly List<Component> asleep = new List<Component>();

		public GameObject(string name) { this.name = name; }

		public bool activeSelf { get; private set; } = true;

		// Awake comes at once on an active object, else when it is activated, as in Unity.
		public Component AddComponent(Type type)
		{
			var component = (Component)Activator.CreateInstance(type);
			component.gameObject = this;
			components.Add(component);
			asleep.Add(component);
			if (activeSelf) SetActive(true);
			return component;
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		public T GetComponent<T>() => GetComponentsInChildren<T>().FirstOrDefault();

		// No transform hierarchy here: an object's children are none.
		public T[] GetComponentsInChildren<T>() => components.OfType<T>().ToArray();

		public void SetActive(bool value)
		{
			// Unity calls OnDisable and OnEnable on these changes; this stub calls neither and
			// only sends Awake to components that have not yet woken.
			activeSelf = value;
			if (!value) return;
			var waking = asleep.ToArray();
			asleep.Clear();
			foreach (var component in waking) Call(component, "Awake");
		}
	}

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject, new() => new T();
	}

	// A bundle here is text: a line an asset, its path and then the components its GameObject carries.
	public class AssetBundle
	{
		private readonly Dictionary<string, string[]> assets = new Dictionary<string, string[]>();

		public static AssetBundle LoadFromStream(Stream stream)
		{
			var bundle = new AssetBundle();
			foreach (var line in new StreamReader(stream).ReadToEnd().Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
			{
				var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
				bundle.assets[words[0]] = words.Skip(1).ToArray();
			}
			return bundle;
		}

		public T LoadAsset<T>(string path) where T : Object
		{
			if (!assets.TryGetValue(path, out var componentNames)) return null;
			var gameObject = new GameObject(Path.GetFileNameWithoutExtension(path));
			gameObject.SetActive(false);
			foreach (var componentName in componentNames)
				gameObject.AddComponent(typeof(AssetBundle).Assembly.GetType(componentName, true));
			return gameObject as T;
		}
	}

	public static class Debug
	{
		public static void Log(object message) => Console.WriteLine(message);
		public static void LogWarning(object message) => Console.WriteLine(message);
		public static void LogError(object message) => Console.WriteLine(message);
	}

	public class Shader : Object
	{
		// The shaders the game has loaded; the host adds to them.
		public static readonly List<Shader> loaded = new List<Shader>();

		public static Shader Find(string name) => loaded.Find(shader => shader.name == name);
	}

	public class Material : Object
	{
		public Shader shader;

		public Material(Shader shader) { this.shader = shader; }
	}

	public class Renderer : Component
	{
		public Material[] sharedMaterials;
	}
}

namespace UnityEngine.Rendering
{
	public enum ShadowCastingMode { }
}
