// Stand-in for the Unity player: the active scene and its objects, the messages sent to behaviours,
// the frame loop, coroutines, Instantiate and Destroy. The example host drives it: it registers the
// scenes in build order, makes prefabs, loads the first scene and runs frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineHost
    {
        public const float FrameTime = 1f / 60f;

        static readonly List<(string name, Action build)> scenes = new List<(string, Action)>();
        static readonly List<GameObject> sceneObjects = new List<GameObject>();
        static readonly List<Object> destroyQueue = new List<Object>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        static bool loading;
        static int pendingLoad = -1;
        static float fixedTimeLeft;

        internal static Scene activeScene;
        internal static int sceneCount => scenes.Count;

        /// <summary>Registers a scene in build order; build makes its objects.</summary>
        public static void AddScene(string name, Action build) => scenes.Add((name, build));

        /// <summary>Unloads the scene and forgets the scenes, time and input (script statics stay).</summary>
        public static void Reset()
        {
            Unload();
            scenes.Clear();
            pendingLoad = -1;
            fixedTimeLeft = 0;
            Time.time = 0;
            Time.frameCount = 0;
            Physics2D.Clear();
            Mouse.current = new Mouse();
            Keyboard.current = new Keyboard();
            Cursor.current = null;
        }

        /// <summary>A prefab: an asset object in no scene, sent no messages, found by no Find.</summary>
        public static GameObject CreatePrefab(string name) => new GameObject(name, true);

        /// <summary>Loads a scene at once (the host's start); scripts load at the end of a frame.</summary>
        public static void LoadScene(int buildIndex)
        {
            Unload();
            activeScene = new Scene(scenes[buildIndex].name, buildIndex);
            loading = true;
            try { scenes[buildIndex].build(); }
            finally { loading = false; }
            foreach (GameObject go in sceneObjects.ToArray())
                if (go.transform.parent == null && go.activeSelf) Activate(go);
        }

        /// <summary>Every object of the scene gets OnDisable and OnDestroy.</summary>
        static void Unload()
        {
            foreach (GameObject go in sceneObjects.ToArray())
                if (go.transform.parent == null) DestroyNow(go);
            sceneObjects.Clear();
            coroutines.Clear();
            destroyQueue.Clear();
            Physics2D.Clear();
        }

        internal static void RequestLoad(int buildIndex)
        {
            if (buildIndex < 0 || buildIndex >= scenes.Count)
                Debug.LogError("Scene with build index " + buildIndex + " couldn't be loaded");
            else
                pendingLoad = buildIndex;
        }

        internal static int SceneIndex(string name) => scenes.FindIndex(s => s.name == name);

        /// <summary>Runs frames for the given seconds of game time.</summary>
        public static void Run(float seconds)
        {
            for (int i = 0, n = Mathf.RoundToInt(seconds / FrameTime); i < n; i++) Frame();
        }

        public static void Frame()
        {
            Time.frameCount++;
            Time.time += FrameTime;
            Time.deltaTime = FrameTime;
            RunStarts();
            for (fixedTimeLeft += FrameTime; fixedTimeLeft >= Time.fixedDeltaTime - 1e-6f; fixedTimeLeft -= Time.fixedDeltaTime)
            {
                Time.deltaTime = Time.fixedDeltaTime;
                Broadcast("FixedUpdate");
                Physics2D.Step(Time.fixedDeltaTime);
                Time.deltaTime = FrameTime;
            }
            Broadcast("Update");
            RunCoroutines();
            Broadcast("LateUpdate");

            while (destroyQueue.Count > 0)
            {
                Object obj = destroyQueue[0];
                destroyQueue.RemoveAt(0);
                if (obj is GameObject go) DestroyNow(go);
                else if (obj is Component c) DestroyComponentNow(c);
            }
            if (pendingLoad >= 0)
            {
                int index = pendingLoad;
                pendingLoad = -1;
                LoadScene(index);
            }
            InputState.EndFrame();
        }

        // ---------------------------------------------------------------- objects

        internal static void AddToScene(GameObject go)
        {
            sceneObjects.Add(go);
        }

        static bool Live(GameObject go) => !go.isAsset && !go.destroyed && sceneObjects.Contains(go);

        internal static GameObject FindActive(Predicate<GameObject> match) =>
            sceneObjects.Find(go => go.activeInHierarchy && match(go));

        internal static GameObject[] FindAllActive(Predicate<GameObject> match) =>
            sceneObjects.FindAll(go => go.activeInHierarchy && match(go)).ToArray();

        internal static IEnumerable<T> ActiveComponents<T>() where T : Component
        {
            foreach (GameObject go in sceneObjects.ToArray())
                if (go.activeInHierarchy)
                    foreach (Component c in go.components.ToArray())
                        if (c is T t && !c.destroyed) yield return t;
        }

        internal static Component AddComponent(GameObject go, Type type)
        {
            go.CheckAlive();
            Component c = (Component)Activator.CreateInstance(type);
            c.go = go;
            if (c is RectTransform rect)
            {
                Transform old = go.transform;
                rect.localPosition = old.localPosition;
                rect.localRotation = old.localRotation;
                rect.parentField = old.parentField;
                if (old.parentField != null) old.parentField.children[old.parentField.children.IndexOf(old)] = rect;
                foreach (Transform child in old.children)
                {
                    child.parentField = rect;
                    rect.children.Add(child);
                }
                old.destroyed = true;
                go.components[0] = rect;
                return rect;
            }
            go.components.Add(c);
            if (c is Behaviour b && !loading && Live(go) && go.activeInHierarchy)
            {
                b.awoken = true;
                Send(b, "Awake");
                SendEnable(b);
            }
            return c;
        }

        internal static void SetActive(GameObject go, bool value)
        {
            if (go.activeSelfField == value) return;
            bool wasActive = go.activeInHierarchy;
            go.activeSelfField = value;
            if (loading || !Live(go)) return;
            if (!wasActive && go.activeInHierarchy) Activate(go);
            else if (wasActive && !go.activeInHierarchy) Deactivate(go);
        }

        internal static void SetEnabled(Behaviour b, bool value)
        {
            if (b.enabledField == value) return;
            b.enabledField = value;
            if (loading || !Live(b.go) || !b.go.activeInHierarchy || !b.awoken) return;
            if (value) SendEnable(b);
            else SendDisable(b);
        }

        static void SendEnable(Behaviour b)
        {
            if (b.enabledField && !b.onEnableSent && !b.destroyed)
            {
                b.onEnableSent = true;
                Send(b, "OnEnable");
            }
        }

        static void SendDisable(Behaviour b)
        {
            if (b.onEnableSent)
            {
                b.onEnableSent = false;
                Send(b, "OnDisable");
            }
        }

        /// <summary>Awake (once) and OnEnable for an object that became active, and its active children.</summary>
        static void Activate(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (!(c is Behaviour b) || b.destroyed || !go.activeInHierarchy) continue;
                if (!b.awoken)
                {
                    b.awoken = true;
                    Send(b, "Awake");
                }
                SendEnable(b);
            }
            foreach (Transform child in go.transform.children.ToArray())
                if (child.gameObject.activeSelf && go.activeInHierarchy) Activate(child.gameObject);
        }

        /// <summary>OnDisable for an object that stopped being active, and its children; its coroutines end.</summary>
        static void Deactivate(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
                if (c is Behaviour b) SendDisable(b);
            foreach (Coroutine co in coroutines)
                if (co.owner.go == go) co.done = true;
            foreach (Transform child in go.transform.children.ToArray())
                if (child.gameObject.activeSelf) Deactivate(child.gameObject);
        }

        internal static void Destroy(Object obj)
        {
            if (obj == null) return;
            // While a scene is being built, a GameObject passed here is destroyed at once and a
            // component is left in place in this stub, unlike Unity, where Destroy removes either
            // at the end of the frame.
            if (obj is GameObject go && go.isAsset || loading)
            {
                if (obj is GameObject now) DestroyNow(now);
                return;
            }
            if (!destroyQueue.Contains(obj)) destroyQueue.Add(obj);
        }

        static void DestroyNow(GameObject go)
        {
            if (go.destroyed) return;
            if (go.activeInHierarchy && !go.isAsset) Deactivate(go);
            DestroyTree(go);
            go.transform.parentField?.children.Remove(go.transform);
            go.transform.parentField = null;
        }

        static void DestroyTree(GameObject go)
        {
            foreach (Transform child in go.transform.children.ToArray()) DestroyTree(child.gameObject);
            foreach (Component c in go.components.ToArray())
            {
                if (c is Behaviour b && b.awoken) Send(b, "OnDestroy");
                c.destroyed = true;
            }
            go.destroyed = true;
            sceneObjects.Remove(go);
        }

        static void DestroyComponentNow(Component c)
        {
            // Destroying a Transform is silently ignored here; Unity refuses it too but logs an
            // error.
            if (c.destroyed || c is Transform) return;
            if (c is Behaviour b)
            {
                if (c.go.activeInHierarchy) SendDisable(b);
                if (b.awoken) Send(b, "OnDestroy");
            }
            c.destroyed = true;
            c.go.components.Remove(c);
        }

        // ---------------------------------------------------------------- Instantiate

        internal static T Instantiate<T>(T original, Vector3? position, Quaternion? rotation) where T : Object
        {
            // Only a Component or a GameObject can be copied here, so any other Object, such as a
            // ScriptableObject, throws as if it were null, unlike Unity, whose Instantiate clones
            // it.
            GameObject source = original is Component oc ? oc.gameObject : original as GameObject;
            if (source == null) throw new ArgumentException("The Object you want to instantiate is null.");
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            List<GameObject> made = new List<GameObject>();
            GameObject copy = CloneTree(source, null, map, made);
            copy.name = source.name + "(Clone)";
            foreach (KeyValuePair<object, object> pair in map)
                if (pair.Key is Component from && !(from is Transform)) CopyFields(from, (Component)pair.Value, map);
            copy.transform.position = position ?? source.transform.position;
            copy.transform.rotation = rotation ?? source.transform.rotation;
            foreach (GameObject go in made) AddToScene(go);
            if (!loading && copy.activeInHierarchy) Activate(copy);
            return (T)map[original];
        }

        static GameObject CloneTree(GameObject original, Transform parent, Dictionary<object, object> map, List<GameObject> made)
        {
            GameObject copy = new GameObject(original.name, false) { tag = original.tag };
            copy.activeSelfField = original.activeSelfField;
            made.Add(copy);
            map[original] = copy;
            foreach (Component c in original.components)
            {
                if (c.destroyed) continue;
                Component nc = c is Transform ? (c is RectTransform ? AddComponent(copy, typeof(RectTransform)) : copy.transform)
                                              : (Component)Activator.CreateInstance(c.GetType());
                if (!(c is Transform))
                {
                    nc.go = copy;
                    copy.components.Add(nc);
                }
                map[c] = nc;
            }
            copy.transform.SetParent(parent, false);
            copy.transform.localPosition = original.transform.localPosition;
            copy.transform.localRotation = original.transform.localRotation;
            if (original.transform is RectTransform rect) ((RectTransform)copy.transform).pivot = rect.pivot;
            foreach (Transform child in original.transform.children)
                if (!child.destroyed) CloneTree(child.gameObject, copy.transform, map, made);
            return copy;
        }

        /// <summary>
        /// Copies what Unity serializes: for scripts their public and [SerializeField] fields, for the
        /// engine's own components all their fields. References into the copied tree are remapped;
        /// lists, arrays and events are copied.
        /// </summary>
        static void CopyFields(Component from, Component to, Dictionary<object, object> map)
        {
            if (from is Behaviour fb) ((Behaviour)to).enabledField = fb.enabledField;
            for (Type t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                bool engineType = t.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Any public field of a script is copied here whatever its type, including
                    // readonly fields and types Unity does not serialize, such as a Dictionary. In
                    // Unity, such fields keep the copy's own initial values instead.
                    if (f.IsDefined(typeof(NonSerializedAttribute)) || (!engineType && !f.IsPublic && !f.IsDefined(typeof(SerializeField)))) continue;
                    f.SetValue(to, CopyValue(f.GetValue(from), map));
                }
            }
        }

        static object CopyValue(object value, Dictionary<object, object> map)
        {
            switch (value)
            {
                case Object o:
                    return map.TryGetValue(o, out object mapped) ? mapped : o;
                case Array array:
                    Array newArray = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++) newArray.SetValue(CopyValue(array.GetValue(i), map), i);
                    return newArray;
                case IList list when value.GetType().IsGenericType:
                    IList newList = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object item in list) newList.Add(CopyValue(item, map));
                    return newList;
                case Events.UnityEventBase unityEvent:
                    return unityEvent.Copy();
                // A value that is not an engine Object, array, generic list or event is assigned
                // as it is, so a field holding a [Serializable] class instance ends up shared
                // between the original and the copy, unlike Unity, whose Instantiate gives the
                // copy its own instance.
                default:
                    return value;
            }
        }

        // ---------------------------------------------------------------- messages

        static MethodInfo FindMessage(Type type, string message)
        {
            if (messages.TryGetValue((type, message), out MethodInfo found)) return found;
            for (Type t = type; found == null && t != typeof(Behaviour) && t != null; t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == message && m.GetParameters().Length <= 1 && (m.GetParameters().Length == 0 || message.StartsWith("OnTrigger")))
                    {
                        found = m;
                        break;
                    }
            messages[(type, message)] = found;
            return found;
        }

        /// <summary>Calls a message on a behaviour if it has one; an exception is logged and the frame goes on.</summary>
        internal static void Send(Behaviour b, string message, object argument = null)
        {
            MethodInfo m = FindMessage(b.GetType(), message);
            if (m == null) return;
            try
            {
                object result = m.Invoke(b, m.GetParameters().Length == 0 ? null : new[] { argument });
                if (result is IEnumerator routine && b is MonoBehaviour mb) StartCoroutine(mb, routine);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        /// <summary>Calls a message on every behaviour of an object (SendMessage; animation events, triggers).</summary>
        internal static void SendToObject(GameObject go, string message, object argument = null)
        {
            foreach (Component c in go.components.ToArray())
                if (c is Behaviour b && !b.destroyed) Send(b, message, argument);
        }

        static void Broadcast(string message)
        {
            foreach (Behaviour b in ActiveComponents<Behaviour>())
                if (b.started && b.enabledField && !b.destroyed && b.go.activeInHierarchy) Send(b, message);
        }

        static void RunStarts()
        {
            for (bool any = true; any;)
            {
                any = false;
                foreach (Behaviour b in ActiveComponents<Behaviour>())
                {
                    if (b.started || !b.awoken || !b.enabledField || !b.go.activeInHierarchy) continue;
                    b.started = true;
                    any = true;
                    Send(b, "Start");
                }
            }
        }

        // ---------------------------------------------------------------- coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine co = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(co);
            Step(co);
            return co;
        }

        static void Step(Coroutine co)
        {
            bool more;
            try { more = co.routine.MoveNext(); }
            catch (Exception e)
            {
                Debug.LogException(e);
                more = false;
            }
            if (!more)
            {
                co.done = true;
                return;
            }
            co.waitingOn = co.routine.Current;
            co.resumeFrame = Time.frameCount + 1;
            // Only WaitForSeconds, an AsyncOperation or another Coroutine holds a routine past the
            // next frame's coroutine pass. Any other yielded value resumes there like null, so
            // WaitForEndOfFrame and WaitForFixedUpdate differ from Unity: in Unity the first
            // resumes at the end of the same frame and the second after the next FixedUpdate.
            co.resumeTime = co.waitingOn is WaitForSeconds wait ? Time.time + wait.seconds : 0;
        }

        static void RunCoroutines()
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.done) continue;
                if (co.owner.destroyed || !co.owner.go.activeInHierarchy)
                    co.done = true;
                else if (Time.frameCount >= co.resumeFrame && Time.time >= co.resumeTime - 1e-4f
                         && (!(co.waitingOn is AsyncOperation op) || op.isDone)
                         && (!(co.waitingOn is Coroutine other) || other.done))
                    Step(co);
            }
            coroutines.RemoveAll(co => co.done);
        }
    }
}
