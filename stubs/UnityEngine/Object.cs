// Stand-in of the Unity engine (not the engine): Object with Unity's null, components, behaviours and GameObject, written from the callers in src/.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Base of everything the engine owns. A destroyed Object equals null and is false as a bool.
    /// </summary>
    public class Object
    {
        internal bool m_Destroyed;

        public string name { get; set; }

        internal virtual bool IsAlive => !m_Destroyed;

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = x is null, yNull = y is null;
            if (xNull && yNull) return true;
            if (yNull) return !x.IsAlive;
            if (xNull) return !y.IsAlive;
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) => !(x == y);

        public static implicit operator bool(Object exists) => exists != null;

        public override bool Equals(object other) => other is Object o ? this == o : other is null && !IsAlive;
        public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        public override string ToString() => name;

        /// <summary>
        /// Copies the object's whole GameObject with children, components and their field values.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object => Cloner.Instantiate(original, null, null, null);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
            => Cloner.Instantiate(original, position, rotation, null);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
            => Cloner.Instantiate(original, position, rotation, parent);

        /// <summary>
        /// Removes obj at the end of the current phase of the frame, or once t seconds of game time
        /// have passed.
        /// </summary>
        public static void Destroy(Object obj, float t = 0f) => EngineHost.Destroy(obj, t);

        /// <summary>
        /// The first component of type T on an active object of the running scene.
        /// </summary>
        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (Component c in EngineHost.SceneComponents())
            {
                if (c is T found) return found;
            }
            return null;
        }
    }

    public class Component : Object
    {
        internal GameObject m_GameObject;
        internal long m_Order;
        internal bool m_Awoken;

        internal override bool IsAlive => !m_Destroyed && m_GameObject != null && !m_GameObject.m_Destroyed;

        /// <summary>
        /// As in Unity, asking a destroyed component for its object or transform throws.
        /// </summary>
        public GameObject gameObject => m_Destroyed
            ? throw new MissingReferenceException($"The object of type '{GetType().Name}' has been destroyed but you are still trying to access it.")
            : m_GameObject;
        public Transform transform => gameObject.transform;

        public new string name
        {
            get => m_GameObject.name;
            set => m_GameObject.name = value;
        }

        public string tag
        {
            get => m_GameObject.tag;
            set => m_GameObject.tag = value;
        }

        public bool CompareTag(string tag) => m_GameObject.CompareTag(tag);
        public T GetComponent<T>() => m_GameObject.GetComponent<T>();
        public bool TryGetComponent<T>(out T component) => m_GameObject.TryGetComponent(out component);
        public T GetComponentInChildren<T>() => m_GameObject.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => m_GameObject.GetComponentsInChildren<T>();
        public T GetComponentInParent<T>() => m_GameObject.GetComponentInParent<T>();
    }

    public class MissingReferenceException : Exception
    {
        public MissingReferenceException(string message) : base(message)
        {
        }
    }

    public class Behaviour : Component
    {
        private bool m_Enabled = true;

        /// <summary>
        /// A disabled behaviour gets no messages but its coroutines go on; switching sends OnEnable or
        /// OnDisable.
        /// </summary>
        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (m_Awoken && IsAlive && m_GameObject.activeInHierarchy)
                {
                    EngineHost.SendMessage(this, value ? "OnEnable" : "OnDisable", null);
                }
            }
        }

        public bool isActiveAndEnabled => m_Enabled && IsAlive && m_GameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>
        /// Runs the routine at once up to its first yield; the loop resumes it from there.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine) => EngineHost.StartCoroutine(this, routine);

        public void StopAllCoroutines() => EngineHost.StopCoroutines(this);
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new() => new T();
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true;
        internal bool m_IsAsset;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            EngineHost.Register(this);
            Attach(new Transform());
        }

        internal GameObject(string name, bool isAsset) : this(name)
        {
            m_IsAsset = isAsset;
        }

        public Transform transform => (Transform)m_Components[0];
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }

        public bool activeSelf => m_ActiveSelf;

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    if (!t.m_GameObject.m_ActiveSelf) return false;
                }
                return true;
            }
        }

        /// <summary>
        /// The old name of activeSelf and SetActive.
        /// </summary>
        public bool active
        {
            get => activeInHierarchy;
            set => SetActive(value);
        }

        /// <summary>
        /// Objects in the running scene get messages; prefabs kept by the host do not.
        /// </summary>
        internal bool InScene => !m_IsAsset && !transform.root.m_GameObject.m_IsAsset;

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            bool wasActive = activeInHierarchy;
            if (!value && wasActive) EngineHost.SendToHierarchy(this, "OnDisable");
            m_ActiveSelf = value;
            if (value && activeInHierarchy) EngineHost.Activate(this);
        }

        public bool CompareTag(string tag) => this.tag == tag;

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            Attach(component);
            EngineHost.AwakeIfReady(component);
            return component;
        }

        internal void Attach(Component component)
        {
            component.m_GameObject = this;
            component.m_Order = EngineHost.NextOrder();
            m_Components.Add(component);
        }

        public T GetComponent<T>()
        {
            foreach (Component c in m_Components)
            {
                if (c is T found && !c.m_Destroyed) return found;
            }
            return default;
        }

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        /// <summary>
        /// Self first, then the children depth first; inactive objects are left out.
        /// </summary>
        public T GetComponentInChildren<T>()
        {
            T[] all = GetComponentsInChildren<T>();
            return all.Length > 0 ? all[0] : default;
        }

        public T[] GetComponentsInChildren<T>()
        {
            List<T> found = new List<T>();
            Collect(transform, found);
            return found.ToArray();
        }

        private static void Collect<T>(Transform t, List<T> found)
        {
            if (!t.m_GameObject.activeInHierarchy) return;
            foreach (Component c in t.m_GameObject.m_Components)
            {
                if (c is T item && !c.m_Destroyed) found.Add(item);
            }
            foreach (Transform child in t)
            {
                Collect(child, found);
            }
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T found = t.m_GameObject.GetComponent<T>();
                if (found != null && t.m_GameObject.activeInHierarchy) return found;
            }
            return default;
        }

        /// <summary>
        /// Calls the method of that name on each enabled behaviour of this object, with value when
        /// the method takes one parameter.
        /// </summary>
        public void SendMessage(string methodName, object value = null)
        {
            if (!activeInHierarchy) return;
            foreach (Component c in m_Components.ToArray())
            {
                if (c is Behaviour b && b.enabled && !c.m_Destroyed) EngineHost.SendMessage(c, methodName, value);
            }
        }

        /// <summary>
        /// The first active object of the running scene with that name.
        /// </summary>
        public static GameObject Find(string name)
        {
            foreach (GameObject go in EngineHost.SceneObjects())
            {
                if (go.name == name) return go;
            }
            return null;
        }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ExecuteInEditMode : Attribute
    {
    }

    public class Coroutine
    {
        internal IEnumerator m_Routine;
        internal MonoBehaviour m_Owner;
        internal object m_Waiting;
        internal double m_ResumeAt;
        internal bool m_Done;
    }

    public class WaitForSeconds
    {
        internal readonly float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
        }
    }

    public class WaitForFixedUpdate
    {
    }
}
