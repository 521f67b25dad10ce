// Stand-in for the Unity engine, which does not run here: objects, components, transforms, coroutines and their life cycle.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)]
	public class SerializeField : Attribute { }

	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public class HideInInspector : Attribute { }

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
	public class RequireComponent : Attribute {
		public Type m_Type0;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
	}

	[Flags]
	public enum HideFlags {
		HideInHierarchy = 1,
	}

	public class Object
	{
		internal bool m_Destroyed;
		string m_Name = "";

		public virtual string name { get { return m_Name; } set { m_Name = value; } }
		public HideFlags hideFlags { get; set; }

		// A destroyed object equals null, as in Unity.
		public static bool operator ==(Object a, Object b)
		{
			bool aNull = (object)a == null || a.m_Destroyed;
			bool bNull = (object)b == null || b.m_Destroyed;
			if(aNull || bNull) {
				return aNull && bNull;
			}
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return o != null; }
		public override bool Equals(object other) { return other is Object o ? this == o : (other == null && this == null); }
		public override int GetHashCode() { return base.GetHashCode(); }
		/// <summary>
		/// Gives the bare name, where Unity's adds the type in brackets, as in "Cube
		/// (UnityEngine.GameObject)", so logged text differs.
		/// </summary>
		public override string ToString() { return name; }

		public static void Destroy(Object obj) { Engine.QueueDestroy(obj); }

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if(go != null) {
				go.transform.root.gameObject.m_Scene = SceneManager.DontDestroyScene;
			}
		}

		public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
		public static Object Instantiate(Object original)
		{
			GameObject template = original as GameObject ?? (original as Component)?.gameObject;
			if(template == null || template.m_PrefabBuilder == null) {
				throw new NotSupportedException("Instantiate takes a prefab loaded through Resources: " + original);
			}
			// The clone comes from a fresh run of the builder, so changes made to the loaded
			// prefab at run time are not carried over; Unity copies the original's current state
			// and can clone scene objects too.
			GameObject copy = Engine.Build(template.m_PrefabBuilder, SceneManager.ActiveSceneData);
			copy.name = template.name + "(Clone)";
			if(original is Component c) {
				return copy.GetComponent(c.GetType());
			}
			return copy;
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			foreach(T t in FindAll<T>()) {
				return t;
			}
			return null;
		}
		public static T[] FindObjectsOfType<T>() where T : Object { return FindAll<T>().ToArray(); }

		static List<T> FindAll<T>() where T : Object
		{
			var result = new List<T>();
			foreach(GameObject go in Engine.Objects) {
				if(!go.activeInHierarchy) {
					continue;
				}
				if(go is T g) {
					result.Add(g);
				}
				foreach(Component c in go.m_Components) {
					if(c is T t && (!(c is Behaviour b) || b.enabled)) {
						result.Add(t);
					}
				}
			}
			return result;
		}

		// Every live component of type T on an object that is active in the loaded scenes.
		internal static IEnumerable<T> Live<T>() where T : Component
		{
			foreach(GameObject go in Engine.Objects.ToArray()) {
				if(!go.activeInHierarchy) {
					continue;
				}
				foreach(Component c in go.m_Components.ToArray()) {
					if(c is T t && !c.m_Destroyed) {
						yield return t;
					}
				}
			}
		}
	}

	public sealed class GameObject : Object
	{
		internal List<Component> m_Components = new List<Component>();
		internal SceneData m_Scene;
		internal Func<GameObject> m_PrefabBuilder;
		bool m_ActiveSelf = true;

		public string tag { get; set; } = "Untagged";
		public int layer { get; set; }

		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			m_Components.Add(new Transform { m_GameObject = this });
			Engine.Register(this);
			foreach(Type t in components) {
				AddComponent(t);
			}
		}

		public Transform transform { get { return (Transform)m_Components[0]; } }
		public Scene scene { get { return new Scene(transform.root.gameObject.m_Scene); } }

		public bool activeSelf { get { return m_ActiveSelf; } }
		public bool activeInHierarchy {
			get {
				if(m_Destroyed || !m_ActiveSelf) {
					return false;
				}
				Transform parent = transform.parent;
				if(parent != null) {
					return parent.gameObject.activeInHierarchy;
				}
				return m_Scene != null && m_Scene.m_Loaded;
			}
		}

		public void SetActive(bool value)
		{
			if(m_ActiveSelf == value) {
				return;
			}
			m_ActiveSelf = value;
			Engine.RefreshActivation(this);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			foreach(RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true)) {
				if(req.m_Type0 != null && GetComponent(req.m_Type0) == null) {
					AddComponent(req.m_Type0);
				}
			}
			var c = (Component)Activator.CreateInstance(type, true);
			c.m_GameObject = this;
			if(c is Transform t) {
				transform.ReplaceWith(t);
			} else {
				m_Components.Add(c);
			}
			Engine.Created(c);
			return c;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type type)
		{
			foreach(Component c in m_Components) {
				if(type.IsInstanceOfType(c) && !c.m_Destroyed) {
					return c;
				}
			}
			return null;
		}
		public T[] GetComponents<T>()
		{
			var list = new List<T>();
			foreach(Component c in m_Components) {
				if(c is T t && !c.m_Destroyed) {
					list.Add(t);
				}
			}
			return list.ToArray();
		}

		public T GetComponentInChildren<T>(bool includeInactive = false)
		{
			T[] all = GetComponentsInChildren<T>(includeInactive);
			return all.Length > 0 ? all[0] : default(T);
		}
		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			var list = new List<T>();
			CollectChildren(transform, includeInactive, list);
			return list.ToArray();
		}
		static void CollectChildren<T>(Transform t, bool includeInactive, List<T> list)
		{
			if(!includeInactive && !t.gameObject.activeInHierarchy) {
				return;
			}
			list.AddRange(t.gameObject.GetComponents<T>());
			foreach(Transform child in t.m_Children) {
				CollectChildren(child, includeInactive, list);
			}
		}
		public T GetComponentInParent<T>()
		{
			for(Transform t = transform; t != null; t = t.parent) {
				if(!t.gameObject.activeInHierarchy) {
					continue;
				}
				T c = t.gameObject.GetComponent<T>();
				if(c != null) {
					return c;
				}
			}
			return default(T);
		}

		public static GameObject Find(string path)
		{
			bool fromRoot = path.StartsWith("/");
			string[] parts = path.TrimStart('/').Split('/');
			foreach(GameObject go in Engine.Objects) {
				if(go.activeInHierarchy && Matches(go.transform, parts, fromRoot)) {
					return go;
				}
			}
			return null;
		}
		static bool Matches(Transform t, string[] parts, bool fromRoot)
		{
			for(int i = parts.Length - 1; i >= 0; --i) {
				if(t == null || t.name != parts[i]) {
					return false;
				}
				t = t.parent;
			}
			return !fromRoot || t == null;
		}

		public static GameObject FindGameObjectWithTag(string tag)
		{
			// An undefined tag gives null here, and an empty array from FindGameObjectsWithTag,
			// where Unity throws.
			GameObject[] all = FindGameObjectsWithTag(tag);
			return all.Length > 0 ? all[0] : null;
		}
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			var list = new List<GameObject>();
			foreach(GameObject go in Engine.Objects) {
				if(go.activeInHierarchy && go.tag == tag) {
					list.Add(go);
				}
			}
			return list.ToArray();
		}

		// Sends an engine message (collision, trigger, animation event) to the enabled behaviours of an active object.
		internal void Send(string method, object arg)
		{
			if(!activeInHierarchy) {
				return;
			}
			foreach(Component c in m_Components.ToArray()) {
				if(c is MonoBehaviour mb && mb.enabled && !mb.m_Destroyed) {
					Engine.Call(mb, method, arg);
				}
			}
		}
	}

	public class Component : Object
	{
		internal GameObject m_GameObject;
		internal bool m_Awoken;
		internal bool m_EnableSent;
		internal bool m_Started;

		public GameObject gameObject { get { return m_GameObject; } }
		public Transform transform { get { return m_GameObject.transform; } }
		public string tag { get { return m_GameObject.tag; } }
		/// <summary>
		/// Only the getter is overridden, so setting a component's name stores it on the component,
		/// where this getter never reads it; in Unity it renames the GameObject.
		/// </summary>
		public override string name { get { return m_GameObject.name; } }

		public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
		public Component GetComponent(Type type) { return m_GameObject.GetComponent(type); }
		public T GetComponentInChildren<T>(bool includeInactive = false) { return m_GameObject.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return m_GameObject.GetComponentInParent<T>(); }
		public bool CompareTag(string t) { return m_GameObject.tag == t; }

		internal virtual void EngineTick(float dt) { }
		internal virtual void EngineEnable() { }
	}

	public class Behaviour : Component
	{
		bool m_Enabled = true;
		public bool enabled {
			get { return m_Enabled; }
			set {
				if(m_Enabled == value) {
					return;
				}
				m_Enabled = value;
				Engine.RefreshComponent(this);
			}
		}
	}

	public class YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction {
		internal float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}
	public sealed class Coroutine : YieldInstruction {
		internal MonoBehaviour m_Owner;
		internal IEnumerator m_Routine;
		internal float m_WakeTime;
		internal int m_YieldFrame;
		internal bool m_Done;
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			var co = new Coroutine { m_Owner = this, m_Routine = routine };
			Engine.Coroutines.Add(co);
			// On an inactive object the routine is marked done without running and with no
			// message; Unity logs an error instead.
			Engine.Step(co);
			return co;
		}
	}

	public class Transform : Component
	{
		internal Transform m_Parent;
		internal List<Transform> m_Children = new List<Transform>();
		Vector3 m_LocalPosition = Vector3.zero;
		Quaternion m_LocalRotation = Quaternion.identity;
		Vector3 m_LocalScale = Vector3.one;

		public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }
		public Quaternion localRotation { get { return m_LocalRotation; } set { m_LocalRotation = value; } }
		public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }

		public Vector3 position {
			get { return m_Parent == null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition); }
			set { m_LocalPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
		}
		public Quaternion rotation {
			get { return m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
			set { m_LocalRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value.x, value.y, value.z); } }
		public Vector3 lossyScale { get { return m_Parent == null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale); } }

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 local = m_LocalPosition + m_LocalRotation * Vector3.Scale(m_LocalScale, p);
			return m_Parent == null ? local : m_Parent.TransformPoint(local);
		}
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 local = (m_Parent == null ? p : m_Parent.InverseTransformPoint(p)) - m_LocalPosition;
			local = Quaternion.Inverse(m_LocalRotation) * local;
			return new Vector3(Div(local.x, m_LocalScale.x), Div(local.y, m_LocalScale.y), Div(local.z, m_LocalScale.z));
		}
		static float Div(float a, float b) { return b == 0f ? 0f : a / b; }

		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}

		public Transform parent { get { return m_Parent; } }
		public Transform root { get { Transform t = this; while(t.m_Parent != null) { t = t.m_Parent; } return t; } }
		public int childCount { get { return m_Children.Count; } }
		public Transform GetChild(int index) { return m_Children[index]; }

		public void SetParent(Transform newParent) { SetParent(newParent, true); }
		public void SetParent(Transform newParent, bool worldPositionStays)
		{
			Vector3 pos = position;
			Quaternion rot = rotation;
			Vector3 scale = lossyScale;
			if(m_Parent != null) {
				m_Parent.m_Children.Remove(this);
			}
			m_Parent = newParent;
			if(newParent != null) {
				newParent.m_Children.Add(this);
				gameObject.m_Scene = newParent.root.gameObject.m_Scene;
			}
			if(worldPositionStays) {
				position = pos;
				rotation = rot;
				Vector3 ps = newParent == null ? Vector3.one : newParent.lossyScale;
				m_LocalScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
			}
			Engine.RefreshActivation(gameObject);
		}

		public Transform Find(string path)
		{
			Transform t = this;
			foreach(string part in path.Split('/')) {
				Transform next = null;
				foreach(Transform child in t.m_Children) {
					if(child.name == part) {
						next = child;
						break;
					}
				}
				if(next == null) {
					return null;
				}
				t = next;
			}
			return t;
		}
		public Transform FindChild(string path) { return Find(path); }

		// Takes the place of this transform on its object (a RectTransform replacing the plain one).
		internal void ReplaceWith(Transform t)
		{
			t.m_LocalPosition = m_LocalPosition;
			t.m_LocalRotation = m_LocalRotation;
			t.m_LocalScale = m_LocalScale;
			t.m_Parent = m_Parent;
			t.m_Children = m_Children;
			if(m_Parent != null) {
				m_Parent.m_Children[m_Parent.m_Children.IndexOf(this)] = t;
			}
			foreach(Transform child in m_Children) {
				child.m_Parent = t;
			}
			gameObject.m_Components[0] = t;
		}
	}

	public class RectTransform : Transform
	{
		public Vector2 anchoredPosition {
			// Just the local x and y; Unity measures this from the anchor reference point rather
			// than the parent's pivot, so the two differ wherever those points differ.
			get { return new Vector2(localPosition.x, localPosition.y); }
			set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
		}
		/// <summary>
		/// Only stored; nothing here sizes the rect from it, unlike Unity.
		/// </summary>
		public Vector2 sizeDelta { get; set; }
	}

	// The engine's bookkeeping: every object, the build in progress, activation, messages, coroutines and destroys.
	internal static class Engine
	{
		internal static List<GameObject> Objects = new List<GameObject>();
		internal static List<Coroutine> Coroutines = new List<Coroutine>();
		static List<Object> s_DestroyQueue = new List<Object>();
		static List<Component> s_Pending;
		static SceneData s_BuildScene;
		static bool s_MakingTemplate;
		static Dictionary<(Type, string), MethodInfo> s_Methods = new Dictionary<(Type, string), MethodInfo>();

		internal static void Register(GameObject go)
		{
			if(s_MakingTemplate) {
				return;
			}
			go.m_Scene = s_BuildScene ?? SceneManager.ActiveSceneData;
			Objects.Add(go);
		}

		// Runs a scene or prefab builder; Awake and OnEnable of what it made come after it returns.
		internal static GameObject Build(Func<GameObject> build, SceneData scene)
		{
			List<Component> outerPending = s_Pending;
			SceneData outerScene = s_BuildScene;
			s_Pending = new List<Component>();
			s_BuildScene = scene;
			GameObject root;
			List<Component> made;
			try {
				root = build();
			} finally {
				made = s_Pending;
				s_Pending = outerPending;
				s_BuildScene = outerScene;
			}
			foreach(Component c in made) {
				RefreshComponent(c);
			}
			return root;
		}

		internal static GameObject MakeTemplate(string name)
		{
			s_MakingTemplate = true;
			try {
				return new GameObject(name);
			} finally {
				s_MakingTemplate = false;
			}
		}

		internal static void Created(Component c)
		{
			if(s_Pending != null) {
				s_Pending.Add(c);
			} else {
				RefreshComponent(c);
			}
		}

		internal static void RefreshActivation(GameObject go)
		{
			foreach(Component c in go.m_Components.ToArray()) {
				if(s_Pending == null || !s_Pending.Contains(c)) {
					RefreshComponent(c);
				}
			}
			foreach(Transform child in go.transform.m_Children.ToArray()) {
				RefreshActivation(child.gameObject);
			}
		}

		// Awake once the object is active, then OnEnable / OnDisable as it turns active and enabled or not.
		internal static void RefreshComponent(Component c)
		{
			if(c.m_Destroyed) {
				return;
			}
			bool active = c.gameObject.activeInHierarchy;
			if(active && !c.m_Awoken) {
				c.m_Awoken = true;
				if(c is MonoBehaviour) {
					Call(c, "Awake", null);
				}
			}
			if(c.m_Destroyed) {
				return;
			}
			bool on = c.gameObject.activeInHierarchy && (!(c is Behaviour b) || b.enabled);
			if(on && !c.m_EnableSent) {
				c.m_EnableSent = true;
				if(c is MonoBehaviour) {
					Call(c, "OnEnable", null);
				}
				c.EngineEnable();
			} else if(!on && c.m_EnableSent) {
				c.m_EnableSent = false;
				if(c is MonoBehaviour) {
					Call(c, "OnDisable", null);
				}
			}
		}

		internal static void Call(Component target, string method, object arg)
		{
			Type type = target.GetType();
			MethodInfo mi;
			if(!s_Methods.TryGetValue((type, method), out mi)) {
				foreach(MemberInfo m in Host.Members(type, method)) {
					if(m is MethodInfo found && found.GetParameters().Length <= 1) {
						mi = found;
						break;
					}
				}
				s_Methods[(type, method)] = mi;
			}
			if(mi == null) {
				return;
			}
			object[] args = mi.GetParameters().Length == 0 ? null : new object[] { arg };
			try {
				object ret = mi.Invoke(target, args);
				if(ret is IEnumerator routine && target is MonoBehaviour mb) {
					mb.StartCoroutine(routine);
				}
			} catch(TargetInvocationException e) {
				// As in Unity, a script's exception is logged and the frame goes on.
				Debug.LogError(e.InnerException);
			}
		}

		// Runs a coroutine to its next yield.
		internal static void Step(Coroutine co)
		{
			if(co.m_Done || co.m_Owner == null || !co.m_Owner.gameObject.activeInHierarchy) {
				co.m_Done = true;
				return;
			}
			bool more;
			try {
				more = co.m_Routine.MoveNext();
			} catch(Exception e) {
				Debug.LogError(e);
				more = false;
			}
			if(!more) {
				co.m_Done = true;
				return;
			}
			co.m_YieldFrame = Time.frameCount;
			// Any other yielded value, a Coroutine included, resumes on the next frame, while
			// Unity waits for a yielded Coroutine to finish.
			co.m_WakeTime = co.m_Routine.Current is WaitForSeconds w ? Time.time + w.m_Seconds : Time.time;
		}

		internal static void RunCoroutines()
		{
			foreach(Coroutine co in Coroutines.ToArray()) {
				// A yield resumes on a later frame, once its wait has passed.
				if(!co.m_Done && co.m_YieldFrame < Time.frameCount && co.m_WakeTime < Time.time + Time.deltaTime * 0.5f) {
					Step(co);
				}
			}
			Coroutines.RemoveAll(c => c.m_Done);
		}

		internal static void QueueDestroy(Object obj)
		{
			if((object)obj != null && !s_DestroyQueue.Contains(obj)) {
				s_DestroyQueue.Add(obj);
			}
		}

		internal static void FlushDestroys()
		{
			while(s_DestroyQueue.Count > 0) {
				Object obj = s_DestroyQueue[0];
				s_DestroyQueue.RemoveAt(0);
				DestroyNow(obj);
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if((object)obj == null || obj.m_Destroyed) {
				return;
			}
			if(obj is GameObject go) {
				foreach(Transform child in go.transform.m_Children.ToArray()) {
					DestroyNow(child.gameObject);
				}
				foreach(Component c in go.m_Components.ToArray()) {
					DestroyComponent(c);
				}
				if(go.transform.m_Parent != null) {
					go.transform.m_Parent.m_Children.Remove(go.transform);
				}
				go.m_Destroyed = true;
				Objects.Remove(go);
			} else if(obj is Component comp && !(comp is Transform)) {
				DestroyComponent(comp);
				comp.gameObject.m_Components.Remove(comp);
			} else if(!(obj is Component)) {
				obj.m_Destroyed = true;
			}
		}

		static void DestroyComponent(Component c)
		{
			if(c.m_EnableSent) {
				c.m_EnableSent = false;
				if(c is MonoBehaviour) {
					Call(c, "OnDisable", null);
				}
			}
			if(c.m_Awoken && c is MonoBehaviour) {
				Call(c, "OnDestroy", null);
			}
			c.m_Destroyed = true;
		}

		// Everything at once, for a fresh world (tests).
		internal static void Clear()
		{
			foreach(GameObject go in Objects.ToArray()) {
				if(go.transform.m_Parent == null) {
					DestroyNow(go);
				}
			}
			Objects.Clear();
			Coroutines.Clear();
			s_DestroyQueue.Clear();
		}
	}
}
