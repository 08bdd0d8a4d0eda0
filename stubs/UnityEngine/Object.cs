// Stand-in for the Unity engine (3.x API): objects, hierarchy, components, scripts and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string objectName;

        public virtual string name { get { return objectName; } set { objectName = value; } }

        // As in the engine, a destroyed object compares equal to null and converts to false.
        public static implicit operator bool(Object exists) { return !ReferenceEquals(exists, null) && !exists.destroyed; }
        public static bool operator ==(Object a, Object b)
        {
            if (ReferenceEquals(a, null)) return ReferenceEquals(b, null) || b.destroyed;
            if (ReferenceEquals(b, null)) return a.destroyed;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object other) { return base.Equals(other); }
        public override int GetHashCode() { return base.GetHashCode(); }

        public static void Destroy(Object obj)
        {
            GameObject go = obj as GameObject;
            if (go)
            {
                // Destruction takes effect at once here; Unity defers it until after the current
                // Update loop.
                foreach (Transform child in go.transform.children.ToArray()) Destroy(child.gameObject);
                foreach (Component c in go.components.ToArray())
                {
                    if (c is MonoBehaviour && c) Host.Call(c, "OnDestroy");
                    c.destroyed = true;
                }
                Host.objects.Remove(go);
            }
            if (!ReferenceEquals(obj, null)) obj.destroyed = true;
        }

        public static Object FindObjectOfType(Type type)
        {
            // Only components are searched, so a GameObject or an asset is never found, unlike
            // Unity.
            foreach (GameObject go in Host.objects)
                foreach (Component c in go.components)
                    if (type.IsInstanceOfType(c) && c && go.active) return c;
            return null;
        }
    }

    public class Component : Object
    {
        internal GameObject owner;

        public override string name { get { return owner.name; } set { owner.name = value; } }
        public GameObject gameObject { get { return owner; } }
        public Transform transform { get { return owner.transform; } }
        public Renderer renderer { get { return owner.renderer; } }
        public AudioSource audio { get { return owner.audio; } }
        public Animation animation { get { return owner.animation; } }
        public NetworkView networkView { get { return owner.networkView; } }
        public Component GetComponent(Type type) { return owner.GetComponent(type); }
        public T GetComponentInChildren<T>() where T : Component { return owner.GetComponentInChildren<T>(); }
    }

    public sealed class GameObject : Object
    {
        internal List<Component> components = new List<Component>();

        // Unity 3: the object's own flag; a parent's flag does not hide its children.
        public bool active = true;

        public GameObject(string name)
        {
            this.name = name;
            AddComponent<Transform>();
            Host.objects.Add(this);
        }

        public GameObject gameObject { get { return this; } }
        public Transform transform { get { return (Transform)components[0]; } }
        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public AudioSource audio { get { return GetComponent<AudioSource>(); } }
        public Animation animation { get { return GetComponent<Animation>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }
        public NetworkView networkView { get { return GetComponent<NetworkView>(); } }

        public void SetActiveRecursively(bool state)
        {
            active = state;
            foreach (Transform child in transform.children) child.gameObject.SetActiveRecursively(state);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            component.owner = this;
            components.Add(component);
            Host.ComponentAdded(component);
            return component;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
                if (type.IsInstanceOfType(c) && c) return c;
            return null;
        }
        public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }

        public T GetComponentInChildren<T>() where T : Component
        {
            T found = GetComponent<T>();
            foreach (Transform child in transform.children)
                if (!found) found = child.gameObject.GetComponentInChildren<T>();
            return found;
        }
    }

    public class Transform : Component
    {
        internal List<Transform> children = new List<Transform>();
        Transform parentTransform;

        /// <summary>
        /// Position and scale are stored per object, so moving a parent does not move its children,
        /// unlike Unity's transform hierarchy.
        /// </summary>
        public Vector3 position;
        public Vector3 localScale = Vector3.one;

        public Transform parent
        {
            get { return parentTransform; }
            set
            {
                if (parentTransform) parentTransform.children.Remove(this);
                parentTransform = value;
                if (value) value.children.Add(this);
            }
        }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }
        /// <summary>
        /// Matches a direct child's name only; Unity also accepts a slash-separated path.
        /// </summary>
        public Transform Find(string name) { return children.Find(c => c.name == name); }
    }

    public class MonoBehaviour : Component
    {
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine) { return Host.StartCoroutine(this, routine, null); }
        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
        public Coroutine StartCoroutine(string methodName, object value)
        {
            object[] args = value == null ? new object[0] : new object[] { value };
            return Host.StartCoroutine(this, (IEnumerator)Host.Call(this, methodName, args), methodName);
        }
        public void StopCoroutine(string methodName)
        {
            foreach (Coroutine c in Host.coroutines)
                if (c.owner == this && c.methodName == methodName) c.done = true;
        }
        public void StopAllCoroutines()
        {
            foreach (Coroutine c in Host.coroutines)
                if (c.owner == this) c.done = true;
        }
        public static void print(object message) { Debug.Log(message); }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string methodName;
        internal bool done;
        internal object waitingOn;
        internal float resumeTime;
        internal int steppedFrame;

        internal bool Ready
        {
            get
            {
                if (waitingOn is WaitForSeconds) return Time.time >= resumeTime;
                if (waitingOn is WWW) return ((WWW)waitingOn).isDone;
                if (waitingOn is Coroutine) return ((Coroutine)waitingOn).done;
                return true;
            }
        }

        internal void Step()
        {
            steppedFrame = Host.frameCount;
            try
            {
                if (!routine.MoveNext()) { done = true; return; }
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                done = true;
                return;
            }
            waitingOn = routine.Current;
            if (waitingOn is WaitForSeconds) resumeTime = Time.time + ((WaitForSeconds)waitingOn).seconds;
        }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class RPC : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class RequireComponent : Attribute
    {
        /// <summary>
        /// The attribute has no effect here; Unity adds the required component when the script is
        /// added.
        /// </summary>
        public RequireComponent(Type requiredComponent) { }
    }
}
