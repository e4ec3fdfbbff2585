// Stand-in for Unity's object model: Object, GameObject, Component, Behaviour, MonoBehaviour,
// Transform, RectTransform and ScriptableObject, with Unity's "a destroyed object equals null".
// The work behind them (messages, frames, scenes) is in EngineHost.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        string objectName = "";
        internal bool destroyed;

        public virtual string name { get => objectName; set => objectName = value; }

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;

        public static bool operator ==(Object a, Object b) => IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name;

        /// <summary>Destroys the object at the end of the frame.</summary>
        public static void Destroy(Object obj) => EngineHost.Destroy(obj);

        /// <summary>The active components of this type in the active scene.</summary>
        public static T[] FindObjectsOfType<T>() where T : Component => new List<T>(EngineHost.ActiveComponents<T>()).ToArray();

        public static T Instantiate<T>(T original) where T : Object => EngineHost.Instantiate(original, null, null);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            EngineHost.Instantiate(original, position, rotation);
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfField = true;
        internal bool isAsset;

        public string tag { get; set; } = "Untagged";

        public GameObject(string name) : this(name, false) { EngineHost.AddToScene(this); }

        internal GameObject(string name, bool asset)
        {
            this.name = name;
            isAsset = asset;
            components.Add(new Transform { go = this });
        }

        public Transform transform => (Transform)components[0];
        public bool activeSelf => activeSelfField;
        public bool activeInHierarchy => !destroyed && activeSelfField && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>The old Unity property: reads activeInHierarchy, writes through SetActive.</summary>
        public bool active { get => activeInHierarchy; set => SetActive(value); }

        public void SetActive(bool value) => EngineHost.SetActive(this, value);

        internal void CheckAlive()
        {
            if (destroyed) throw new MissingReferenceException("The object of type 'GameObject' has been destroyed but you are still trying to access it.");
        }

        public T GetComponent<T>()
        {
            CheckAlive();
            foreach (Component c in components)
                if (c is T t && !c.destroyed) return t;
            return default;
        }

        public T[] GetComponents<T>()
        {
            CheckAlive();
            List<T> found = new List<T>();
            foreach (Component c in components)
                if (c is T t && !c.destroyed) found.Add(t);
            return found.ToArray();
        }

        public T AddComponent<T>() where T : Component => (T)EngineHost.AddComponent(this, typeof(T));

        /// <summary>
        /// The name is matched whole, so a path such as "Parent/Child" only finds an object with
        /// that literal name; Unity's GameObject.Find also follows such a path through the
        /// hierarchy.
        /// </summary>
        public static GameObject Find(string name) => EngineHost.FindActive(go => go.name == name);

        /// <summary>
        /// A tag that is not defined gives null here, and an empty array from
        /// FindGameObjectsWithTag, unlike Unity, which throws.
        /// </summary>
        public static GameObject FindWithTag(string tag) => EngineHost.FindActive(go => go.tag == tag);

        public static GameObject[] FindGameObjectsWithTag(string tag) => EngineHost.FindAllActive(go => go.tag == tag);
    }

    public class Component : Object
    {
        internal GameObject go;

        public GameObject gameObject => go;
        public Transform transform => go.transform;
        public string tag { get => go.tag; set => go.tag = value; }
        public override string name { get => go.name; set => go.name = value; }

        public T GetComponent<T>()
        {
            if (destroyed) throw new MissingReferenceException("The object of type '" + GetType().Name + "' has been destroyed but you are still trying to access it.");
            return go.GetComponent<T>();
        }
    }

    public class Behaviour : Component
    {
        internal bool enabledField = true;
        internal bool awoken, started, onEnableSent;

        public bool enabled { get => enabledField; set => EngineHost.SetEnabled(this, value); }
        public bool isActiveAndEnabled => enabledField && go.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => EngineHost.StartCoroutine(this, routine);

        public static void print(object message) => Debug.Log(message);
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new() => new T();
    }

    public class Transform : Component
    {
        internal Transform parentField;
        internal readonly List<Transform> children = new List<Transform>();
        Vector3 localPositionField;
        Quaternion localRotationField = Quaternion.identity;

        public Vector3 localPosition { get => localPositionField; set => localPositionField = value; }
        public Quaternion localRotation { get => localRotationField; set => localRotationField = value; }

        /// <summary>
        /// There is no scale in this stub: world position and rotation come only from the parents'
        /// rotation and position, where Unity also applies each parent's scale.
        /// </summary>
        public Vector3 position
        {
            get => parentField == null ? localPositionField : parentField.rotation * localPositionField + parentField.position;
            set => localPositionField = parentField == null ? value : Quaternion.Inverse(parentField.rotation) * (value - parentField.position);
        }

        public Quaternion rotation
        {
            get => parentField == null ? localRotationField : parentField.rotation * localRotationField;
            set => localRotationField = parentField == null ? value : Quaternion.Inverse(parentField.rotation) * value;
        }

        public Transform parent { get => parentField; set => SetParent(value, true); }

        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            parentField?.children.Remove(this);
            parentField = newParent;
            newParent?.children.Add(this);
            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
            }
        }

        /// <summary>A direct child by name.</summary>
        public Transform Find(string childName)
        {
            // Only direct children are searched, by exact name, so a path such as "a/b" finds
            // nothing here, while Unity's Transform.Find follows it down the hierarchy.
            foreach (Transform child in children)
                if (!child.destroyed && child.name == childName) return child;
            return null;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 pivot = new Vector2(0.5f, 0.5f);

        /// <summary>The offset from the parent, kept in the local position.</summary>
        public Vector2 anchoredPosition
        {
            // Anchors and pivot play no part here: the value is the local x and y, while in Unity
            // it is the pivot's offset from the anchor reference point.
            get => localPosition;
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }
    }

    public class MissingReferenceException : Exception
    {
        public MissingReferenceException(string message) : base(message) { }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class AsyncOperation : YieldInstruction
    {
        public virtual bool isDone => true;
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal IEnumerator routine;
        internal MonoBehaviour owner;
        internal bool done;
        internal object waitingOn;
        internal int resumeFrame;
        internal float resumeTime;
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; } = 1f / 60f;
        public static float time { get; internal set; }
        public static float fixedDeltaTime { get; internal set; } = 0.02f;
        public static int frameCount { get; internal set; }
    }

    public class Logger
    {
        public bool logEnabled = true;
    }

    /// <summary>Prints each line to standard output while unityLogger.logEnabled is set.</summary>
    public static class Debug
    {
        public static Logger unityLogger { get; } = new Logger();

        static void Write(string line)
        {
            if (unityLogger.logEnabled) Console.WriteLine(line);
        }

        /// <summary>
        /// A null message prints an empty line here, where Unity prints "Null"; the context
        /// argument of the overloads is ignored.
        /// </summary>
        public static void Log(object message) => Write(message?.ToString());
        public static void Log(object message, Object context) => Write(message?.ToString());
        public static void LogError(object message) => Write("[error] " + message);
        public static void LogError(object message, Object context) => Write("[error] " + message);

        /// <summary>An exception thrown by a script: printed whatever logEnabled says.</summary>
        public static void LogException(Exception e) => Console.WriteLine("[exception] " + e.GetType().Name + ": " + e.Message + " at " + e.TargetSite?.DeclaringType?.Name + "." + e.TargetSite?.Name);
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class MultilineAttribute : Attribute
    {
        public MultilineAttribute(int lines) { }
    }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class ContextMenu : Attribute
    {
        public ContextMenu(string itemName) { }
    }
}
