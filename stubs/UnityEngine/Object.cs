// Stand-in for the Unity engine, not the engine: objects, components, transforms and the frame step that
// the host calls in the engine's place. It has no physics and draws nothing.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public class Object {
	public string name;
	internal bool destroyed;

	public static implicit operator bool(Object o) => o is not null && !o.destroyed;
	public static bool operator ==(Object a, Object b) => ReferenceEquals(a ? a : null, b ? b : null);
	public static bool operator !=(Object a, Object b) => !(a == b);

	/// <summary>
	/// Includes components on inactive objects, unlike Unity's FindObjectsOfType, which skips them
	/// by default.
	/// </summary>
	public static T[] FindObjectsOfType<T>() where T : Component => GameObject.all.SelectMany(g => g.components).OfType<T>().ToArray();

	// Copies the GameObject with its components and children; a copied component starts again. Plain: a
	// component's fields are copied as they are, so an array is shared with the original's.
	public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
		GameObject copy = Copy(original as GameObject ?? ((Component)original).gameObject, null);
		copy.name += "(Clone)";
		copy.transform.localPosition = position;
		copy.transform.localRotation = rotation;
		return original is GameObject ? copy : copy.GetComponent(original.GetType());
	}

	static GameObject Copy(GameObject g, Transform parent) {
		GameObject c = new GameObject(g.name) { tag = g.tag, active = g.active };
		c.transform.parent = parent;
		c.transform.localPosition = g.transform.localPosition;
		c.transform.localRotation = g.transform.localRotation;
		foreach (Component k in g.components.Skip(1)) {
			Component n = (Component)k.MemberwiseClone();
			n.gameObject = c;
			if (n is MonoBehaviour b) b.started = false;
			c.components.Add(n);
		}
		foreach (Transform t in g.transform.children) Copy(t.gameObject, c.transform);
		return c;
	}

	// Destroys a GameObject with its components and children at once.
	public static void Destroy(Object o) {
		// Only a GameObject can be passed here: a component makes this cast throw, whereas Unity's
		// Destroy removes just that component. Unity also waits until the end of the frame.
		GameObject g = (GameObject)o;
		g.transform.parent = null;
		Remove(g);
	}

	static void Remove(GameObject g) {
		GameObject.all.Remove(g);
		g.destroyed = true;
		foreach (Component k in g.components) k.destroyed = true;
		foreach (Transform t in g.transform.children) Remove(t.gameObject);
	}
}

public class GameObject : Object {
	internal static List<GameObject> all = new();
	internal List<Component> components = new();
	internal bool active = true;
	public string tag = "Untagged";
	public Transform transform;

	public GameObject(string name) {
		this.name = name;
		transform = AddComponent<Transform>();
		all.Add(this);
	}

	public static GameObject Find(string name) => all.Find(g => g.name == name && g.activeInHierarchy);
	public void SetActive(bool value) => active = value;
	public bool activeSelf => active;
	public bool activeInHierarchy => active && (!transform.parent || transform.parent.gameObject.activeInHierarchy);
	public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault();
	public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);

	public T AddComponent<T>() where T : Component, new() {
		T c = new T { gameObject = this };
		// As from a scene: public arrays and [Serializable] fields get an empty value.
		foreach (FieldInfo f in typeof(T).GetFields()) {
			Type t = f.FieldType;
			if (f.GetValue(c) == null && t != typeof(string) && (t.IsArray || t.IsDefined(typeof(SerializableAttribute), false) && !t.IsSubclassOf(typeof(Object))))
				f.SetValue(c, t.IsArray ? Array.CreateInstance(t.GetElementType(), 0) : Activator.CreateInstance(t));
		}
		components.Add(c);
		return c;
	}
}

public class Component : Object {
	public GameObject gameObject { get; internal set; }
	public Transform transform => gameObject.transform;
	public string tag => gameObject.tag;
	public Rigidbody rigidbody => GetComponent<Rigidbody>();
	public Renderer renderer => GetComponent<Renderer>();
	public AudioSource audio => GetComponent<AudioSource>();
	public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
}

public class Behaviour : Component {
	public bool enabled = true;
}

public class MonoBehaviour : Behaviour {
	internal bool started;
	public void Invoke(string methodName, float time) => Engine.invokes.Add((this, methodName, Time.time + time));
}

public class Transform : Component {
	Transform _parent;
	internal List<Transform> children = new();
	public Vector3 localPosition;
	public Quaternion localRotation = Quaternion.identity;

	public Transform parent {
		get => _parent;
		set { _parent?.children.Remove(this); _parent = value; value?.children.Add(this); }
	}
	public Transform root => parent ? parent.root : this;
	public int childCount => children.Count;
	public Transform GetChild(int index) => children[index];
	/// <summary>
	/// Matches only a direct child by its exact name; Unity also accepts a slash-separated path.
	/// </summary>
	public Transform FindChild(string name) => children.Find(c => c.gameObject.name == name);
	public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }
	public Vector3 up => TransformDirection(Vector3.up);
	public Vector3 position {
		get => parent ? parent.TransformPoint(localPosition) : localPosition;
		set => localPosition = parent ? parent.InverseTransformPoint(value) : value;
	}
	public Vector3 TransformDirection(Vector3 d) => parent ? parent.TransformDirection(localRotation * d) : localRotation * d;
	public Vector3 TransformPoint(Vector3 p) => parent ? parent.TransformPoint(localPosition + localRotation * p) : localPosition + localRotation * p;
	Vector3 InverseTransformPoint(Vector3 p) => Quaternion.Inverse(localRotation) * ((parent ? parent.InverseTransformPoint(p) : p) - localPosition);
	public void Rotate(Vector3 eulers) => localRotation = localRotation * Quaternion.Euler(eulers);
}

// The engine's frame, for the host to call: Start once before a component's first Update, then Update,
// the Invokes that are due and OnGUI, for enabled components of active objects.
public static class Engine {
	internal static List<(MonoBehaviour target, string method, float time)> invokes = new();

	public static void Frame(float deltaTime = 0.02f) {
		Time.deltaTime = deltaTime;
		Time.time += deltaTime;
		foreach (MonoBehaviour b in Live()) if (!b.started) { b.started = true; Call(b, "Start"); }
		foreach (MonoBehaviour b in Live()) if (b.started) Call(b, "Update");
		foreach (var i in invokes.Where(i => i.time <= Time.time).ToList()) {
			invokes.Remove(i);
			if (i.target) Call(i.target, i.method);
		}
		GUI.drawn.Clear();
		foreach (MonoBehaviour b in Live()) Call(b, "OnGUI");
		Input.keys_up.Clear();
		Input.mouse_down = false;
	}

	// Loads an empty scene: no objects, time 0, nothing pending.
	public static void Reset() {
		GameObject.all.Clear();
		invokes.Clear();
		Time.time = 0;
	}

	static IEnumerable<MonoBehaviour> Live() => Object.FindObjectsOfType<MonoBehaviour>().Where(b => b && b.enabled && b.gameObject.activeInHierarchy);
	static void Call(MonoBehaviour b, string method) => b.GetType().GetMethod(method, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)?.Invoke(b, null);
}
