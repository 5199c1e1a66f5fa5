// Stand-in for UnityEngine (the Unity 4 engine, which cannot run here): scene objects, their components and scripts.
// Plain: only the members that the game's scripts call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public class Object {
		internal bool m_bDestroyed;
		public virtual string name { get; set; }

		/// <summary>
		/// Only this conversion treats a destroyed object as false; unlike Unity, == is not
		/// overloaded, so a destroyed object is not == null here.
		/// </summary>
		public static implicit operator bool(Object obj) {
			return (object)obj != null && !obj.m_bDestroyed;
		}

		// Copies a prefab with its children and components; references to objects inside it point at their copies.
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
			Dictionary<Object, Object> copies = new Dictionary<Object, Object>();
			// Only a GameObject can be copied here, and the copy keeps the original name, unlike
			// Unity, which accepts any Object and appends (Clone).
			GameObject copy = ((GameObject)original).Copy(null, copies);
			foreach(Object c in copies.Values) {
				if(c is Component) ((Component)c).PointAt(copies);
			}
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			return copy;
		}

		/// <summary>
		/// A component passed here fails its cast when the delay ends, unlike Unity, which destroys
		/// just that component.
		/// </summary>
		public static void Destroy(Object obj, float t = 0f) {
			Player.Later(t, null, () => Player.Destroy((GameObject)obj), 0);
		}

		public static void DestroyObject(Object obj, float t = 0f) {
			Destroy(obj, t);
		}

		public static void DontDestroyOnLoad(Object target) {
			((GameObject)target).m_bKeepOnLoad = true;
		}

		public static Object FindObjectOfType(Type type) {
			return Player.Objects.Where(go => go.activeInHierarchy).SelectMany(go => go.m_components).FirstOrDefault(type.IsInstanceOfType);
		}
	}

	public class GameObject : Object {
		public string tag = "Untagged";
		public Transform transform;
		internal List<Component> m_components = new List<Component>();
		internal bool m_bActive = true;
		internal bool m_bKeepOnLoad;

		public GameObject(string name) {
			this.name = name;
			transform = AddComponent<Transform>();
			Player.Objects.Add(this);
		}

		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public bool activeInHierarchy { get { return m_bActive && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

		public void SetActive(bool value) {
			// Activating calls no OnEnable here, unlike Unity.
			if(!value) Player.Disable(this);
			m_bActive = value;
		}

		public T GetComponent<T>() where T : Component {
			return m_components.OfType<T>().FirstOrDefault();
		}

		public Component GetComponent(string type) {
			return m_components.FirstOrDefault(c => c.GetType().Name == type);
		}

		public T AddComponent<T>() where T : Component, new() {
			T component = new T();
			component.gameObject = this;
			m_components.Add(component);
			return component;
		}

		/// <summary>
		/// A method no script has is silently skipped, unlike Unity's default, which logs an error.
		/// </summary>
		public void SendMessage(string methodName) {
			foreach(MonoBehaviour behaviour in m_components.OfType<MonoBehaviour>().ToList()) behaviour.Call(methodName);
		}

		/// <summary>
		/// An undefined tag just finds nothing here, unlike Unity, which throws.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag) {
			return FindGameObjectsWithTag(tag).FirstOrDefault();
		}

		public static GameObject[] FindGameObjectsWithTag(string tag) {
			return Player.Objects.Where(go => go.tag == tag && go.activeInHierarchy).ToArray();
		}

		internal GameObject Copy(Transform parent, Dictionary<Object, Object> copies) {
			GameObject copy = new GameObject(name);
			copy.tag = tag;
			copy.m_bActive = m_bActive;
			copy.transform.m_position = transform.m_position;
			copy.transform.rotation = transform.rotation;
			copy.transform.localScale = transform.localScale;
			copy.transform.parent = parent;
			copies[this] = copy;
			copies[transform] = copy.transform;
			foreach(Component c in m_components.Where(c => c != transform)) {
				Component k = c.Clone();
				k.gameObject = copy;
				copy.m_components.Add(k);
				copies[c] = k;
			}
			foreach(Transform child in transform.m_children) child.gameObject.Copy(copy.transform, copies);
			return copy;
		}
	}

	public class Component : Object {
		public GameObject gameObject;
		public Transform transform { get { return gameObject.transform; } }
		public string tag { get { return gameObject.tag; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
		public Renderer renderer { get { return gameObject.renderer; } }
		public AudioSource audio { get { return gameObject.audio; } }

		public T GetComponent<T>() where T : Component {
			return gameObject.GetComponent<T>();
		}

		public Component GetComponent(string type) {
			return gameObject.GetComponent(type);
		}

		internal virtual Component Clone() {
			return (Component)MemberwiseClone();
		}

		internal void PointAt(Dictionary<Object, Object> copies) {
			foreach(FieldInfo field in GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)) {
				object value = field.GetValue(this);
				Object[] array = value as Object[];
				if(array != null) {
					array = (Object[])array.Clone();
					for(int i = 0; i < array.Length; i++) array[i] = Copied(array[i], copies);
					field.SetValue(this, array);
				}
				else if(value is Object) field.SetValue(this, Copied((Object)value, copies));
			}
		}

		static Object Copied(Object original, Dictionary<Object, Object> copies) {
			Object copy;
			return (object)original != null && copies.TryGetValue(original, out copy) ? copy : original;
		}
	}

	public class Transform : Component {
		internal Vector3 m_position;
		internal List<Transform> m_children = new List<Transform>();
		private Transform m_parent;
		public Quaternion rotation = Quaternion.identity;
		public Vector3 localScale = new Vector3(1f, 1f, 1f);

		// Moving an object moves its children with it.
		public Vector3 position {
			get { return m_position; }
			set {
				Vector3 delta = value - m_position;
				m_position = value;
				foreach(Transform child in m_children) child.position = child.position + delta;
			}
		}

		public Transform parent {
			get { return m_parent; }
			set {
				if(m_parent != null) m_parent.m_children.Remove(this);
				m_parent = value;
				if(value != null) value.m_children.Add(this);
			}
		}
	}

	public class Behaviour : Component {
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour {
		internal bool m_bAwake;
		internal bool m_bStarted;

		// Runs to the first yield at once; the rest runs in the frames to come, while the object lives.
		public Coroutine StartCoroutine(IEnumerator routine) {
			Player.Step(this, routine);
			return new Coroutine();
		}

		public void Invoke(string methodName, float time) {
			Player.Later(time, this, () => Call(methodName), 1);
		}

		// The engine calls a script's messages by name, public or not; an exception is printed, as Unity logs it.
		internal void Call(string methodName) {
			MethodInfo method = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			if(method != null) Player.Try(() => method.Invoke(this, null));
		}
	}
}
