// Stand-in for the Unity engine (UnityEngine), which cannot be had here: only the members that the
// game's scripts and the start call, behaving as Unity does for them. StandInPlayer is not Unity
// API: it does the Unity player's part (start the scene, run the clock, print the screen, click).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)]
	public class HideInInspector : Attribute { }

	public struct Vector2
	{
		public float x, y;
		public Vector2 (float x, float y) { this.x = x; this.y = y; }
		public static implicit operator Vector3 (Vector2 v) { return new Vector3(v.x, v.y, 0f); }
	}

	public struct Vector3
	{
		public float x, y, z;
		public Vector3 (float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 operator + (Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator - (Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public override string ToString () {
			return string.Format(CultureInfo.InvariantCulture, "({0:0.##}, {1:0.##}, {2:0.##})", x, y, z);
		}
	}

	public struct Color32
	{
		public byte r, g, b, a;
		public Color32 (byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }
	}

	public class Logger
	{
		public bool logEnabled = true;
	}

	public static class Debug
	{
		public static Logger logger { get; } = new Logger();
		public static void Log (object message) { if (logger.logEnabled) Console.WriteLine(message); }
		public static void LogError (object message) { if (logger.logEnabled) Console.Error.WriteLine(message); }
	}

	public static class Application
	{
		// This is a player, not the editor.
		public static bool isEditor { get { return false; } }
	}

	public static class Random
	{
		static readonly System.Random random = new System.Random();
		public static int Range (int minInclusive, int maxExclusive) {
			return maxExclusive <= minInclusive ? minInclusive : random.Next(minInclusive, maxExclusive);
		}
	}

	public class Object
	{
		public string name;

		/// <summary>Copies a GameObject with its components and children; fields that pointed inside
		/// the original point at the copy's own part.</summary>
		public static T Instantiate<T> (T original) where T : Object {
			GameObject source = original as GameObject ?? ((Component)(object)original).gameObject;
			var copies = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject copy = source.CopyInto(copies, null);
			foreach (Component c in copies.Values.OfType<Component>()) {
				for (Type t = c.GetType(); t != null; t = t.BaseType) {
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
						if (f.GetValue(c) is Object o && copies.TryGetValue(o, out Object mine)) {
							f.SetValue(c, mine);
						}
					}
				}
			}
			return (T)copies[original];
		}

		/// <summary>Takes the object out of the scene.</summary>
		public static void Destroy (Object obj) {
			GameObject go = obj as GameObject ?? (obj as Component)?.gameObject;
			go.transform.SetParent(null);
			Forget(go);
			StandInPlayer.StopInactive();
		}

		static void Forget (GameObject go) {
			StandInPlayer.objects.Remove(go);
			go.destroyed = true;
			foreach (Transform child in go.transform.children) Forget(child.gameObject);
		}
	}

	public class GameObject : Object
	{
		internal List<Component> components = new List<Component>();
		internal bool destroyed;
		bool active = true;
		public Transform transform { get; private set; }

		public GameObject (string name) {
			this.name = name;
			AddComponent<Transform>();
			StandInPlayer.objects.Add(this);
		}

		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy {
			get { return active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		/// <summary>Hiding an object hides its children and stops the coroutines under it.</summary>
		public void SetActive (bool value) {
			active = value;
			if (!value) StandInPlayer.StopInactive();
		}

		public T GetComponent<T> () where T : class {
			return components.OfType<T>().FirstOrDefault();
		}

		/// <summary>A RectTransform takes the place of the object's Transform, as in Unity.</summary>
		public T AddComponent<T> () where T : Component, new() {
			T c = new T();
			c.gameObject = this;
			if (c is Transform t) {
				if (transform != null) {
					components.Remove(transform);
					t.SetParent(transform.parent);
					foreach (Transform child in transform.children.ToList()) child.SetParent(t);
					transform.SetParent(null);
				}
				transform = t;
			}
			components.Add(c);
			return c;
		}

		internal GameObject CopyInto (Dictionary<Object, Object> copies, Transform parent) {
			GameObject copy = (GameObject)MemberwiseClone();
			copies[this] = copy;
			StandInPlayer.objects.Add(copy);
			copy.components = new List<Component>();
			foreach (Component c in components) {
				Component cc = c.Copy();
				cc.gameObject = copy;
				copy.components.Add(cc);
				copies[c] = cc;
			}
			copy.transform = (Transform)copies[transform];
			copy.transform.parent = null;
			copy.transform.SetParent(parent, false);
			foreach (Transform child in transform.children) child.gameObject.CopyInto(copies, copy.transform);
			return copy;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public T GetComponent<T> () where T : class { return gameObject.GetComponent<T>(); }
		internal virtual Component Copy () { return (Component)MemberwiseClone(); }
		/// <summary>What the part shows on the screen, or null.</summary>
		internal virtual string Shows () { return null; }
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class Transform : Component
	{
		internal List<Transform> children = new List<Transform>();
		public Transform parent { get; internal set; }
		public Vector3 localPosition;
		public Vector3 localScale = new Vector3(1f, 1f, 1f);

		public Vector3 position {
			get { return parent == null ? localPosition : parent.position + localPosition; }
			set { localPosition = parent == null ? value : value - parent.position; }
		}

		public void SetParent (Transform newParent) { SetParent(newParent, true); }

		public void SetParent (Transform newParent, bool worldPositionStays) {
			Vector3 world = position;
			parent?.children.Remove(this);
			parent = newParent;
			newParent?.children.Add(this);
			if (worldPositionStays) position = world;
		}

		public void SetSiblingIndex (int index) {
			parent.children.Remove(this);
			parent.children.Insert(Math.Min(index, parent.children.Count), this);
		}

		internal override Component Copy () {
			Transform copy = (Transform)base.Copy();
			copy.children = new List<Transform>();
			return copy;
		}
	}

	public class RectTransform : Transform
	{
		public Vector2 sizeDelta;
	}

	public class Sprite : Object { }

	public class Animator : Behaviour { }

	public class AudioSource : Behaviour
	{
		int played;
		public void Play () { played++; }
		internal override string Shows () { return "played " + played; }
	}

	public class WaitForSeconds
	{
		internal readonly float seconds;
		public WaitForSeconds (float seconds) { this.seconds = seconds; }
	}

	public class MonoBehaviour : Behaviour
	{
		/// <summary>Runs the coroutine up to its first yield; after a WaitForSeconds it goes on when
		/// the clock has moved that far.</summary>
		public void StartCoroutine (IEnumerator routine) {
			if (!gameObject.activeInHierarchy) {
				Debug.LogError("Coroutine couldn't be started because the game object '" + gameObject.name + "' is inactive!");
				return;
			}
			StandInPlayer.Step(new StandInPlayer.Waiting { owner = this, routine = routine });
		}
	}

	/// <summary>The Unity player's part, not Unity API: the scene's objects, the clock, the screen.</summary>
	public static class StandInPlayer
	{
		internal class Waiting
		{
			public MonoBehaviour owner;
			public IEnumerator routine;
			public float wakeAt;
		}

		internal static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<Waiting> waiting = new List<Waiting>();
		public static float time { get; private set; }

		/// <summary>Empties the scene and the clock, so that a new scene can be built.</summary>
		public static void NewScene () {
			objects.Clear();
			waiting.Clear();
			time = 0f;
			Debug.logger.logEnabled = true;
		}

		/// <summary>Calls once the Start of each active MonoBehaviour, private or not.</summary>
		public static void StartScene () {
			foreach (GameObject go in objects.ToList().Where(o => o.activeInHierarchy)) {
				foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().Where(m => m.enabled)) {
					mb.GetType().GetMethod("Start", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(mb, null);
				}
			}
		}

		/// <summary>Moves the clock on until no coroutine waits; afterEachStep, if given, runs each
		/// time a waiting coroutine has gone on.</summary>
		public static void RunClock (Action afterEachStep = null) {
			while (waiting.Count > 0) {
				Waiting next = waiting.OrderBy(w => w.wakeAt).First();
				waiting.Remove(next);
				time = Math.Max(time, next.wakeAt);
				Step(next);
				afterEachStep?.Invoke();
			}
		}

		internal static void Step (Waiting w) {
			// A coroutine that hid its own object stops there.
			if (!w.routine.MoveNext() || !w.owner.gameObject.activeInHierarchy) return;
			w.wakeAt = time + (w.routine.Current is WaitForSeconds wait ? wait.seconds : 0f);
			waiting.Add(w);
		}

		internal static void StopInactive () {
			waiting.RemoveAll(w => !w.owner.gameObject.activeInHierarchy);
		}

		/// <summary>Stands in for a click: it reaches the handlers only while the button is
		/// interactable and active.</summary>
		public static bool Click (UI.Button button) {
			if (!button.interactable || !button.enabled || !button.gameObject.activeInHierarchy) return false;
			button.onClick.Invoke();
			return true;
		}

		/// <summary>Stands in for the renderer: a line for each active object, indented by depth,
		/// with its name, its local position and what its parts show.</summary>
		public static void PrintScreen (TextWriter output) {
			foreach (GameObject go in objects.Where(o => o.transform.parent == null)) Print(output, go.transform, 0);
		}

		static void Print (TextWriter output, Transform t, int depth) {
			if (!t.gameObject.activeSelf) return;
			var parts = t.gameObject.components.Select(c => c.Shows()).Where(s => s != null);
			output.WriteLine(new string(' ', depth * 2) + t.gameObject.name + " " + t.localPosition + " " + string.Join(" ", parts));
			foreach (Transform child in t.children) Print(output, child, depth + 1);
		}
	}
}

namespace UnityEngine.Events
{
	public class UnityEvent
	{
		readonly List<Action> listeners = new List<Action>();
		public void AddListener (Action call) { listeners.Add(call); }
		public void Invoke () { foreach (Action call in listeners.ToList()) call(); }
	}
}
