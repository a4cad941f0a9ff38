/*
 * Stand-in for the Unity engine's object model (UnityEngine.Object, GameObject, Component,
 * Behaviour, MonoBehaviour, Transform). Not Unity: a plain replacement that runs the game's own
 * MonoBehaviours in Unity's order (Awake and OnEnable on AddComponent or activation, Start before
 * the first Update, OnDisable and OnDestroy on deactivation and destruction), finds objects by name,
 * path and tag, and delivers SendMessage, SendMessageUpwards and BroadcastMessage by reflection.
 * The frame loop that drives it is UnityEngine.Host.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum SendMessageOptions
    {
        RequireReceiver,
        DontRequireReceiver
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    public class UnassignedReferenceException : Exception
    {
        public UnassignedReferenceException(string message) : base(message)
        {
        }
    }

    public class Object
    {
        internal bool m_Destroyed;
        private string m_Name = string.Empty;

        public virtual string name
        {
            get { return m_Name; }
            set { m_Name = value ?? string.Empty; }
        }

        static bool IsDead(Object o)
        {
            return (object)o == null || o.m_Destroyed;
        }

        public static implicit operator bool(Object o)
        {
            return !IsDead(o);
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aDead = IsDead(a), bDead = IsDead(b);
            if (aDead || bDead)
                return aDead && bDead;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            if (other == null)
                return IsDead(this);
            Object o = other as Object;
            return (object)o != null && this == o;
        }

        public override int GetHashCode()
        {
            return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        }

        public override string ToString()
        {
            return name + " (" + GetType().Name + ")";
        }

        internal Object CloneRaw()
        {
            return (Object)MemberwiseClone();
        }

        public static Object Instantiate(Object original)
        {
            if (IsDead(original))
                throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject go = original as GameObject;
            if (go != null)
                return GameObject.CloneHierarchy(go);
            Component c = original as Component;
            if (c != null)
                return GameObject.CloneHierarchy(c.gameObject).GetComponent(c.GetType());
            Object copy = original.CloneRaw();
            copy.name = original.name + "(Clone)";
            return copy;
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            Object copy = Instantiate(original);
            Transform t = copy is GameObject ? ((GameObject)copy).transform : copy is Component ? ((Component)copy).transform : null;
            if (t != null)
            {
                t.position = position;
                t.rotation = rotation;
            }
            return copy;
        }

        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        public static void Destroy(Object obj, float delay)
        {
            if (IsDead(obj))
                return;
            Host.ScheduleDestroy(obj, Time.time + delay);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (IsDead(obj))
                return;
            Host.DestroyNow(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target is Component ? ((Component)target).gameObject : null);
            if (go != null)
                go.transform.root.gameObject.m_KeepOnLoad = true;
        }

        /// <summary>
        /// Unlike Unity, which can also return a GameObject for this call, this stub looks only at
        /// components, so asking for GameObject always gives null.
        /// </summary>
        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (GameObject go in GameObject.s_Scene.ToArray())
            {
                if (!go.activeInHierarchy)
                    continue;
                foreach (Component c in go.m_Components)
                    if (c is T)
                        return (T)(Object)c;
            }
            return null;
        }
    }

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> s_Scene = new List<GameObject>();

        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true;
        internal bool m_IsAsset;
        internal bool m_KeepOnLoad;
        internal bool m_WasActive;
        private readonly Transform m_Transform;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, !Host.CreatingAsset)
        {
        }

        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (Type t in components)
                AddComponent(t);
        }

        private GameObject(string name, bool inScene)
        {
            this.name = name;
            m_IsAsset = !inScene;
            m_Transform = new Transform();
            m_Transform.m_GameObject = this;
            m_Components.Add(m_Transform);
            if (inScene)
                s_Scene.Add(this);
        }

        /// <summary>
        /// Any string is accepted as a tag in this stub, unlike Unity, whose tag setter throws for
        /// a tag that is not defined in the tag manager.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        /// <summary>
        /// No range check is made here, unlike Unity, which logs an error and ignores a layer
        /// outside 0 to 31.
        /// </summary>
        public int layer { get; set; }

        public Transform transform
        {
            get { return m_Transform; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public bool activeSelf
        {
            get { return m_ActiveSelf; }
        }

        public bool activeInHierarchy
        {
            get
            {
                if (m_Destroyed || m_IsAsset || !m_ActiveSelf)
                    return false;
                Transform parent = m_Transform.parent;
                return parent == null || parent.gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value)
                return;
            bool before = activeInHierarchy;
            m_ActiveSelf = value;
            bool after = activeInHierarchy;
            if (before != after)
                Host.HierarchyActivationChanged(this, after);
        }

        // ---- components ----

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            if (type == typeof(Transform))
                return m_Transform;
            // A type that does not derive from Component makes the cast throw InvalidCastException
            // in this stub, unlike Unity, which logs an error and returns null.
            Component c = (Component)Activator.CreateInstance(type, true);
            c.m_GameObject = this;
            m_Components.Add(c);
            if (activeInHierarchy)
                Host.ComponentAdded(c);
            return c;
        }

        public T GetComponent<T>() where T : class
        {
            foreach (Component c in m_Components)
                if (c is T && !c.m_Destroyed)
                    return c as T;
            return null;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components)
                if (type.IsInstanceOfType(c) && !c.m_Destroyed)
                    return c;
            return null;
        }

        public Component GetComponent(string type)
        {
            foreach (Component c in m_Components)
                if (c.GetType().Name == type && !c.m_Destroyed)
                    return c;
            return null;
        }

        public T[] GetComponents<T>() where T : class
        {
            return m_Components.Where(c => c is T && !c.m_Destroyed).Cast<T>().ToArray();
        }

        public T GetComponentInChildren<T>() where T : class
        {
            T[] all = GetComponentsInChildren<T>();
            return all.Length > 0 ? all[0] : null;
        }

        public T[] GetComponentsInChildren<T>() where T : class
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive) where T : class
        {
            List<T> found = new List<T>();
            CollectInChildren(this, includeInactive, found);
            return found.ToArray();
        }

        static void CollectInChildren<T>(GameObject go, bool includeInactive, List<T> found) where T : class
        {
            if (!includeInactive && !go.activeInHierarchy)
                return;
            foreach (Component c in go.m_Components)
                if (c is T && !c.m_Destroyed)
                    found.Add(c as T);
            foreach (Transform child in go.m_Transform.m_Children)
                CollectInChildren(child.gameObject, includeInactive, found);
        }

        // ---- Unity 4 component shortcuts ----

        public Animation animation { get { return GetComponent<Animation>(); } }
        public AudioSource audio { get { return GetComponent<AudioSource>(); } }
        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }
        public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }

        // ---- messages ----

        public void SendMessage(string methodName)
        {
            SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, object value)
        {
            SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            SendMessage(methodName, null, options);
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = Deliver(methodName, value);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public void SendMessageUpwards(string methodName)
        {
            SendMessageUpwards(methodName, null, SendMessageOptions.RequireReceiver);
        }

        public void SendMessageUpwards(string methodName, object value)
        {
            SendMessageUpwards(methodName, value, SendMessageOptions.RequireReceiver);
        }

        public void SendMessageUpwards(string methodName, SendMessageOptions options)
        {
            SendMessageUpwards(methodName, null, options);
        }

        public void SendMessageUpwards(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            for (Transform t = m_Transform; t != null; t = t.parent)
                received |= t.gameObject.Deliver(methodName, value);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public void BroadcastMessage(string methodName)
        {
            BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver);
        }

        public void BroadcastMessage(string methodName, object value)
        {
            BroadcastMessage(methodName, value, SendMessageOptions.RequireReceiver);
        }

        public void BroadcastMessage(string methodName, SendMessageOptions options)
        {
            BroadcastMessage(methodName, null, options);
        }

        public void BroadcastMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = Broadcast(this, methodName, value);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
        }

        static bool Broadcast(GameObject go, string methodName, object value)
        {
            bool received = go.Deliver(methodName, value);
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
                received |= Broadcast(child.gameObject, methodName, value);
            return received;
        }

        /// <summary>Calls the method on every script of this object; inactive objects receive nothing.</summary>
        internal bool Deliver(string methodName, object value)
        {
            if (!activeInHierarchy)
                return false;
            bool received = false;
            foreach (Component c in m_Components.ToArray())
            {
                if (!(c is MonoBehaviour) || c.m_Destroyed)
                    continue;
                MethodInfo method = Messages.Find(c.GetType(), methodName, value);
                if (method == null)
                    continue;
                received = true;
                Host.Invoke(c, method, value);
            }
            return received;
        }

        // ---- finding ----

        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                bool rooted = name.StartsWith("/");
                string[] parts = name.Trim('/').Split('/');
                foreach (GameObject go in s_Scene)
                {
                    if (go.name != parts[0] || (rooted && go.m_Transform.parent != null))
                        continue;
                    Transform t = parts.Length == 1 ? go.m_Transform : go.m_Transform.Find(string.Join("/", parts, 1, parts.Length - 1));
                    if (t != null && t.gameObject.activeInHierarchy)
                        return t.gameObject;
                }
                return null;
            }
            foreach (GameObject go in s_Scene)
                if (go.name == name && go.activeInHierarchy)
                    return go;
            return null;
        }

        /// <summary>
        /// A tag that is not defined gives null in this stub, unlike Unity, which throws.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (GameObject go in s_Scene)
                if (go.tag == tag && go.activeInHierarchy)
                    return go;
            return null;
        }

        /// <summary>
        /// A tag that is not defined gives an empty array in this stub, unlike Unity, which throws.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return s_Scene.Where(go => go.tag == tag && go.activeInHierarchy).ToArray();
        }

        // ---- cloning ----

        internal static GameObject CloneHierarchy(GameObject original)
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject copy = CloneInactive(original, null, map);
            foreach (Object o in map.Values)
                if (o is Component)
                    RemapReferences((Component)o, map);
            copy.name = original.name + "(Clone)";
            copy.m_ActiveSelf = true;
            if (!original.m_ActiveSelf)
                copy.m_ActiveSelf = false;
            else
                Host.HierarchyActivationChanged(copy, true);
            return copy;
        }

        static GameObject CloneInactive(GameObject original, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(original.name, true);
            copy.m_ActiveSelf = false;
            copy.tag = original.tag;
            copy.layer = original.layer;
            map[original] = copy;
            Transform t = copy.m_Transform;
            t.m_LocalPosition = original.m_Transform.m_LocalPosition;
            t.m_LocalRotation = original.m_Transform.m_LocalRotation;
            t.m_LocalScale = original.m_Transform.m_LocalScale;
            map[original.m_Transform] = t;
            if (parent != null)
                t.SetParentRaw(parent);
            foreach (Component c in original.m_Components)
            {
                if (c is Transform)
                    continue;
                Component cc = (Component)c.CloneRaw();
                cc.ResetEngineState(copy);
                copy.m_Components.Add(cc);
                map[c] = cc;
            }
            foreach (Transform child in original.m_Transform.m_Children)
            {
                GameObject cc = CloneInactive(child.gameObject, t, map);
                cc.m_ActiveSelf = child.gameObject.m_ActiveSelf;
            }
            return copy;
        }

        static void RemapReferences(Component c, Dictionary<Object, Object> map)
        {
            for (Type type = c.GetType(); type != typeof(Component); type = type.BaseType)
            {
                foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.DeclaringType.Assembly == typeof(Object).Assembly)
                        continue;
                    Object value = f.GetValue(c) as Object;
                    Object mapped;
                    if ((object)value != null && map.TryGetValue(value, out mapped))
                        f.SetValue(c, mapped);
                }
            }
        }
    }

    public class Component : Object
    {
        internal GameObject m_GameObject;

        internal virtual void ResetEngineState(GameObject owner)
        {
            m_GameObject = owner;
            m_Destroyed = false;
        }

        public GameObject gameObject
        {
            get { return m_GameObject; }
        }

        public Transform transform
        {
            get { return m_GameObject.transform; }
        }

        public override string name
        {
            get { return m_GameObject != null ? m_GameObject.name : base.name; }
            set
            {
                if (m_GameObject != null)
                    m_GameObject.name = value;
                else
                    base.name = value;
            }
        }

        public string tag
        {
            get { return m_GameObject.tag; }
            set { m_GameObject.tag = value; }
        }

        public T GetComponent<T>() where T : class { return m_GameObject.GetComponent<T>(); }
        public Component GetComponent(Type type) { return m_GameObject.GetComponent(type); }
        public Component GetComponent(string type) { return m_GameObject.GetComponent(type); }
        public T[] GetComponents<T>() where T : class { return m_GameObject.GetComponents<T>(); }
        public T GetComponentInChildren<T>() where T : class { return m_GameObject.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() where T : class { return m_GameObject.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) where T : class { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }

        public Animation animation { get { return m_GameObject.animation; } }
        public AudioSource audio { get { return m_GameObject.audio; } }
        public Renderer renderer { get { return m_GameObject.renderer; } }
        public Collider collider { get { return m_GameObject.collider; } }
        public ParticleSystem particleSystem { get { return m_GameObject.particleSystem; } }

        public void SendMessage(string methodName) { m_GameObject.SendMessage(methodName); }
        public void SendMessage(string methodName, object value) { m_GameObject.SendMessage(methodName, value); }
        public void SendMessage(string methodName, SendMessageOptions options) { m_GameObject.SendMessage(methodName, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { m_GameObject.SendMessage(methodName, value, options); }
        public void SendMessageUpwards(string methodName) { m_GameObject.SendMessageUpwards(methodName); }
        public void SendMessageUpwards(string methodName, object value) { m_GameObject.SendMessageUpwards(methodName, value); }
        public void SendMessageUpwards(string methodName, SendMessageOptions options) { m_GameObject.SendMessageUpwards(methodName, options); }
        public void SendMessageUpwards(string methodName, object value, SendMessageOptions options) { m_GameObject.SendMessageUpwards(methodName, value, options); }
        public void BroadcastMessage(string methodName) { m_GameObject.BroadcastMessage(methodName); }
        public void BroadcastMessage(string methodName, object value) { m_GameObject.BroadcastMessage(methodName, value); }
        /// <summary>
        /// Unlike Unity's Component, no BroadcastMessage(string, SendMessageOptions) overload is
        /// declared here, so a script calling that form through a component does not compile
        /// against this stub.
        /// </summary>
        public void BroadcastMessage(string methodName, object value, SendMessageOptions options) { m_GameObject.BroadcastMessage(methodName, value, options); }
    }

    public class Behaviour : Component
    {
        internal bool m_Enabled = true;
        internal bool m_Awoken;
        internal bool m_Started;
        internal bool m_EnableCalled;

        internal override void ResetEngineState(GameObject owner)
        {
            base.ResetEngineState(owner);
            m_Awoken = m_Started = m_EnableCalled = false;
        }

        /// <summary>What an engine component (not a script) does when it becomes enabled.</summary>
        internal virtual void EngineOnEnable()
        {
        }

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value)
                    return;
                m_Enabled = value;
                if (m_GameObject != null && m_GameObject.activeInHierarchy && m_Awoken)
                    Host.EnabledChanged(this);
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal List<Coroutine> m_Coroutines = new List<Coroutine>();

        internal override void ResetEngineState(GameObject owner)
        {
            base.ResetEngineState(owner);
            m_Coroutines = new List<Coroutine>();
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Coroutine.Start(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            return StartCoroutine(methodName, null);
        }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo method = Messages.Find(GetType(), methodName, value);
            if (method == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            IEnumerator routine = (IEnumerator)method.Invoke(this, method.GetParameters().Length == 0 ? null : new[] { value });
            return Coroutine.Start(this, routine, methodName);
        }

        public void StopCoroutine(string methodName)
        {
            foreach (Coroutine c in m_Coroutines.ToArray())
                if (c.m_MethodName == methodName)
                    c.Stop();
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine c in m_Coroutines.ToArray())
                if (c.Runs(routine))
                    c.Stop();
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
                routine.Stop();
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in m_Coroutines.ToArray())
                c.Stop();
        }
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();
        internal Vector3 m_LocalPosition = Vector3.zero;
        internal Quaternion m_LocalRotation = Quaternion.identity;
        internal Vector3 m_LocalScale = Vector3.one;

        /// <summary>
        /// Setting the parent keeps only local position, rotation and scale in this stub, so the
        /// world pose moves with the new parent, unlike Unity's parent setter, which keeps the
        /// world pose.
        /// </summary>
        public Transform parent
        {
            get { return m_Parent; }
            set { SetParent(value); }
        }

        /// <summary>
        /// Unlike Unity's SetParent(Transform), which keeps the world position, rotation and scale
        /// by default, this stub keeps the local values, so the world pose changes.
        /// </summary>
        public void SetParent(Transform value)
        {
            bool before = gameObject.activeInHierarchy;
            SetParentRaw(value);
            bool after = gameObject.activeInHierarchy;
            if (before != after)
                Host.HierarchyActivationChanged(gameObject, after);
        }

        internal void SetParentRaw(Transform value)
        {
            if (m_Parent != null)
                m_Parent.m_Children.Remove(this);
            m_Parent = value;
            if (value != null)
                value.m_Children.Add(this);
        }

        public Transform root
        {
            get
            {
                Transform t = this;
                while (t.m_Parent != null)
                    t = t.m_Parent;
                return t;
            }
        }

        public int childCount
        {
            get { return m_Children.Count; }
        }

        /// <summary>
        /// An index out of range throws the list's ArgumentOutOfRangeException in this stub, unlike
        /// Unity, which throws UnityException "Transform child out of bounds".
        /// </summary>
        public Transform GetChild(int index)
        {
            return m_Children[index];
        }

        public IEnumerator GetEnumerator()
        {
            return m_Children.ToArray().GetEnumerator();
        }

        /// <summary>Finds a child by name or by a path of names, inactive children included.</summary>
        public Transform Find(string name)
        {
            Transform current = this;
            foreach (string part in name.Split('/'))
            {
                Transform next = null;
                foreach (Transform child in current.m_Children)
                {
                    if (child.gameObject.name == part && !child.m_Destroyed)
                    {
                        next = child;
                        break;
                    }
                }
                if (next == null)
                    return null;
                current = next;
            }
            return current;
        }

        public Vector3 localPosition
        {
            get { return m_LocalPosition; }
            set { m_LocalPosition = value; }
        }

        public Quaternion localRotation
        {
            get { return m_LocalRotation; }
            set { m_LocalRotation = value; }
        }

        public Vector3 localScale
        {
            get { return m_LocalScale; }
            set { m_LocalScale = value; }
        }

        public Vector3 lossyScale
        {
            get { return m_Parent == null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale); }
        }

        public Quaternion rotation
        {
            get { return m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
            set { m_LocalRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
        }

        public Vector3 position
        {
            get { return m_Parent == null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition); }
            set { m_LocalPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
        }

        public Vector3 forward { get { return rotation * Vector3.forward; } }
        public Vector3 up { get { return rotation * Vector3.up; } }
        public Vector3 right { get { return rotation * Vector3.right; } }

        public Vector3 TransformPoint(Vector3 point)
        {
            return position + rotation * Vector3.Scale(lossyScale, point);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 local = Quaternion.Inverse(rotation) * (point - position);
            Vector3 s = lossyScale;
            return new Vector3(s.x == 0 ? 0 : local.x / s.x, s.y == 0 ? 0 : local.y / s.y, s.z == 0 ? 0 : local.z / s.z);
        }
    }

    /// <summary>Finds message and lifecycle methods by name on a script type and its bases, any visibility.</summary>
    internal static class Messages
    {
        static readonly Dictionary<string, MethodInfo[]> s_Cache = new Dictionary<string, MethodInfo[]>();

        static MethodInfo[] Candidates(Type type, string name)
        {
            string key = type.AssemblyQualifiedName + "|" + name;
            MethodInfo[] found;
            if (s_Cache.TryGetValue(key, out found))
                return found;
            List<MethodInfo> list = new List<MethodInfo>();
            HashSet<string> seen = new HashSet<string>();
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition || m.GetParameters().Length > 1)
                        continue;
                    string signature = string.Join(",", m.GetParameters().Select(p => p.ParameterType.FullName));
                    MethodInfo baseDefinition = m.GetBaseDefinition();
                    if (seen.Add(signature + "|" + baseDefinition.DeclaringType.FullName + baseDefinition.MetadataToken))
                        list.Add(m);
                }
            }
            found = list.ToArray();
            s_Cache[key] = found;
            return found;
        }

        internal static MethodInfo Find(Type type, string name, object value)
        {
            MethodInfo zeroArgs = null, oneArg = null;
            foreach (MethodInfo m in Candidates(type, name))
            {
                ParameterInfo[] ps = m.GetParameters();
                if (ps.Length == 0)
                {
                    if (zeroArgs == null)
                        zeroArgs = m;
                }
                else if (oneArg == null && (value == null ? !ps[0].ParameterType.IsValueType || value == null : ps[0].ParameterType.IsInstanceOfType(value)))
                {
                    oneArg = m;
                }
            }
            if (value != null)
                return oneArg ?? zeroArgs;
            return zeroArgs ?? oneArg;
        }

        internal static MethodInfo Lifecycle(Type type, string name)
        {
            foreach (MethodInfo m in Candidates(type, name))
                if (m.GetParameters().Length == 0)
                    return m;
            return null;
        }
    }
}
