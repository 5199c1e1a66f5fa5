// Stand-in for the Unity player around the scripts (this stand-in's own host-side API, used by the example and the tests):
// the live objects, one frame at a time, the input of that frame, typing, and the hook that builds a scene when a level loads.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public static class Player {
		public static readonly List<GameObject> Objects = new List<GameObject>();
		public static Action<string> BuildScene;
		public static Action<string> Print = Console.WriteLine;
		public static bool Quitting;

		internal static int s_frame;
		internal static string s_levelToLoad;
		internal static TouchScreenKeyboard s_keyboard;
		private static List<Timed> s_timed = new List<Timed>();

		private class Timed {
			public float m_due;
			public int m_frame;
			public MonoBehaviour m_owner;
			public Action m_action;
		}

		// A new start: nothing lives, time is zero, the prefs are read again from their file.
		public static void Reset() {
			Objects.Clear();
			s_timed.Clear();
			s_frame = 0;
			s_levelToLoad = null;
			s_keyboard = null;
			Quitting = false;
			Chartboost.CBBinding.s_cached.Clear();
			Chartboost.CBManager.didCacheInterstitialEvent = null;
			Chartboost.CBManager.didCloseInterstitialEvent = null;
			PreviewLabs.PlayerPrefs.s_folder = null;
		}

		// Keeps a built object (and its children) out of the scene, as a prefab to instantiate.
		public static GameObject Prefab(GameObject root) {
			foreach(GameObject go in Tree(root)) Objects.Remove(go);
			return root;
		}

		public static void Mouse(Vector3 position, bool bDown) {
			Input.s_mousePosition = position;
			Input.s_bMouseDown = bDown;
			Input.s_bMouseUp = !bDown;
			Frame();
		}

		public static void Key(KeyCode key) {
			Input.s_key = key;
			Frame();
		}

		// Types into the open on-screen keyboard and closes it; false when none is open.
		public static bool Type(string text) {
			if(s_keyboard == null) return false;
			s_keyboard.text = text;
			s_keyboard.done = true;
			s_keyboard = null;
			return true;
		}

		// One frame: Awake and Start of new scripts, Update, then coroutines, Invokes and destroys that are due, then a level load.
		public static void Frame() {
			s_frame++;
			List<MonoBehaviour> live = Behaviours().ToList();
			foreach(MonoBehaviour b in live.Where(b => !b.m_bAwake)) {
				b.m_bAwake = true;
				b.Call("Awake");
			}
			foreach(MonoBehaviour b in live.Where(b => !b.m_bStarted)) {
				b.m_bStarted = true;
				b.Call("Start");
			}
			foreach(MonoBehaviour b in live) {
				if(b.enabled && b.gameObject.activeInHierarchy && !b.gameObject.m_bDestroyed) b.Call("Update");
			}
			List<Timed> due = s_timed.FindAll(t => t.m_frame <= s_frame && t.m_due <= Time.time + 0.0001f);
			s_timed.RemoveAll(due.Contains);
			foreach(Timed t in due) {
				if(t.m_owner == null || !t.m_owner.gameObject.m_bDestroyed) Try(t.m_action);
			}
			if(s_levelToLoad != null) {
				string level = s_levelToLoad;
				s_levelToLoad = null;
				foreach(GameObject go in Objects.Where(o => o.transform.parent == null && !o.m_bKeepOnLoad).ToList()) Destroy(go);
				Application.loadedLevelName = level;
				Print("level loaded: " + level);
				BuildScene(level);
			}
			Input.s_bMouseDown = false;
			Input.s_bMouseUp = false;
			Input.s_key = null;
		}

		internal static IEnumerable<MonoBehaviour> Behaviours() {
			return Objects.Where(go => go.activeInHierarchy).SelectMany(go => go.m_components.OfType<MonoBehaviour>()).Where(b => b.enabled);
		}

		internal static IEnumerable<GameObject> Tree(GameObject root) {
			return new[] { root }.Concat(root.transform.m_children.ToList().SelectMany(child => Tree(child.gameObject)));
		}

		internal static void Later(float delay, MonoBehaviour owner, Action action, int frames) {
			s_timed.Add(new Timed { m_due = Time.time + delay, m_frame = s_frame + frames, m_owner = owner, m_action = action });
		}

		internal static void Step(MonoBehaviour owner, IEnumerator routine) {
			bool bMore = false;
			Try(() => bMore = routine.MoveNext());
			if(bMore) {
				WaitForSeconds wait = routine.Current as WaitForSeconds;
				Later(wait == null ? 0f : wait.m_seconds, owner, () => Step(owner, routine), 1);
			}
		}

		internal static void Disable(GameObject go) {
			if(!go.activeInHierarchy) return;
			foreach(MonoBehaviour b in Tree(go).Where(o => o.activeInHierarchy).SelectMany(o => o.m_components.OfType<MonoBehaviour>())) {
				if(b.m_bAwake && b.enabled) b.Call("OnDisable");
			}
		}

		internal static void Destroy(GameObject go) {
			if(go.m_bDestroyed) return;
			Disable(go);
			go.transform.parent = null;
			foreach(GameObject o in Tree(go)) {
				o.m_bDestroyed = true;
				Objects.Remove(o);
			}
		}

		internal static void Try(Action action) {
			try {
				action();
			}
			catch(Exception e) {
				Print("exception: " + (e is TargetInvocationException ? e.InnerException : e));
			}
		}
	}
}
