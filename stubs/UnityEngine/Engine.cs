// Stand-in for the Unity engine's services and built-in components (not Unity's code): time, input, logs,
// files, resources and placeholder audio, colliders and renderers, with the members this project calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine {
	public static class Time {
		public static float deltaTime { get; internal set; }
		public static float time { get; internal set; }
		public static int frameCount { get; internal set; }
	}

	public static class Random {
		static readonly System.Random random = new System.Random();

		/// <summary>
		/// NextDouble never gives 1, so this stub's value lies in [0, 1), while Unity's
		/// Random.value can also be 1.
		/// </summary>
		public static float value {
			get { return (float)random.NextDouble(); }
		}
	}

	public static class Debug {
		public static void Log(object message) {
			Console.Error.WriteLine(message);
		}

		public static void LogWarning(object message) {
			Console.Error.WriteLine("Warning: " + message);
		}

		public static void LogError(object message) {
			Console.Error.WriteLine("Error: " + message);
		}
	}

	public static class Application {
		static string dataPath;

		public static string persistentDataPath {
			get {
				if (dataPath == null) {
					dataPath = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "unity-stand-in", Environment.ProcessId.ToString())).FullName;
				}
				return dataPath;
			}
		}
	}

	// nothing here stores a preference, so every key answers empty
	public static class PlayerPrefs {
		public static string GetString(string key) {
			return string.Empty;
		}
	}

	public class TextAsset : Object {
		public string text;
	}

	public static class Resources {
		internal static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
		static readonly string root = Path.Combine(AppContext.BaseDirectory, "Resources");

		/// <summary>
		/// Only prefabs given to Host.RegisterPrefab and files read as TextAssets are found here;
		/// Unity also loads sprites, sounds and other asset types.
		/// </summary>
		public static Object Load(string path) {
			GameObject prefab;
			if (prefabs.TryGetValue(path, out prefab)) {
				return prefab;
			}
			string folder = Path.Combine(root, Path.GetDirectoryName(path));
			return Assets(folder).FirstOrDefault(a => a.name == Path.GetFileName(path));
		}

		public static T Load<T>(string path) where T : Object {
			return Load(path) as T;
		}

		public static T[] LoadAll<T>(string path) where T : Object {
			return Assets(Path.Combine(root, path)).OfType<T>().ToArray();
		}

		static IEnumerable<TextAsset> Assets(string folder) {
			if (!Directory.Exists(folder)) {
				return new TextAsset[0];
			}
			return Directory.GetFiles(folder).Select(f => new TextAsset { name = Path.GetFileNameWithoutExtension(f), text = File.ReadAllText(f) });
		}
	}

	/// <summary>
	/// Only the keys this project uses, numbered from 0, unlike the values of Unity's KeyCode.
	/// </summary>
	public enum KeyCode {
		Backspace,
		Return,
		Escape,
		UpArrow,
		DownArrow,
		RightArrow,
		LeftArrow,
		C,
		E,
		Q,
		Z
	}

	public static class Input {
		internal static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();
		internal static bool mouseButton;

		public static Vector3 mousePosition { get; internal set; }

		public static bool GetKey(KeyCode key) {
			return pressed.Contains(key);
		}

		/// <summary>
		/// In this stub GetKey and GetKeyDown both answer true only for the frame of a Host.Press;
		/// in Unity, GetKey stays true while the key is held.
		/// </summary>
		public static bool GetKeyDown(KeyCode key) {
			return pressed.Contains(key);
		}

		public static bool GetMouseButtonDown(int button) {
			return button == 0 && mouseButton;
		}
	}

	public class WaitForSeconds {
		internal readonly float seconds;

		public WaitForSeconds(float seconds) {
			this.seconds = seconds;
		}
	}

	public class WaitForEndOfFrame {
	}

	public class Camera : Behaviour {
		public static Camera main {
			get { return FindObjectOfType<Camera>(); }
		}
	}

	public class AudioClip : Object {
	}

	// plays nothing: it records what it was asked to play
	public class AudioSource : Behaviour {
		public readonly List<(AudioClip clip, float volume)> played = new List<(AudioClip clip, float volume)>();

		public void PlayOneShot(AudioClip clip, float volume) {
			played.Add((clip, volume));
		}
	}

	public class BoxCollider2D : Behaviour {
		public Vector2 offset;
		public Vector2 size = new Vector2(1, 1);
	}

	public class Shader : Object {
	}

	public class Material : Object {
		public Shader shader;
		Dictionary<string, Vector4> vectors = new Dictionary<string, Vector4>();

		public void SetVector(string name, Vector4 value) {
			vectors[name] = value;
		}

		public Vector4 GetVector(string name) {
			return vectors[name];
		}

		internal override Object Copy() {
			Material copy = (Material)MemberwiseClone();
			copy.vectors = new Dictionary<string, Vector4>(vectors);
			return copy;
		}
	}

	// draws nothing: it holds the material and the bounds that scripts read
	public class Renderer : Component {
		/// <summary>
		/// This is a plain shared field here, whereas Unity's Renderer.material gives the renderer
		/// its own copy of the material when first read.
		/// </summary>
		public Material material = new Material();

		public Bounds bounds {
			get { return new Bounds(transform.position); }
		}
	}

	// Not Unity's: the host's part, which Unity does itself; the tests and the example call it.
	public static class Host {
		public static void RegisterPrefab(string path, GameObject prefab) {
			prefab.prefab = true;
			Resources.prefabs[path] = prefab;
		}

		public static void MoveMouse(Vector2 position) {
			Input.mousePosition = position;
		}

		public static void Press(params KeyCode[] keys) {
			Input.pressed.UnionWith(keys);
		}

		public static void Click() {
			Input.mouseButton = true;
		}

		// one frame: Start, Update, the coroutines that are due, then what was destroyed goes; pressed keys and clicks last one frame
		public static void Frame(float deltaTime = 1 / 60f) {
			Time.frameCount++;
			Time.deltaTime = deltaTime;
			Time.time += deltaTime;
			List<MonoBehaviour> live = Engine.Live().ToList();
			foreach (MonoBehaviour b in live) {
				if (!b.started && Engine.Running(b)) {
					b.started = true;
					Engine.Send(b, "Start");
				}
			}
			foreach (MonoBehaviour b in live) {
				if (b.started && Engine.Running(b)) {
					Engine.Send(b, "Update");
				}
			}
			foreach (Coroutine c in Engine.coroutines.ToList()) {
				if (c.done || c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) {
					Engine.coroutines.Remove(c);
				}
				else if (c.Ready) {
					c.Advance();
				}
			}
			while (Engine.doomed.Count > 0) {
				Object o = Engine.doomed[0];
				Engine.doomed.RemoveAt(0);
				if (o) {
					o.DestroyNow();
				}
			}
			Input.pressed.Clear();
			Input.mouseButton = false;
		}

		public static void Frames(int count, float deltaTime = 1 / 60f) {
			for (int i = 0; i < count; i++) {
				Frame(deltaTime);
			}
		}

		// quits: OnApplicationQuit, then every object is destroyed
		public static void Quit() {
			foreach (MonoBehaviour b in Engine.Live()) {
				if (Engine.Running(b)) {
					Engine.Send(b, "OnApplicationQuit");
				}
			}
			while (GameObject.all.Count > 0) {
				GameObject.all[0].DestroyNow();
			}
			Engine.doomed.Clear();
			Resources.prefabs.Clear();
			Engine.coroutines.Clear();
		}
	}
}
