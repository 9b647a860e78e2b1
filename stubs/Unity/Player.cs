// Stand-in for the Unity player loop (not rebuilt): the host side that the example and the tests drive.
// It builds registered scenes, calls the scripts' messages in Unity's order, runs coroutines, and advances
// game time by a fixed step per frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UnityStandIn
{
    public static class Player
    {
        /// <summary>
        /// Game time and every wait run on this fixed step, whatever wall-clock time passes:
        /// WaitForSeconds(0.5) resumes on the 30th Frame call after it was yielded.
        /// </summary>
        public const float FrameTime = 1f / 60f;

        internal static double s_time;
        internal static int s_frame;
        internal static HashSet<KeyCode> s_keysDown = new HashSet<KeyCode>();
        internal static HashSet<KeyCode> s_keysUp = new HashSet<KeyCode>();
        static HashSet<KeyCode> s_pressed = new HashSet<KeyCode>();

        static readonly List<GameObject> s_objects = new List<GameObject>();
        static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
        static readonly List<UnityEngine.Coroutine> s_coroutines = new List<UnityEngine.Coroutine>();
        static readonly List<GameObject> s_toDestroy = new List<GameObject>();
        static readonly List<GameObject> s_sleeping = new List<GameObject>();
        static readonly List<Task> s_requests = new List<Task>();
        static int s_suspended;

        static readonly Dictionary<string, Action> s_scenes = new Dictionary<string, Action>();
        static readonly Dictionary<string, Func<GameObject>> s_prefabBuilders = new Dictionary<string, Func<GameObject>>();
        static readonly Dictionary<string, GameObject> s_prefabs = new Dictionary<string, GameObject>();
        static string s_pendingScene;

        static readonly Dictionary<(Type, string), MethodInfo> s_methods = new Dictionary<(Type, string), MethodInfo>();
        static readonly Dictionary<Type, List<(FieldInfo field, Type type)>> s_fieldPlans = new Dictionary<Type, List<(FieldInfo, Type)>>();

        // Every line the player and the stand-ins print, and every exception a script threw.
        public static readonly List<string> Output = new List<string>();
        public static readonly List<Exception> Errors = new List<Exception>();
        public static bool Echo = true;
        public static bool IsQuitting;
        public static string ActiveScene { get; private set; }
        /// <summary>
        /// Unity on Linux keeps this data under unity3d/CompanyName/ProductName; here the folder
        /// under unity3d is named by the application identifier.
        /// </summary>
        public static string PersistentDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.DoNotVerify), "unity3d", "com.studio.aos.maze");
        public static string DataPath = FindAssets();

        // Raised once a frame after the scripts' Update (the plug-ins' own update), and on Reset.
        public static event Action Updating;
        public static event Action Resetting;

        internal static float DeltaTime => FrameTime;

        public static void Print(string line)
        {
            Output.Add(line);
            if (Echo)
                Console.WriteLine(line);
        }

        internal static void Report(Exception ex)
        {
            if (ex is TargetInvocationException && ex.InnerException != null)
                ex = ex.InnerException;
            Errors.Add(ex);
            Print("Exception: " + ex);
        }

        static string FindAssets()
        {
            foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
            {
                for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
                {
                    if (Directory.Exists(Path.Combine(d.FullName, "Assets")))
                        return Path.Combine(d.FullName, "Assets");
                }
            }
            return Path.Combine(Directory.GetCurrentDirectory(), "Assets");
        }

        #region Host
        public static void RegisterScene(string name, Action build) => s_scenes[name] = build;
        public static void RegisterPrefab(string path, Func<GameObject> build) => s_prefabBuilders[path] = build;

        // Marks a root object built by scene code as an asset (a prefab): it never wakes and is not in the scene.
        public static GameObject Asset(GameObject go)
        {
            go.m_asset = true;
            return go;
        }

        public static IReadOnlyList<GameObject> Objects => s_objects.Where(go => !go.m_destroyed && !go.transform.root.gameObject.m_asset).ToList();

        public static void PressKey(KeyCode key) => s_pressed.Add(key);

        public static void Wait(float seconds)
        {
            int frames = (int)Math.Round(seconds / FrameTime);
            for (int i = 0; i < frames && !IsQuitting; i++)
                Frame();
        }

        /// <summary>
        /// Of Unity's per-frame messages only Start and Update are sent; FixedUpdate, LateUpdate,
        /// OnGUI and rendering have no step here.
        /// </summary>
        public static void Frame()
        {
            s_frame++;
            s_time += FrameTime;
            WaitForRequests();
            s_keysUp = s_keysDown;
            s_keysDown = s_pressed;
            s_pressed = new HashSet<KeyCode>();

            foreach (MonoBehaviour mb in s_behaviours.ToList())
            {
                if (mb.m_onEnabled && !mb.m_started && !mb.gameObject.m_pendingDestroy)
                {
                    mb.m_started = true;
                    Send(mb, "Start");
                }
            }
            foreach (MonoBehaviour mb in s_behaviours.ToList())
            {
                if (mb.m_onEnabled && mb.m_started && !mb.gameObject.m_pendingDestroy)
                    Send(mb, "Update");
            }
            if (Updating != null)
            {
                foreach (Action handler in Updating.GetInvocationList())
                {
                    try
                    {
                        handler();
                    }
                    catch (Exception ex)
                    {
                        Report(ex);
                    }
                }
            }
            foreach (UnityEngine.Coroutine c in s_coroutines.ToList())
            {
                if (!c.m_done && !c.m_endOfFrame && Ready(c))
                    Step(c);
            }
            foreach (UnityEngine.Coroutine c in s_coroutines.ToList())
            {
                if (!c.m_done && c.m_endOfFrame)
                    Step(c);
            }
            DestroyPending();
            RemoteSettings.RaiseUpdatedOnce();
            if (s_pendingScene != null)
                LoadSceneNow();
            s_coroutines.RemoveAll(c => c.m_done);
            s_objects.RemoveAll(go => go.m_destroyed);
            s_behaviours.RemoveAll(mb => mb.m_destroyed);
        }

        // Destroys every object, forgets the saved prefs' cache and clears the stand-ins' state (for tests).
        public static void Reset()
        {
            foreach (GameObject go in s_objects.ToList())
            {
                if (go.transform.m_parent == null)
                    DestroyNow(go);
            }
            s_objects.Clear();
            s_behaviours.Clear();
            s_coroutines.Clear();
            s_toDestroy.Clear();
            s_sleeping.Clear();
            s_requests.Clear();
            s_prefabs.Clear();
            s_suspended = 0;
            s_pendingScene = null;
            ActiveScene = null;
            s_time = 0;
            s_frame = 0;
            s_keysDown.Clear();
            s_keysUp.Clear();
            s_pressed.Clear();
            IsQuitting = false;
            Output.Clear();
            Errors.Clear();
            PlayerPrefs.Forget();
            RemoteSettings.ResetState();
            Social.ResetState();
            Resetting?.Invoke();
        }
        #endregion

        #region Scenes and assets
        internal static void RequestScene(string name)
        {
            if (!s_scenes.ContainsKey(name))
            {
                Print("Error: Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
                return;
            }
            s_pendingScene = name;
        }

        static void LoadSceneNow()
        {
            string name = s_pendingScene;
            s_pendingScene = null;
            foreach (GameObject go in s_objects.ToList())
            {
                if (!go.m_destroyed && go.transform.m_parent == null && !go.m_dontDestroy && !go.m_asset)
                    DestroyNow(go);
            }
            ActiveScene = name;
            Suspend();
            try
            {
                s_scenes[name]();
            }
            finally
            {
                Resume();
            }
            DestroyPending();
        }

        internal static GameObject LoadPrefab(string path)
        {
            if (s_prefabs.TryGetValue(path, out GameObject prefab))
                return prefab;
            if (!s_prefabBuilders.TryGetValue(path, out Func<GameObject> build))
                return null;
            Suspend();
            try
            {
                prefab = Asset(build());
            }
            finally
            {
                Resume();
            }
            s_prefabs[path] = prefab;
            return prefab;
        }

        static void Suspend() => s_suspended++;

        static void Resume()
        {
            if (--s_suspended > 0)
                return;
            List<GameObject> woken = s_sleeping.ToList();
            s_sleeping.Clear();
            HashSet<GameObject> set = new HashSet<GameObject>(woken);
            foreach (GameObject go in woken)
                go.m_sleeping = false;
            Refresh(woken.Where(go => go.transform.m_parent == null || !set.Contains(go.transform.m_parent.gameObject)).ToList());
        }
        #endregion

        #region Lifecycle
        internal static void Created(GameObject go)
        {
            s_objects.Add(go);
            if (s_suspended > 0)
            {
                go.m_sleeping = true;
                s_sleeping.Add(go);
            }
        }

        internal static void ComponentAdded(Component c)
        {
            // As Unity's serializer does, public arrays, lists and [Serializable] fields start empty, not null.
            foreach ((FieldInfo field, Type type) in FieldPlan(c.GetType()))
            {
                if (field.GetValue(c) == null && !typeof(UnityEngine.Object).IsAssignableFrom(type) && type != typeof(string))
                    field.SetValue(c, type.IsArray ? Array.CreateInstance(type.GetElementType(), 0) : Activator.CreateInstance(type, true));
            }
            if (c is MonoBehaviour mb)
            {
                s_behaviours.Add(mb);
                Refresh(new List<GameObject>(), mb);
            }
        }

        internal static void StateChanged(GameObject go) => Refresh(new List<GameObject> { go });

        internal static void StateChanged(Behaviour b)
        {
            if (b is MonoBehaviour mb)
                Refresh(new List<GameObject>(), mb);
        }

        static bool Dormant(GameObject go)
        {
            for (Transform t = go.transform; t != null; t = t.m_parent)
            {
                if (t.gameObject.m_sleeping || t.gameObject.m_asset)
                    return true;
            }
            return false;
        }

        static void Collect(Transform t, List<MonoBehaviour> into)
        {
            foreach (Component c in t.gameObject.m_components)
            {
                if (c is MonoBehaviour mb && !mb.m_destroyed)
                    into.Add(mb);
            }
            foreach (Transform child in t.m_children.ToList())
                Collect(child, into);
        }

        // Awake for every script that has become active, then OnEnable or OnDisable where the state changed.
        static void Refresh(List<GameObject> roots, MonoBehaviour single = null)
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            if (single != null)
                list.Add(single);
            foreach (GameObject root in roots)
                Collect(root.transform, list);
            list.RemoveAll(mb => Dormant(mb.gameObject));
            foreach (MonoBehaviour mb in list)
            {
                if (!mb.m_awoken && !mb.m_destroyed && mb.gameObject.activeInHierarchy)
                {
                    mb.m_awoken = true;
                    Send(mb, "Awake");
                }
            }
            foreach (MonoBehaviour mb in list)
                UpdateState(mb);
        }

        static void UpdateState(MonoBehaviour mb)
        {
            bool active = !mb.m_destroyed && mb.gameObject.activeInHierarchy && !Dormant(mb.gameObject);
            if (active && !mb.m_awoken)
            {
                mb.m_awoken = true;
                Send(mb, "Awake");
                active = !mb.m_destroyed && mb.gameObject.activeInHierarchy;
            }
            bool want = active && mb.m_awoken && mb.enabled;
            if (want && !mb.m_onEnabled)
            {
                mb.m_onEnabled = true;
                Send(mb, "OnEnable");
            }
            else if (!want && mb.m_onEnabled)
            {
                mb.m_onEnabled = false;
                Send(mb, "OnDisable");
            }
            // Unity stops a script's coroutines when its GameObject is deactivated.
            if (!active)
                StopCoroutines(mb, null);
        }

        static MethodInfo FindMethod(Type type, string name)
        {
            if (s_methods.TryGetValue((type, name), out MethodInfo found))
                return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .Where(m => m.Name == name && m.GetParameters().Length <= 1)
                    .OrderBy(m => m.GetParameters().Length).FirstOrDefault();
                if (found != null)
                    break;
            }
            s_methods[(type, name)] = found;
            return found;
        }

        // Calls a message by name, as Unity does, private ones included; an exception is logged and the game goes on.
        static void Send(MonoBehaviour mb, string message)
        {
            MethodInfo m = FindMethod(mb.GetType(), message);
            if (m == null || m.GetParameters().Length != 0)
                return;
            try
            {
                if (m.Invoke(mb, null) is IEnumerator routine)
                    StartCoroutine(mb, routine, message);
            }
            catch (Exception ex)
            {
                Report(ex);
            }
        }

        internal static object Invoke(MonoBehaviour mb, string methodName, object value)
        {
            MethodInfo m = FindMethod(mb.GetType(), methodName);
            if (m == null)
                throw new MissingMethodException(mb.GetType().Name, methodName);
            return m.Invoke(mb, m.GetParameters().Length == 1 ? new[] { value } : null);
        }
        #endregion

        #region Destroy
        internal static void Destroy(UnityEngine.Object obj)
        {
            if (obj == null)
                return;
            if (obj is GameObject go)
            {
                if (!go.m_pendingDestroy)
                {
                    MarkPending(go.transform);
                    s_toDestroy.Add(go);
                }
            }
            else if (obj is Component c)
            {
                // A component is taken off at once, with OnDisable and OnDestroy sent during the
                // call; Unity delays a component's destruction to the end of the frame, as it does
                // a GameObject's.
                if (c is MonoBehaviour mb && mb.m_onEnabled)
                {
                    mb.m_onEnabled = false;
                    Send(mb, "OnDisable");
                }
                if (c is MonoBehaviour awoken && awoken.m_awoken)
                    Send(awoken, "OnDestroy");
                c.m_destroyed = true;
                c.gameObject.m_components.Remove(c);
            }
            else
            {
                obj.m_destroyed = true;
            }
        }

        static void MarkPending(Transform t)
        {
            t.gameObject.m_pendingDestroy = true;
            foreach (Transform child in t.m_children)
                MarkPending(child);
        }

        static void DestroyPending()
        {
            while (s_toDestroy.Count > 0)
            {
                List<GameObject> list = s_toDestroy.ToList();
                s_toDestroy.Clear();
                foreach (GameObject go in list)
                    DestroyNow(go);
            }
        }

        static void DestroyNow(GameObject go)
        {
            if (go.m_destroyed)
                return;
            MarkPending(go.transform);
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            Collect(go.transform, list);
            foreach (MonoBehaviour mb in list)
            {
                if (mb.m_onEnabled)
                {
                    mb.m_onEnabled = false;
                    Send(mb, "OnDisable");
                }
            }
            foreach (MonoBehaviour mb in list)
            {
                if (mb.m_awoken)
                    Send(mb, "OnDestroy");
                StopCoroutines(mb, null);
            }
            if (go.transform.m_parent != null)
                go.transform.m_parent.m_children.Remove(go.transform);
            go.transform.m_parent = null;
            MarkDestroyed(go.transform);
        }

        static void MarkDestroyed(Transform t)
        {
            t.gameObject.m_destroyed = true;
            foreach (Component c in t.gameObject.m_components)
                c.m_destroyed = true;
            foreach (Transform child in t.m_children)
                MarkDestroyed(child);
        }
        #endregion

        #region Coroutines
        internal static UnityEngine.Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null)
                return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Print("Error: " + owner.name + " is inactive, so a coroutine on it does not start");
                return null;
            }
            UnityEngine.Coroutine c = new UnityEngine.Coroutine(owner, routine, methodName);
            s_coroutines.Add(c);
            Step(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner, string methodName)
        {
            foreach (UnityEngine.Coroutine c in s_coroutines)
            {
                if (ReferenceEquals(c.m_owner, owner) && (methodName == null || c.m_methodName == methodName))
                    c.Stop();
            }
        }

        static bool Ready(UnityEngine.Coroutine c)
        {
            if (c.m_wakeTime >= 0)
                return s_time >= c.m_wakeTime - 1e-9;
            if (c.m_waitOn is UnityEngine.Coroutine inner)
                return inner.m_done;
            if (c.m_waitOn is CustomYieldInstruction instruction)
                return !instruction.keepWaiting;
            return s_frame >= c.m_resumeFrame;
        }

        static void Step(UnityEngine.Coroutine c)
        {
            c.m_wakeTime = -1;
            c.m_endOfFrame = false;
            c.m_waitOn = null;
            c.m_resumeFrame = s_frame + 1;
            bool more;
            try
            {
                more = c.m_routine.MoveNext();
            }
            catch (Exception ex)
            {
                Report(ex);
                c.m_done = true;
                return;
            }
            if (!more)
            {
                c.m_done = true;
                return;
            }
            object current = c.m_routine.Current;
            if (current is WaitForSeconds seconds)
                c.m_wakeTime = s_time + seconds.m_seconds;
            else if (current is WaitForEndOfFrame)
                c.m_endOfFrame = true;
            else if (current is UnityEngine.Coroutine || current is CustomYieldInstruction)
                c.m_waitOn = current;
            else if (current is IEnumerator nested)
                c.m_waitOn = StartCoroutine(c.m_owner, nested, null);
        }

        internal static void TrackRequest(Task request)
        {
            lock (s_requests)
                s_requests.Add(request);
        }

        // The network answers within a frame: each request is waited for once, at the start of the next frame.
        static void WaitForRequests()
        {
            Task[] pending;
            lock (s_requests)
            {
                pending = s_requests.ToArray();
                s_requests.Clear();
            }
            try
            {
                // A request still running after 30 seconds is no longer waited for and the frame
                // goes on without it; a failed request's exception is swallowed here and stays in
                // its task.
                Task.WaitAll(pending, TimeSpan.FromSeconds(30));
            }
            catch (AggregateException)
            {
            }
        }
        #endregion

        #region Instantiate
        internal static UnityEngine.Object Clone(UnityEngine.Object original)
        {
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            // Only GameObjects and components can be copied here; Unity's Instantiate also copies
            // other assets such as ScriptableObjects.
            if (source == null)
                throw new NotSupportedException("Instantiate of " + original.GetType().Name);
            Dictionary<UnityEngine.Object, UnityEngine.Object> map = new Dictionary<UnityEngine.Object, UnityEngine.Object>(ReferenceEqualityComparer.Instance);
            Suspend();
            GameObject copy;
            try
            {
                copy = CloneTree(source, null, map);
                foreach (KeyValuePair<UnityEngine.Object, UnityEngine.Object> pair in map)
                {
                    if (pair.Key is Component)
                        CopyFields(pair.Key, pair.Value, pair.Key.GetType(), map);
                    // A click that calls a method of an object in the copy is kept, pointed at the copy (a
                    // persistent call); listeners added by scripts are not.
                    if (pair.Key is Button button)
                    {
                        foreach (UnityAction call in button.onClick.m_calls)
                        {
                            if (call.Target is UnityEngine.Object target && map.TryGetValue(target, out UnityEngine.Object copyTarget))
                                ((Button)pair.Value).onClick.AddListener((UnityAction)Delegate.CreateDelegate(typeof(UnityAction), copyTarget, call.Method));
                        }
                    }
                }
                copy.name = source.name + "(Clone)";
                copy.transform.localPosition = source.transform.position;
            }
            finally
            {
                Resume();
            }
            return map[original];
        }

        static GameObject CloneTree(GameObject source, Transform parent, Dictionary<UnityEngine.Object, UnityEngine.Object> map)
        {
            GameObject go = new GameObject(source.name) { tag = source.tag };
            go.m_activeSelf = source.m_activeSelf;
            map[source] = go;
            map[source.transform] = go.transform;
            if (parent != null)
            {
                go.transform.m_parent = parent;
                parent.m_children.Add(go.transform);
            }
            for (int i = 1; i < source.m_components.Count; i++)
            {
                Component c = (Component)Activator.CreateInstance(source.m_components[i].GetType());
                c.m_gameObject = go;
                go.m_components.Add(c);
                if (c is MonoBehaviour mb)
                    s_behaviours.Add(mb);
                map[source.m_components[i]] = c;
            }
            foreach (Transform child in source.transform.m_children)
                CloneTree(child.gameObject, go.transform, map);
            return go;
        }

        // Copies what Unity serializes: public fields and [SerializeField] ones, lists, arrays and
        // [Serializable] classes deeply, and references into the copied hierarchy pointing into the copy.
        static List<(FieldInfo field, Type type)> FieldPlan(Type type)
        {
            if (s_fieldPlans.TryGetValue(type, out List<(FieldInfo, Type)> plan))
                return plan;
            plan = new List<(FieldInfo, Type)>();
            for (Type t = type; t != null && t != typeof(Component) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    bool serialized = (f.IsPublic && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false)) || f.IsDefined(typeof(SerializeField), false);
                    if (serialized && Copyable(f.FieldType))
                        plan.Add((f, f.FieldType));
                }
            }
            s_fieldPlans[type] = plan;
            return plan;
        }

        static bool Copyable(Type t)
        {
            if (t.IsValueType || t == typeof(string) || typeof(UnityEngine.Object).IsAssignableFrom(t))
                return true;
            if (t.IsArray)
                return ElementCopyable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                return ElementCopyable(t.GetGenericArguments()[0]);
            return Serializable(t);
        }

        static bool ElementCopyable(Type t) => t.IsValueType || t == typeof(string) || typeof(UnityEngine.Object).IsAssignableFrom(t) || Serializable(t);
        static bool Serializable(Type t) => t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t);

        static void CopyFields(object source, object target, Type type, Dictionary<UnityEngine.Object, UnityEngine.Object> map)
        {
            foreach ((FieldInfo field, Type fieldType) in FieldPlan(type))
                field.SetValue(target, CopyValue(field.GetValue(source), fieldType, map));
        }

        static object CopyValue(object value, Type type, Dictionary<UnityEngine.Object, UnityEngine.Object> map)
        {
            // A null reference to a [Serializable] class or a list stays null in the copy; Unity's
            // serializer would give the copy an empty instance.
            if (value == null || type.IsValueType || type == typeof(string))
                return value;
            if (value is UnityEngine.Object o)
                return map.TryGetValue(o, out UnityEngine.Object mapped) ? mapped : o;
            if (value is Array array)
            {
                Type element = type.GetElementType();
                Array copy = Array.CreateInstance(element, array.Length);
                for (int i = 0; i < array.Length; i++)
                    copy.SetValue(CopyValue(array.GetValue(i), element, map), i);
                return copy;
            }
            if (value is IList list)
            {
                Type element = type.GetGenericArguments()[0];
                IList copy = (IList)Activator.CreateInstance(type);
                foreach (object item in list)
                    copy.Add(CopyValue(item, element, map));
                return copy;
            }
            object instance = Activator.CreateInstance(value.GetType(), true);
            CopyFields(value, instance, value.GetType(), map);
            return instance;
        }
        #endregion
    }
}
