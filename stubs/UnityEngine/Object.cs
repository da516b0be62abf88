// Stand-in for the Unity engine: objects, components, the transform hierarchy and Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		public virtual string name { get; set; }

		public static Object Instantiate(Object original)
		{
			var map = new Dictionary<object, object>();
			// The original is cast to GameObject, so passing a component throws
			// InvalidCastException in this stub, unlike Unity, which clones the component's whole
			// GameObject and returns the copied component.
			GameObject copy = ((GameObject)original).Copy(map, null);
			foreach (object c in map.Values) {
				if (c is Component comp) {
					Remap(comp, map);
				}
			}
			copy.name = original.name + "(Clone)";
			copy.Enter();
			return copy;
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			var copy = (GameObject)Instantiate(original);
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			return copy;
		}

		// References into the copied hierarchy are pointed at the copies.
		static void Remap(Component comp, Dictionary<object, object> map)
		{
			for (Type t = comp.GetType(); t != typeof(Object); t = t.BaseType) {
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					object v = f.GetValue(comp);
					if (v != null && map.TryGetValue(v, out object m)) {
						f.SetValue(comp, m);
					} else if (v is Events.UnityEvent e) {
						f.SetValue(comp, e.Copy(map));
					}
				}
			}
		}

		// An asset such as a texture holds no memory of the engine's here.
		public static void Destroy(Object obj)
		{
			// Destroying a component does nothing in this stub, unlike Unity, which removes that
			// component from its GameObject.
			if (obj is GameObject go) {
				Engine.Destroyed.Add(go);
			}
		}

		public static Object FindObjectOfType(Type type)
		{
			foreach (GameObject go in Engine.Active()) {
				Component c = go.GetComponent(type);
				if (c != null) {
					return c;
				}
			}
			return null;
		}
	}

	public sealed class GameObject : Object
	{
		internal List<Component> components = new List<Component>();
		bool active = true;

		// A new object is in the scene, as in the engine.
		public GameObject(string name)
		{
			this.name = name;
			AddComponent<Transform>();
			Engine.Scene.Add(this);
		}

		GameObject() { }

		public Transform transform => (Transform)components[0];
		public GameObject gameObject => this;
		public bool activeSelf => active;
		public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		/// <summary>
		/// Only the flag changes here, while Unity also calls OnEnable or OnDisable on the object's
		/// enabled scripts.
		/// </summary>
		public void SetActive(bool value) { active = value; }

		public T AddComponent<T>() where T : Component, new()
		{
			var c = new T { gameObject = this };
			components.Add(c);
			return c;
		}

		public Component GetComponent(Type type) => components.Find(type.IsInstanceOfType);
		public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

		public T[] GetComponentsInChildren<T>()
		{
			var found = new List<T>();
			foreach (GameObject go in transform.Hierarchy()) {
				if (go.activeInHierarchy) {
					found.AddRange(go.components.FindAll(c => c is T).ConvertAll(c => (T)(object)c));
				}
			}
			return found.ToArray();
		}

		/// <summary>
		/// A name with slashes is matched whole in this stub, unlike Unity, which reads it as a
		/// path down the hierarchy.
		/// </summary>
		public static GameObject Find(string name) => Engine.Active().Find(go => go.name == name);

		internal GameObject Copy(Dictionary<object, object> map, Transform parent)
		{
			var copy = new GameObject { name = name, active = active };
			map[this] = copy;
			foreach (Component c in components) {
				Component cc = c.Clone();
				cc.gameObject = copy;
				copy.components.Add(cc);
				map[c] = cc;
			}
			copy.transform.children = new List<Transform>();
			copy.transform.parentTf = parent;
			foreach (Transform child in transform) {
				copy.transform.children.Add(child.gameObject.Copy(map, copy.transform).transform);
			}
			return copy;
		}

		// Puts this object and its children in the scene, or takes them out.
		internal void Enter()
		{
			Engine.Scene.AddRange(transform.Hierarchy());
		}

		internal void Leave()
		{
			foreach (GameObject go in transform.Hierarchy()) {
				Engine.Scene.Remove(go);
			}
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }

		public Transform transform => gameObject.transform;
		public override string name { get => gameObject.name; set => gameObject.name = value; }

		public Component GetComponent(Type type) => gameObject.GetComponent(type);
		public T GetComponent<T>() => gameObject.GetComponent<T>();

		internal virtual Component Clone() => (Component)MemberwiseClone();
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool started;
		internal List<IEnumerator> coroutines = new List<IEnumerator>();

		internal override Component Clone()
		{
			var c = (MonoBehaviour)base.Clone();
			c.started = false;
			c.coroutines = new List<IEnumerator>();
			return c;
		}

		// Runs to its first yield now; each yield waits one frame.
		public void StartCoroutine(string methodName)
		{
			var routine = (IEnumerator)Engine.Call(this, methodName);
			if (routine.MoveNext()) {
				coroutines.Add(routine);
			}
		}
	}

	public class Transform : Component, IEnumerable
	{
		public Vector3 localPosition;
		Quaternion localRot = Quaternion.identity;
		public Vector3 localScale = new Vector3(1, 1, 1);
		internal Transform parentTf;
		internal List<Transform> children = new List<Transform>();

		public Quaternion localRotation { get => localRot; set => localRot = value.Normalised(); }

		public Vector3 position {
			get => parentTf == null ? localPosition : parentTf.TransformPoint(localPosition);
			set => localPosition = parentTf == null ? value : parentTf.InverseTransformPoint(value);
		}

		public Quaternion rotation {
			get => parentTf == null ? localRot : parentTf.rotation * localRot;
			set => localRot = parentTf == null ? value.Normalised() : parentTf.rotation.Inverse() * value.Normalised();
		}

		internal Vector3 lossyScale {
			get {
				Vector3 s = parentTf == null ? new Vector3(1, 1, 1) : parentTf.lossyScale;
				return new Vector3(s.x * localScale.x, s.y * localScale.y, s.z * localScale.z);
			}
		}

		// Setting it keeps the world position.
		public Transform parent { get => parentTf; set => SetParent(value, true); }

		/// <summary>
		/// Only the world position is kept here, while Unity with worldPositionStays also keeps the
		/// world rotation and scale.
		/// </summary>
		public void SetParent(Transform p, bool worldPositionStays)
		{
			Vector3 world = position;
			parentTf?.children.Remove(this);
			parentTf = p;
			p?.children.Add(this);
			if (worldPositionStays) {
				position = world;
			}
		}

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 local = localPosition + localRot * new Vector3(p.x * localScale.x, p.y * localScale.y, p.z * localScale.z);
			return parentTf == null ? local : parentTf.TransformPoint(local);
		}

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 v = localRot.Inverse() * ((parentTf == null ? p : parentTf.InverseTransformPoint(p)) - localPosition);
			return new Vector3(v.x / localScale.x, v.y / localScale.y, v.z / localScale.z);
		}

		public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

		internal List<GameObject> Hierarchy()
		{
			var all = new List<GameObject> { gameObject };
			foreach (Transform child in children) {
				all.AddRange(child.Hierarchy());
			}
			return all;
		}
	}
}
