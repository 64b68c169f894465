// Stand-in for the Unity engine's object model (not Unity's code): GameObjects, components and the
// messages Unity sends them, written from what this project calls so that its scripts run without Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public class Object {
		string objectName;
		internal bool destroyed;

		public virtual string name {
			get { return objectName; }
			set { objectName = value; }
		}

		public static implicit operator bool(Object o) {
			return !ReferenceEquals(o, null) && !o.destroyed;
		}

		public static bool operator ==(Object a, Object b) {
			if (!a || !b) {
				return !a && !b;
			}
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) {
			return !(a == b);
		}

		public override bool Equals(object other) {
			return base.Equals(other);
		}

		public override int GetHashCode() {
			return base.GetHashCode();
		}

		// as in Unity, the object goes at the end of the frame
		public static void Destroy(Object o) {
			if (o) {
				Engine.doomed.Add(o);
			}
		}

		internal virtual void DestroyNow() {
			destroyed = true;
		}

		public static T Instantiate<T>(T original) where T : Object {
			return (T)Instantiate((Object)original);
		}

		public static Object Instantiate(Object original) {
			return original.Copy();
		}

		/// <summary>
		/// In this stub, Instantiate of a component gives a shallow copy on the same GameObject
		/// that is not in its components list; Unity clones the whole GameObject and returns the
		/// copy's matching component.
		/// </summary>
		internal virtual Object Copy() {
			return (Object)MemberwiseClone();
		}

		public static T FindObjectOfType<T>() where T : Object {
			return FindObjectsOfType<T>().FirstOrDefault();
		}

		public static T[] FindObjectsOfType<T>() where T : Object {
			return GameObject.all.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();
		}
	}

	public sealed class GameObject : Object {
		internal static readonly List<GameObject> all = new List<GameObject>();
		internal readonly List<Component> components = new List<Component>();
		internal bool prefab;
		bool active = true;

		public GameObject(string name, params Type[] components) {
			this.name = name;
			all.Add(this);
			transform = (Transform)Attach(typeof(Transform));
			foreach (Type type in components) {
				AddComponent(type);
			}
		}

		public Transform transform { get; private set; }

		public GameObject gameObject {
			get { return this; }
		}

		public bool activeSelf {
			get { return active; }
		}

		public bool activeInHierarchy {
			get { return active && !prefab && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value) {
			bool was = activeInHierarchy;
			active = value;
			Engine.ActivationChanged(this, was);
		}

		public T AddComponent<T>() where T : Component {
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type type) {
			foreach (RequireComponent required in type.GetCustomAttributes(typeof(RequireComponent), true)) {
				if (GetComponent(required.type) == null) {
					AddComponent(required.type);
				}
			}
			Component c = Attach(type);
			if (activeInHierarchy) {
				Engine.Wake(c);
			}
			return c;
		}

		internal Component Attach(Type type) {
			Component c = (Component)Activator.CreateInstance(type, true);
			c.gameObject = this;
			components.Add(c);
			return c;
		}

		public T GetComponent<T>() {
			return components.OfType<T>().FirstOrDefault();
		}

		public Component GetComponent(Type type) {
			return components.FirstOrDefault(c => type.IsInstanceOfType(c));
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false) {
			List<T> found = new List<T>();
			CollectInChildren(found, includeInactive);
			return found.ToArray();
		}

		void CollectInChildren<T>(List<T> found, bool includeInactive) {
			if (!includeInactive && !activeInHierarchy) {
				return;
			}
			found.AddRange(components.OfType<T>());
			foreach (Transform child in transform.children.ToList()) {
				child.gameObject.CollectInChildren(found, includeInactive);
			}
		}

		/// <summary>
		/// No OnDestroy is sent here, either to the object or to any component, though Unity sends
		/// it to every script being destroyed.
		/// </summary>
		internal override void DestroyNow() {
			if (activeInHierarchy) {
				Engine.Deactivate(this);
			}
			foreach (Transform child in transform.children.ToList()) {
				child.gameObject.DestroyNow();
			}
			transform.SetParentDirect(null);
			all.Remove(this);
			foreach (Component c in components) {
				c.destroyed = true;
			}
			destroyed = true;
		}

		internal override Object Copy() {
			Dictionary<object, object> map = new Dictionary<object, object>();
			GameObject clone = CopyTree(map, null);
			clone.name = name + "(Clone)";
			foreach (KeyValuePair<object, object> pair in map.ToList()) {
				if (pair.Key is Component && !(pair.Key is Transform)) {
					Engine.CopyFields(pair.Key, pair.Value, map);
				}
			}
			Engine.ActivationChanged(clone, false);
			return clone;
		}

		GameObject CopyTree(Dictionary<object, object> map, Transform parent) {
			GameObject clone = new GameObject(name);
			clone.active = active;
			clone.transform.SetParentDirect(parent);
			clone.transform.localPosition = transform.localPosition;
			map[this] = clone;
			map[transform] = clone.transform;
			foreach (Component c in components) {
				if (!(c is Transform)) {
					map[c] = clone.Attach(c.GetType());
				}
			}
			foreach (Transform child in transform.children) {
				child.gameObject.CopyTree(map, clone.transform);
			}
			return clone;
		}
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }

		public Transform transform {
			get { return gameObject.transform; }
		}

		public override string name {
			get { return gameObject.name; }
			set { gameObject.name = value; }
		}

		public T GetComponent<T>() {
			return gameObject.GetComponent<T>();
		}

		/// <summary>
		/// Only OnDisable is sent; Unity also sends OnDestroy.
		/// </summary>
		internal override void DestroyNow() {
			if (this is Behaviour && ((Behaviour)this).enabled && gameObject.activeInHierarchy) {
				Engine.Send(this, "OnDisable");
			}
			gameObject.components.Remove(this);
			destroyed = true;
		}
	}

	public class Transform : Component, IEnumerable {
		Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform>();

		public Vector3 localPosition { get; set; }

		public Vector3 position {
			// Positions add only the parents' offsets; unlike Unity, a parent's rotation and scale
			// do not apply, as this stub has none.
			get { return parentTransform == null ? localPosition : parentTransform.position + localPosition; }
			set { localPosition = parentTransform == null ? value : value - parentTransform.position; }
		}

		public Transform parent {
			get { return parentTransform; }
			set {
				Vector3 world = position;
				bool was = gameObject.activeInHierarchy;
				SetParentDirect(value);
				position = world;
				Engine.ActivationChanged(gameObject, was);
			}
		}

		internal void SetParentDirect(Transform value) {
			if (parentTransform != null) {
				parentTransform.children.Remove(this);
			}
			parentTransform = value;
			if (value != null) {
				value.children.Add(this);
			}
		}

		public IEnumerator GetEnumerator() {
			return children.ToList().GetEnumerator();
		}
	}

	public class Behaviour : Component {
		bool isEnabled = true;
		internal bool awoken;

		public bool enabled {
			get { return isEnabled; }
			set {
				if (value == isEnabled) {
					return;
				}
				isEnabled = value;
				if (awoken && gameObject.activeInHierarchy) {
					Engine.Send(this, value ? "OnEnable" : "OnDisable");
				}
			}
		}
	}

	public class MonoBehaviour : Behaviour {
		internal bool started;

		public Coroutine StartCoroutine(IEnumerator routine) {
			Coroutine c = new Coroutine(this, routine);
			Engine.coroutines.Add(c);
			c.Advance();
			return c;
		}

		public void StopAllCoroutines() {
			foreach (Coroutine c in Engine.coroutines.Where(c => c.owner == this)) {
				c.done = true;
			}
		}
	}

	public sealed class Coroutine {
		internal readonly MonoBehaviour owner;
		readonly IEnumerator routine;
		object wait;
		int yieldFrame;
		float yieldTime;
		internal bool done;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine) {
			this.owner = owner;
			this.routine = routine;
		}

		internal bool Ready {
			get {
				if (wait is WaitForSeconds) {
					return Time.time >= yieldTime + ((WaitForSeconds)wait).seconds;
				}
				// Any other yielded value, a Coroutine included, waits one frame in this stub;
				// Unity waits for a yielded Coroutine to finish.
				return wait is WaitForEndOfFrame || Time.frameCount > yieldFrame;
			}
		}

		internal void Advance() {
			if (!routine.MoveNext()) {
				done = true;
				return;
			}
			wait = routine.Current;
			yieldFrame = Time.frameCount;
			yieldTime = Time.time;
		}
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute {
		public readonly Type type;

		public RequireComponent(Type type) {
			this.type = type;
		}
	}

	// Not Unity's: how the stand-in sends messages, copies objects and runs frames.
	static class Engine {
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<Object> doomed = new List<Object>();
		static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

		internal static void Send(Component target, string message) {
			if (!(target is MonoBehaviour)) {
				return;
			}
			MethodInfo method;
			if (!messages.TryGetValue((target.GetType(), message), out method)) {
				for (Type t = target.GetType(); method == null && t != typeof(MonoBehaviour); t = t.BaseType) {
					method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				}
				messages[(target.GetType(), message)] = method;
			}
			if (method != null) {
				try {
					method.Invoke(target, null);
				}
				catch (TargetInvocationException e) {
					// The exception is rethrown and ends the frame in this stub; Unity logs an
					// exception thrown from a message and goes on with the other scripts.
					System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
				}
			}
		}

		internal static void Wake(Component c) {
			Behaviour b = c as Behaviour;
			if (b == null || c.destroyed) {
				return;
			}
			if (!b.awoken) {
				b.awoken = true;
				Send(b, "Awake");
			}
			if (b.enabled && !c.destroyed && c.gameObject.activeInHierarchy) {
				Send(b, "OnEnable");
			}
		}

		internal static void ActivationChanged(GameObject go, bool was) {
			if (was == go.activeInHierarchy) {
				return;
			}
			if (was) {
				Deactivate(go);
			}
			else {
				Activate(go);
			}
		}

		static void Activate(GameObject go) {
			if (!go.activeSelf) {
				return;
			}
			foreach (Component c in go.components.ToList()) {
				Wake(c);
			}
			foreach (Transform child in go.transform.children.ToList()) {
				Activate(child.gameObject);
			}
		}

		internal static void Deactivate(GameObject go) {
			if (!go.activeSelf) {
				return;
			}
			foreach (Component c in go.components.ToList()) {
				Behaviour b = c as Behaviour;
				if (b != null && b.awoken && b.enabled) {
					Send(b, "OnDisable");
				}
			}
			foreach (Transform child in go.transform.children.ToList()) {
				Deactivate(child.gameObject);
			}
		}

		// copies what Unity serializes: public fields, with references into the copied tree pointed at the copies
		internal static void CopyFields(object source, object target, Dictionary<object, object> map) {
			if (source is Behaviour) {
				((Behaviour)target).enabled = ((Behaviour)source).enabled;
			}
			// Private fields marked SerializeField are not copied in this stub, though Unity
			// copies them.
			foreach (FieldInfo f in source.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public)) {
				if (!f.IsInitOnly && Serialized(f.FieldType)) {
					f.SetValue(target, CopyValue(f.GetValue(source), map));
				}
			}
		}

		static bool Serialized(Type t) {
			return !typeof(Delegate).IsAssignableFrom(t) && (!t.IsGenericType || t.GetGenericTypeDefinition() == typeof(List<>));
		}

		static object CopyValue(object value, Dictionary<object, object> map) {
			object mapped;
			if (value == null || value.GetType().IsValueType || value is string) {
				return value;
			}
			if (map.TryGetValue(value, out mapped)) {
				return mapped;
			}
			if (value is Object) {
				return value;
			}
			if (value is Array) {
				Array source = (Array)value;
				Array array = Array.CreateInstance(source.GetType().GetElementType(), source.Length);
				for (int i = 0; i < source.Length; i++) {
					array.SetValue(CopyValue(source.GetValue(i), map), i);
				}
				return array;
			}
			if (value is IList) {
				IList list = (IList)Activator.CreateInstance(value.GetType());
				foreach (object item in (IList)value) {
					list.Add(CopyValue(item, map));
				}
				return list;
			}
			if (Attribute.IsDefined(value.GetType(), typeof(SerializableAttribute))) {
				object copy = Activator.CreateInstance(value.GetType(), true);
				map[value] = copy;
				CopyFields(value, copy, map);
				return copy;
			}
			return value;
		}

		internal static IEnumerable<MonoBehaviour> Live() {
			return GameObject.all.ToList().SelectMany(g => g.components.OfType<MonoBehaviour>().ToList());
		}

		internal static bool Running(MonoBehaviour b) {
			return !b.destroyed && b.enabled && b.awoken && b.gameObject.activeInHierarchy;
		}
	}
}
