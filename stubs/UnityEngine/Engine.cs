// A stand-in for the Unity engine (not Unity itself): objects, components, transforms and the camera,
// with only the members that src/ and example/ call. Nothing is drawn.
using System.Collections.Generic;
using System.Reflection;
namespace UnityEngine {
	public class Object {
		public string name;

		// Clones the object with all its components; fields that referred to components of the original
		// now refer to the clone's, as Unity does.
		public static T Instantiate<T>(T original) where T : Object {
			GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
			GameObject clone = new GameObject(source.name + "(Clone)");
			clone.activeSelf = source.activeSelf;
			clone.components.Clear();
			foreach (Component component in source.components) {
				Component copy = (Component)component.MemberwiseClone();
				copy.gameObject = clone;
				clone.components.Add(copy);
			}
			foreach (Component copy in clone.components) {
				for (System.Type type = copy.GetType(); type != null; type = type.BaseType) {
					foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
						if (field.GetValue(copy) is Component target && target.gameObject == source) {
							field.SetValue(copy, clone.components[source.components.IndexOf(target)]);
						}
					}
				}
			}
			if (original is GameObject) return (T)(Object)clone;
			return (T)(Object)clone.components[source.components.IndexOf((Component)(Object)original)];
		}
	}

	public class GameObject : Object {
		// The scene: every object made or cloned, in order; the host runs the frames over it.
		public static List<GameObject> all = new List<GameObject>();
		internal List<Component> components = new List<Component>();
		public bool activeSelf { get; internal set; } = true;

		public GameObject(string name) {
			this.name = name;
			AddComponent<Transform>();
			all.Add(this);
		}

		public Transform transform { get { return GetComponent<Transform>(); } }

		public T AddComponent<T>() where T : Component, new() {
			T component = new T();
			component.gameObject = this;
			if (component is Transform) components.Remove(transform);
			components.Add(component);
			return component;
		}

		public T GetComponent<T>() {
			foreach (Component component in components) {
				if (component is T found) return found;
			}
			return default(T);
		}

		public void SetActive(bool value) {
			activeSelf = value;
		}

		// Calls the named method, public or not, on each component that has it (behaviours only while enabled).
		public void SendMessage(string methodName, object value = null) {
			foreach (Component component in components.ToArray()) {
				if (component is Behaviour behaviour && !behaviour.enabled) continue;
				MethodInfo method = component.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				if (method != null) method.Invoke(component, method.GetParameters().Length == 0 ? null : new[] { value });
			}
		}
	}

	public class Component : Object {
		public GameObject gameObject;
		public Transform transform { get { return gameObject.transform; } }
		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
	}

	public class Behaviour : Component {
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour {
	}

	public class Transform : Component {
		private Vector3 localPosition;
		public Vector3 localScale = new Vector3(1, 1, 1);
		public Transform parent { get; private set; }

		public Vector3 position {
			get { return parent == null ? localPosition : parent.position + localPosition; }
			set { localPosition = parent == null ? value : value - parent.position; }
		}

		public void SetParent(Transform newParent) {
			Vector3 world = position;
			parent = newParent;
			position = world;
		}
	}

	// An orthographic camera looking along +z.
	public class Camera : Behaviour {
		public static Camera main;
		public float orthographicSize = 5;

		public Vector3 ScreenToWorldPoint(Vector3 point) {
			Vector3 center = transform.position;
			float aspect = (float)Screen.width / Screen.height;
			return new Vector3(center.x + (point.x / Screen.width * 2 - 1) * orthographicSize * aspect,
				center.y + (point.y / Screen.height * 2 - 1) * orthographicSize, center.z + point.z);
		}

		public Ray ScreenPointToRay(Vector3 point) {
			return new Ray(ScreenToWorldPoint(new Vector3(point.x, point.y, 0)), new Vector3(0, 0, 1));
		}
	}

	public class Sprite : Object {
	}

	public class SpriteRenderer : Component {
		public Sprite sprite;
		public Color color = Color.white;
	}

	public class ParticleSystem : Component {
		public bool isPlaying;
		public void Play() {
			isPlaying = true;
		}
	}
}
