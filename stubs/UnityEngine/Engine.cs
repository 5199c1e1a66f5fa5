// Stand-in for UnityEngine (the Unity 4 engine, which cannot run here): rendering, sound, physics, input and the application.
// Nothing is drawn or played: what would be seen or heard is printed through Player.Print.
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine {
	public class Renderer : Component {
		public bool enabled = true;
		public Material material = new Material();

		internal override Component Clone() {
			Renderer copy = (Renderer)MemberwiseClone();
			copy.material = new Material(material);
			return copy;
		}
	}

	public class Material : Object {
		public Texture mainTexture;
		public Color color = new Color(1f, 1f, 1f, 1f);

		public Material() {
		}

		public Material(Material source) {
			name = source.name;
			mainTexture = source.mainTexture;
			color = source.color;
		}
	}

	public class Texture : Object {
	}

	public class Texture2D : Texture {
	}

	public class TextMesh : Component {
		public string text = "";
	}

	public class AudioClip : Object {
	}

	public class AudioSource : Behaviour {
		public AudioClip clip;

		public void Play() {
			Player.Print("audio plays: " + clip.name);
		}

		public void Stop() {
			Player.Print("audio stops: " + clip.name);
		}

		public static void PlayClipAtPoint(AudioClip clip, Vector3 position) {
			Player.Print("sound: " + clip.name);
		}
	}

	public class Light : Behaviour {
		public float intensity = 1f;
	}

	// The camera looks along +z: a screen point's x and y are world x and y.
	public class Camera : Behaviour {
		public static Camera main {
			get {
				GameObject go = GameObject.FindGameObjectWithTag("MainCamera");
				return go == null ? null : go.GetComponent<Camera>();
			}
		}

		public Ray ScreenPointToRay(Vector3 position) {
			return new Ray { origin = new Vector3(position.x, position.y, transform.position.z) };
		}
	}

	public class Collider : Component {
	}

	public class BoxCollider : Collider {
	}

	public struct Ray {
		public Vector3 origin;
	}

	public struct RaycastHit {
		public Transform transform;
	}

	public static class Physics {
		// Hits the nearest active collider whose x/y extent (position +- localScale/2) holds the ray.
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance) {
			hitInfo = new RaycastHit();
			float nearest = distance;
			foreach(GameObject go in Player.Objects.Where(o => o.activeInHierarchy && o.GetComponent<Collider>() != null)) {
				Vector3 p = go.transform.position;
				Vector3 size = go.transform.localScale;
				float d = p.z - ray.origin.z;
				if(d >= 0f && d <= nearest && Math.Abs(ray.origin.x - p.x) <= size.x / 2f && Math.Abs(ray.origin.y - p.y) <= size.y / 2f) {
					nearest = d;
					hitInfo.transform = go.transform;
				}
			}
			return hitInfo.transform != null;
		}
	}

	public enum KeyCode { Escape, Menu }

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public enum RuntimePlatform { LinuxPlayer, Android, IPhonePlayer, WP8Player }

	public struct Touch {
		public TouchPhase phase;
		public Vector2 position;
	}

	// Fed by the host (Player.Mouse, Player.Key) for one frame at a time; there is no touch screen here.
	public static class Input {
		internal static Vector3 s_mousePosition;
		internal static bool s_bMouseDown;
		internal static bool s_bMouseUp;
		internal static KeyCode? s_key;

		public static Vector3 mousePosition { get { return s_mousePosition; } }
		public static int touchCount { get { return 0; } }

		public static bool GetMouseButtonDown(int button) {
			return button == 0 && s_bMouseDown;
		}

		public static bool GetMouseButtonUp(int button) {
			return button == 0 && s_bMouseUp;
		}

		public static bool GetKeyDown(KeyCode key) {
			return s_key == key;
		}

		public static Touch GetTouch(int index) {
			throw new IndexOutOfRangeException("no touch screen here");
		}
	}

	public static class Application {
		// A desktop platform, so the scripts take their mouse path.
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
		public static string loadedLevelName { get; internal set; }
		public static string persistentDataPath { get; set; } = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "RadialFlow");

		// The level is loaded at the end of the frame.
		public static void LoadLevel(string name) {
			Player.s_levelToLoad = name;
		}

		public static void Quit() {
			foreach(MonoBehaviour behaviour in Player.Behaviours().Where(b => b.m_bAwake)) behaviour.Call("OnApplicationQuit");
			Player.Quitting = true;
			Player.Print("application quits");
		}

		public static void OpenURL(string url) {
			Player.Print("open URL: " + url);
		}
	}

	public static class Debug {
		public static void Log(object message) {
			Player.Print("log: " + message);
		}
	}

	public enum TouchScreenKeyboardType { Default }

	// The on-screen keyboard: the host types into the open one (Player.Type).
	public class TouchScreenKeyboard {
		public string text;
		public bool done;

		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType) {
			Player.Print("keyboard opens: " + text);
			Player.s_keyboard = new TouchScreenKeyboard { text = text };
			return Player.s_keyboard;
		}
	}

	public class WaitForSeconds {
		internal float m_seconds;

		public WaitForSeconds(float seconds) {
			m_seconds = seconds;
		}
	}

	public class Coroutine {
	}

	// Reads file: addresses only (there is no network here); a coroutine that yields it goes on a frame later.
	public class WWW {
		private byte[] m_bytes;
		private string m_path;
		public string error;

		public WWW(string url) {
			try {
				Uri uri = new Uri(url);
				if(!uri.IsFile) throw new IOException("only file: addresses can be read here");
				m_path = uri.LocalPath;
				m_bytes = File.ReadAllBytes(m_path);
			}
			catch(Exception e) {
				error = e.Message;
			}
		}

		public string text { get { return m_bytes == null ? "" : Encoding.UTF8.GetString(m_bytes); } }
		public Texture2D texture { get { return m_bytes == null ? null : new Texture2D { name = Path.GetFileName(m_path) }; } }
	}
}
