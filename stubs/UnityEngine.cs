// Stand-in for the Unity engine, which can't run here: only the members the game's scripts call,
// plus Application.RunFrame, which runs one frame for the start in example/.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine {

public class Object {
	public string name;

	public static Object FindObjectOfType(Type t) {
		return GameObject.Live<Component>().FirstOrDefault(t.IsInstanceOfType);
	}

	/// <summary>
	/// Removal is immediate here, while Unity destroys at the end of the frame; a removed
	/// GameObject's children also stay listed, unlike Unity, which destroys them with it.
	/// </summary>
	public static void Destroy(Object o) {
		var c = o as Component;
		if(c != null) c.gameObject.parts.Remove(c);
		else GameObject.all.Remove((GameObject)o);
	}

	/// <summary>
	/// Does nothing here; Unity keeps the object when a new scene loads.
	/// </summary>
	public static void DontDestroyOnLoad(Object o) {}

	// Copies a component's GameObject with its children and components; references to the original's parts point at the copy's.
	public static T Instantiate<T>(T original) where T : Component {
		// Unlike Unity's Instantiate, the copied scripts get no Awake or OnEnable here.
		Dictionary<Object, Object> map = new();
		Copy(original.gameObject, null, map);
		foreach(var o in map.Values.OfType<Component>())
			foreach(var f in o.GetType().GetFields(MonoBehaviour.Any)) {
				var v = f.GetValue(o) as Object;
				if(v != null && map.ContainsKey(v)) f.SetValue(o, map[v]);
			}
		return (T)map[original];
	}

	static void Copy(GameObject g, Transform parent, Dictionary<Object, Object> map) {
		var n = new GameObject(g.name) { tag = g.tag, activeSelf = g.activeSelf };
		map[g] = n;
		n.parts.Clear();
		foreach(var p in g.parts) {
			var q = (Component)p.MemberwiseClone();
			var m = q as MonoBehaviour;
			if(m != null) { m.started = false; m.co = new(); }
			n.parts.Add(q);
			map[p] = q;
		}
		n.transform = (Transform)map[g.transform];
		n.transform.parent = parent;
		foreach(var k in g.Children()) Copy(k, n.transform, map);
	}
}

public class GameObject : Object {
	internal static List<GameObject> all = new();
	internal List<Component> parts = new();
	public string tag = "Untagged";
	public bool activeSelf = true;
	public Transform transform;

	public GameObject(string name) {
		this.name = name;
		transform = AddComponent<Transform>();
		all.Add(this);
	}

	public GameObject gameObject { get { return this; } }
	public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
	internal bool activeInHierarchy { get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
	internal List<GameObject> Children() { return all.Where(g => g.transform.parent == transform).ToList(); }

	internal static List<T> Live<T>() {
		return all.ToList().Where(g => g.activeInHierarchy).SelectMany(g => g.parts.OfType<T>()).ToList();
	}

	public T GetComponent<T>() { return parts.OfType<T>().FirstOrDefault(); }

	public T AddComponent<T>() where T : Component, new() {
		var c = new T { gameObject = this };
		parts.Add(c);
		var m = c as MonoBehaviour;
		// Awake is sent even on an inactive object here, whereas Unity waits until the object is
		// first activated.
		if(m != null) {
			m.Send("Awake");
			if(activeInHierarchy) m.Send("OnEnable");
		}
		return c;
	}

	/// <summary>
	/// No OnDisable is sent here on deactivation, unlike Unity.
	/// </summary>
	public void SetActive(bool on) {
		bool was = activeInHierarchy;
		activeSelf = on;
		if(!on) foreach(var m in parts.OfType<MonoBehaviour>()) m.co.Clear();
		else if(!was && activeInHierarchy) Enable();
	}

	void Enable() {
		SendMessage("OnEnable");
		foreach(var k in Children()) if(k.activeSelf) k.Enable();
	}

	/// <summary>
	/// A message that no method takes is dropped silently here, whereas Unity's default SendMessage
	/// logs an error for it.
	/// </summary>
	public void SendMessage(string message, object value = null) {
		foreach(var m in parts.OfType<MonoBehaviour>().ToList()) m.Send(message, value);
	}

	public static GameObject FindGameObjectWithTag(string tag) {
		return all.FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);
	}
}

public class Component : Object {
	public GameObject gameObject;
	public Transform transform { get { return gameObject.transform; } }
	public string tag { get { return gameObject.tag; } }
	public Camera camera { get { return GetComponent<Camera>(); } }
	public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
	public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
}

public class MonoBehaviour : Component {
	internal bool started;
	internal List<IEnumerator> co = new();

	internal const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

	internal void Send(string message, object arg = null) {
		var m = GetType().GetMethod(message, Any);
		if(m != null) m.Invoke(this, arg == null ? null : new[] { arg });
	}

	// Runs the coroutine to its first yield, then on by the frames.
	public void StartCoroutine(IEnumerator routine) {
		var r = Run(routine);
		if(r.MoveNext()) co.Add(r);
	}

	static IEnumerator Run(IEnumerator e) {
		while(e.MoveNext()) {
			var w = e.Current as WaitForSeconds;
			float t = w == null ? 0 : w.seconds;
			do {
				yield return null;
				t -= Time.deltaTime;
			} while(t > 0.001f);
		}
	}
}

public class Transform : Component {
	public Transform parent;
	public Vector3 localPosition;
	public Vector3 localScale = new Vector3(1, 1, 1);
	public Vector3 position {
		// Parent scale and rotation are ignored here; Unity's world position applies them.
		get { return parent == null ? localPosition : parent.position + localPosition; }
		set { localPosition = parent == null ? value : value - parent.position; }
	}
	public void Translate(Vector3 v) { position = position + v; }
}

public struct Vector3 {
	public float x, y, z;
	public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
	public static Vector3 up { get { return new Vector3(0, 1, 0); } }
	public static Vector3 left { get { return new Vector3(-1, 0, 0); } }
	public static Vector3 right { get { return new Vector3(1, 0, 0); } }
	public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
	public static Vector3 operator -(Vector3 a, Vector3 b) { return a + b * -1; }
	public static Vector3 operator *(Vector3 a, float f) { return new Vector3(a.x * f, a.y * f, a.z * f); }
	public static Vector3 operator *(float f, Vector3 a) { return a * f; }
}

public static class Random {
	static System.Random r = new();
	public static int Range(int min, int max) { return r.Next(min, max); }
	public static float Range(float min, float max) { return min + (float)r.NextDouble() * (max - min); }
}

public static class Mathf {
	public static float Sin(float f) { return (float)Math.Sin(f); }
	public static float Cos(float f) { return (float)Math.Cos(f); }
	public static float Lerp(float a, float b, float t) { return a + (b - a) * Math.Clamp(t, 0, 1); }
}

public static class Time {
	/// <summary>
	/// Fixed at 1/60 s here; in Unity it is the measured length of the last frame.
	/// </summary>
	public const float deltaTime = 1f / 60;
}

public enum KeyCode { None, Escape, Mouse0 }

public static class Input {
	internal static KeyCode key;
	public static bool GetMouseButtonDown(int button) { return button == 0 && key == KeyCode.Mouse0; }
	public static bool GetKey(KeyCode k) { return key == k; }
}

public static class Application {
	public static int targetFrameRate;
	static bool quit;
	static HashSet<(BoxCollider, BoxCollider)> touching = new();

	public static void Quit() { quit = true; }

	// Not Unity's: runs one frame with the key (or KeyCode.Mouse0, a touch) held; false once Quit was called.
	public static bool RunFrame(KeyCode key) {
		Input.key = key;
		foreach(var m in GameObject.Live<MonoBehaviour>()) {
			if(!m.gameObject.activeInHierarchy) continue;
			if(!m.started) { m.started = true; m.Send("Start"); }
			m.Send("Update");
		}
		foreach(var m in GameObject.Live<MonoBehaviour>())
			foreach(var c in m.co.ToArray()) if(!c.MoveNext()) m.co.Remove(c);
		foreach(var b in GameObject.Live<Rigidbody>()) {
			if(b.useGravity) b.velocity = b.velocity + Physics.gravity * Time.deltaTime;
			b.transform.position = b.transform.position + b.velocity * Time.deltaTime;
		}
		// Any two live overlapping box colliders get trigger messages here, without the Rigidbody
		// or trigger flag Unity needs, and OnTriggerExit is never sent.
		var cs = GameObject.Live<BoxCollider>();
		HashSet<(BoxCollider, BoxCollider)> now = new();
		for(int i = 0; i < cs.Count; i++)
			for(int j = i + 1; j < cs.Count; j++) {
				Vector3 a = cs[i].transform.position, b = cs[j].transform.position;
				if(Math.Abs(a.x - b.x) * 2 >= cs[i].size.x + cs[j].size.x || Math.Abs(a.y - b.y) * 2 >= cs[i].size.y + cs[j].size.y) continue;
				bool enter = !touching.Contains((cs[i], cs[j]));
				now.Add((cs[i], cs[j]));
				Trigger(cs[i], cs[j], enter);
				Trigger(cs[j], cs[i], enter);
			}
		touching = now;
		Input.key = KeyCode.None;
		return !quit;
	}

	static void Trigger(Collider self, Collider other, bool enter) {
		if(!self.gameObject.activeInHierarchy || !other.gameObject.activeInHierarchy) return;
		if(enter) self.gameObject.SendMessage("OnTriggerEnter", other);
		self.gameObject.SendMessage("OnTriggerStay", other);
	}
}

public static class Debug {
	public static void Log(object message) { Console.WriteLine(message); }
}

public class Rigidbody : Component {
	public bool useGravity = true;
	public Vector3 velocity;
}

public class Collider : Component {}

public class BoxCollider : Collider {
	public Vector3 size;
}

public class Camera : Component {}

public class TextMesh : Component {
	public float characterSize;
	public int fontSize;
}

public class AudioClip : Object {}

public class AudioSource : Component {
	public AudioClip clip;
	public float volume = 1;
	public bool loop, isPlaying, playOnAwake;
	public void Play() { isPlaying = true; }
	public void Stop() { isPlaying = false; }
	/// <summary>
	/// Replaces the source's clip here; Unity's PlayOneShot leaves clip unchanged.
	/// </summary>
	public void PlayOneShot(AudioClip c) { clip = c; Play(); }
}

public class WaitForSeconds {
	internal float seconds;
	public WaitForSeconds(float seconds) { this.seconds = seconds; }
}

public static class Physics {
	public static Vector3 gravity;
}

// Keeps the ints in a file outside the source tree ($PLAYERPREFS, else ~/.turkey-prefs), read at start and written on each change, so they survive a restart.
public static class PlayerPrefs {
	static string file = Environment.GetEnvironmentVariable("PLAYERPREFS") ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".turkey-prefs");

	static Dictionary<string, int> ints = File.Exists(file) ? File.ReadAllLines(file).Select(l => l.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1])) : new();

	public static bool HasKey(string key) { return ints.ContainsKey(key); }

	public static int GetInt(string key) {
		int v;
		ints.TryGetValue(key, out v);
		return v;
	}

	public static void SetInt(string key, int value) {
		ints[key] = value;
		File.WriteAllLines(file, ints.Select(p => p.Key + "=" + p.Value));
	}
}

public static class Resources {
	// Finds a file of that name under src/Assets/Resources, copied beside the program; the game loads only sounds.
	public static Object Load(string path) {
		return Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Resources"), path + ".*").Any() ? new AudioClip { name = path } : null;
	}
}
}
