// A plain stand-in for the Unity engine: objects, scripts, messages, input and the player loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {

	public class Object {
		public string name;
		/// <summary>
		/// Only null reads as false here; Unity also treats destroyed objects as false.
		/// </summary>
		public static implicit operator bool(Object obj) => obj != null;
	}

	public class Component : Object {
		public GameObject gameObject;
		public Transform transform => gameObject.transform;
		public T GetComponent<T>() => gameObject.GetComponent<T>();
		public T[] GetComponentsInChildren<T>() =>
			gameObject.GetComponents<T>().Concat(transform.children.SelectMany(child => child.GetComponentsInChildren<T>())).ToArray();
	}

	public class GameObject : Object {
		internal static List<GameObject> all = new List<GameObject>();
		readonly List<Component> components = new List<Component>();
		public Transform transform;
		public bool activeSelf { get; private set; } = true;

		public GameObject(string name) {
			this.name = name;
			all.Add(this);
			transform = AddComponent<Transform>();
		}

		public T AddComponent<T>() where T : Component, new() {
			var component = new T { gameObject = this };
			components.Add(component);
			(component as MonoBehaviour)?.Call("Awake");
			return component;
		}

		public T GetComponent<T>() => GetComponents<T>().FirstOrDefault();
		public T[] GetComponents<T>() => components.OfType<T>().ToArray();
		public void SetActive(bool value) => activeSelf = value;

		string path => (transform.parent ? transform.parent.gameObject.path + "/" : "") + name;

		// A name with '/' is taken as a path through the hierarchy, as Unity takes it.
		public static GameObject Find(string name) => all.FirstOrDefault(obj => obj.activeSelf && ("/" + obj.path).EndsWith("/" + name));

		public void SendMessage(string methodName, object value = null) {
			bool received = false;
			foreach (var script in GetComponents<MonoBehaviour>())
				received |= script.Call(methodName, value);
			if (!received)
				Console.Error.WriteLine("SendMessage " + methodName + " has no receiver!");
		}
	}

	public class MonoBehaviour : Component {
		internal bool started;
		readonly List<(IEnumerator routine, float resumeAt)> coroutines = new List<(IEnumerator, float)>();

		internal bool Call(string methodName, object value = null) {
			var method = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (method == null) return false;
			if (method.Invoke(this, method.GetParameters().Length > 0 ? new[] { value } : null) is IEnumerator routine)
				Resume(routine);
			return true;
		}

		void Resume(IEnumerator routine) {
			if (routine.MoveNext())
				coroutines.Add((routine, Time.time + (routine.Current is WaitForSeconds wait ? wait.seconds : 0)));
		}

		internal void RunCoroutines() {
			foreach (var waiting in coroutines.ToArray())
				if (Time.time >= waiting.resumeAt) {
					coroutines.Remove(waiting);
					Resume(waiting.routine);
				}
		}
	}

	public class WaitForSeconds {
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	/// <summary>Does Unity's part: one call of Frame runs one frame with the given keys held.</summary>
	public static class PlayerLoop {
		public static void Frame(IEnumerable<KeyCode> keys) {
			Input.Hold(keys);
			var active = GameObject.all.Where(obj => obj.activeSelf).ToArray();
			var scripts = active.SelectMany(obj => obj.GetComponents<MonoBehaviour>()).ToArray();
			foreach (var script in scripts.Where(script => !script.started)) {
				script.started = true;
				script.Call("Start");
			}
			// Exactly one FixedUpdate and one physics step run per frame here, unlike Unity, which
			// runs as many as the elapsed time needs.
			Each(scripts, "FixedUpdate");
			foreach (var body in active.SelectMany(obj => obj.GetComponents<Rigidbody>()))
				body.Step();
			Time.time += Time.deltaTime;
			Each(scripts, "Update");
			foreach (var script in scripts)
				script.RunCoroutines();
			Each(scripts, "LateUpdate");
		}

		static void Each(MonoBehaviour[] scripts, string methodName) {
			foreach (var script in scripts)
				script.Call(methodName);
		}

		/// <summary>Empties the scene and sets the clock and the keys back, for tests.</summary>
		public static void Reset() {
			GameObject.all.Clear();
			Time.time = 0;
			Input.Hold(new KeyCode[0]);
		}
	}

	public static class Time {
		public static float time;
		/// <summary>
		/// Fixed here, so every frame advances the clock by 0.02; in Unity it is the measured frame
		/// time.
		/// </summary>
		public static float deltaTime = 0.02f;
		public static float fixedDeltaTime = 0.02f;
	}

	public enum KeyCode { UpArrow, DownArrow, LeftArrow, RightArrow, W, S, A, D, Space, Escape, R, Joystick1Button1, Joystick1Button2 }

	public static class Input {
		public static bool multiTouchEnabled;
		static HashSet<KeyCode> held = new HashSet<KeyCode>(), before = new HashSet<KeyCode>();

		internal static void Hold(IEnumerable<KeyCode> keys) {
			before = held;
			held = new HashSet<KeyCode>(keys);
		}

		public static bool GetKey(KeyCode key) => held.Contains(key);
		public static bool GetKeyDown(KeyCode key) => held.Contains(key) && !before.Contains(key);

		// As Unity's default Input Manager maps the two axes.
		public static float GetAxisRaw(string axisName) => axisName == "Horizontal"
			? Axis(KeyCode.RightArrow, KeyCode.D) - Axis(KeyCode.LeftArrow, KeyCode.A)
			: Axis(KeyCode.UpArrow, KeyCode.W) - Axis(KeyCode.DownArrow, KeyCode.S);

		static float Axis(KeyCode key, KeyCode other) => GetKey(key) || GetKey(other) ? 1 : 0;
	}

	public static class Application {
		public static string loadedLevelName;

		/// <summary>
		/// Only prints the address here; Unity opens it.
		/// </summary>
		public static void OpenURL(string url) => Console.WriteLine("OpenURL " + url);

		// No scene is loaded: scenes are not part of the project.
		public static void LoadLevel(string name) {
			loadedLevelName = name;
			Console.WriteLine("LoadLevel " + name);
		}
	}
}
