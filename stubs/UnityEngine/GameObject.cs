// Unity engine stand-in: GameObject (components, activation, tags, SendMessage) and the component base classes
// with Unity's lifecycle (Awake on add, OnEnable/OnDisable, Start before the first Update).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        [ThreadStatic] internal static GameObject constructing;

        internal readonly List<Component> components = new List<Component>();
        Transform m_transform;
        bool m_activeSelf = true;
        bool notifiedActive;
        bool suspended;
        string m_tag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false) { }

        internal GameObject(string name, bool inactiveShell)
        {
            this.name = name;
            suspended = inactiveShell || Host.Loading;
            Host.AddSceneObject(this);
            m_transform = (Transform)AddComponentShell(typeof(Transform));
            RefreshActivation();
        }

        public Transform transform => m_transform;
        public GameObject gameObject => this;
        public string tag { get => m_tag; set => m_tag = value ?? "Untagged"; }

        public bool activeSelf => m_activeSelf;
        public bool activeInHierarchy =>
            m_activeSelf && !destroyed && (m_transform.parent == null || m_transform.parent.gameObject.activeInHierarchy);
        public bool active { get => activeInHierarchy; set => SetActive(value); }

        public void SetActive(bool value)
        {
            if (m_activeSelf == value) return;
            m_activeSelf = value;
            RefreshActivation();
        }

        internal void SetActiveSelfRaw(bool value) => m_activeSelf = value;

        internal bool Suspended => suspended;

        internal void AwakeTree()
        {
            Resume();
            RefreshActivation();
        }

        void Resume()
        {
            suspended = false;
            foreach (Transform child in m_transform.children.ToList()) child.gameObject.Resume();
        }

        // Calls Awake/OnEnable or OnDisable where this object's activeInHierarchy changed, then on the children.
        internal void RefreshActivation()
        {
            if (destroyed) return;
            bool now = !suspended && activeInHierarchy;
            if (now != notifiedActive)
            {
                notifiedActive = now;
                foreach (Component c in components.ToList())
                {
                    if (c.destroyed) continue;
                    if (now) c.OnActivate(); else c.OnDeactivate();
                }
            }
            foreach (Transform child in m_transform.children.ToList()) child.gameObject.RefreshActivation();
        }

        internal bool IsLive => notifiedActive && !destroyed;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (rc.m_Type0 != null && GetComponent(rc.m_Type0) == null) AddComponent(rc.m_Type0);
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform) && m_transform is not RectTransform) ReplaceTransformWithRect();
                return type.IsInstanceOfType(m_transform) ? m_transform : null;
            }
            Component c = AddComponentShell(type);
            if (notifiedActive) c.OnActivate();
            return c;
        }

        void ReplaceTransformWithRect()
        {
            Transform old = m_transform;
            var rt = (RectTransform)AddComponentShell(typeof(RectTransform));
            rt.TakeOver(old);
            components.Remove(old);
            components.Remove(rt);
            components.Insert(0, rt);
            m_transform = rt;
            old.destroyed = true;
            Host.Unregister(old);
        }

        internal Component AddComponentShell(Type type)
        {
            GameObject saved = constructing;
            constructing = this;
            Component c;
            try { c = (Component)Activator.CreateInstance(type, true); }
            finally { constructing = saved; }
            c.m_go = this;
            if (c is MonoBehaviour) JsonFill.SerializedDefaults(c);
            components.Add(c);
            if (c is MonoBehaviour mb) Host.AddBehaviour(mb);
            if (c.Ticks) Host.AddTicker(c);
            return c;
        }

        internal void RemoveComponent(Component c)
        {
            if (notifiedActive) c.OnDeactivate();
            c.OnRemoved();
            components.Remove(c);
        }

        internal void DestroyGameObject()
        {
            foreach (Transform child in m_transform.children.ToList()) DestroyImmediate(child.gameObject);
            if (notifiedActive)
            {
                notifiedActive = false;
                foreach (Component c in components.ToList()) c.OnDeactivate();
            }
            foreach (Component c in components.ToList())
            {
                c.OnRemoved();
                c.destroyed = true;
                Host.Unregister(c);
            }
            m_transform.SetParentRaw(null);
            Host.RemoveSceneObject(this);
        }

        public Component GetComponent(Type type) => components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed);
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault(c => !((Component)(object)c).destroyed);
        public T[] GetComponents<T>() => components.Where(c => !c.destroyed).OfType<T>().ToArray();
        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            var found = new List<T>();
            CollectInChildren(found, includeInactive);
            return found.FirstOrDefault();
        }
        public T[] GetComponentsInChildren<T>()
        {
            var found = new List<T>();
            CollectInChildren(found, false);
            return found.ToArray();
        }

        void CollectInChildren<T>(List<T> found, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return;
            found.AddRange(GetComponents<T>());
            foreach (Transform child in m_transform.children) child.gameObject.CollectInChildren(found, includeInactive);
        }

        /// <summary>
        /// In this stub a tag that no object carries just gives an empty array, unlike Unity, which
        /// throws when the tag is not defined in the project's tag list.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) =>
            Host.SceneObjects.Where(g => g.activeInHierarchy && g.tag == tag).ToArray();

        public void SendMessage(string methodName) => SendMessage(methodName, null);
        public void SendMessage(string methodName, object value)
        {
            if (!activeInHierarchy) return;
            bool received = false;
            foreach (Component c in components.ToList())
                if (c is MonoBehaviour mb && !mb.destroyed) received |= Messages.Invoke(mb, methodName, value, true);
            if (!received) Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
    }

    public class Component : Object
    {
        internal GameObject m_go;

        public Component() { m_go = GameObject.constructing; }

        public GameObject gameObject => m_go;
        public Transform transform => m_go?.transform;
        public override string name
        {
            get => m_go != null ? m_go.name : base.name;
            set { if (m_go != null) m_go.name = value; else base.name = value; }
        }
        public string tag { get => m_go.tag; set => m_go.tag = value; }

        public Component GetComponent(Type type) => m_go.GetComponent(type);
        public T GetComponent<T>() => m_go.GetComponent<T>();
        public T[] GetComponents<T>() => m_go.GetComponents<T>();
        public T GetComponentInChildren<T>() => m_go.GetComponentInChildren<T>();
        public T GetComponentInChildren<T>(bool includeInactive) => m_go.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>() => m_go.GetComponentsInChildren<T>();
        public void SendMessage(string methodName, object value = null) => m_go.SendMessage(methodName, value);

        // Engine-side hooks of the stand-in.
        internal virtual bool Ticks => false;
        internal virtual void Tick(float dt) { }
        internal virtual void OnActivate() { }
        internal virtual void OnDeactivate() { }
        internal virtual void OnRemoved() { }
        internal virtual void CopyEngineState(Component copy, Dictionary<Object, Object> map) { }
    }

    public class Behaviour : Component
    {
        bool m_enabled = true;
        internal bool activated;

        public bool enabled
        {
            get => m_enabled;
            set
            {
                if (m_enabled == value) return;
                m_enabled = value;
                if (!activated) return;
                if (value) OnEnabled(); else OnDisabled();
            }
        }

        internal override void OnActivate()
        {
            bool first = !activated;
            activated = true;
            OnActivated(first);
            if (m_enabled) OnEnabled();
        }

        internal override void OnDeactivate()
        {
            if (!activated) return;
            if (m_enabled) OnDisabled();
            OnDeactivated();
        }

        internal virtual void OnActivated(bool first) { }
        internal virtual void OnDeactivated() { }
        internal virtual void OnEnabled() { }
        internal virtual void OnDisabled() { }
        internal override void CopyEngineState(Component copy, Dictionary<Object, Object> map) =>
            ((Behaviour)copy).m_enabled = m_enabled;
        internal bool IsLive => m_enabled && activated && m_go != null && m_go.IsLive;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;
        internal bool awoken;
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();

        internal override void OnActivated(bool first)
        {
            if (awoken) return;
            awoken = true;
            Messages.Invoke(this, "Awake", null, false);
        }

        internal override void OnEnabled() => Messages.Invoke(this, "OnEnable", null, false);
        internal override void OnDisabled() => Messages.Invoke(this, "OnDisable", null, false);
        internal override void OnDeactivated() => StopAllCoroutines();
        internal override void OnRemoved()
        {
            if (awoken) Messages.Invoke(this, "OnDestroy", null, false);
            StopAllCoroutines();
        }

        public Coroutine StartCoroutine(System.Collections.IEnumerator routine) => Host.StartRoutine(this, routine, null);

        public Coroutine StartCoroutine(string methodName, object value = null)
        {
            var routine = Messages.Call(this, methodName, value) as System.Collections.IEnumerator;
            if (routine == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            return Host.StartRoutine(this, routine, methodName);
        }

        public void StopCoroutine(string methodName)
        {
            foreach (Coroutine c in coroutines.Where(c => c.methodName == methodName).ToList()) c.Stop();
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in coroutines.ToList()) c.Stop();
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        /// <summary>
        /// This stub's RequireComponent takes one type, which AddComponent reads as m_Type0, unlike
        /// Unity's, which also has constructors for two and three required types.
        /// </summary>
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute { }
}
