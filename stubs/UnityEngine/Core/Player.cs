// Stand-in for Unity's player loop (the engine is not rebuilt): frames, script lifecycle, coroutines, deferred Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine.StandIn
{
    public static class Player
    {
        private enum Phase
        {
            Idle,
            Start,
            Update,
            Coroutines,
            LateUpdate,
            GUI,
            EndOfFrame,
            Destroy
        }

        private struct PendingDestroy
        {
            public Object Target;
            public double Time;
        }

        private const double TimeEpsilon = 1e-5;

        private static string m_DataPath;
        private static string m_ResourcesPath;
        private static Phase m_Phase = Phase.Idle;
        private static bool m_InFrame;

        // When set, new GameObjects are prefab assets (Resources placeholders).
        internal static bool m_AssetMode;

        private static readonly List<GameObject> m_GameObjects = new List<GameObject>();
        private static readonly List<ScriptableObject> m_ScriptableObjects = new List<ScriptableObject>();
        private static readonly List<MonoBehaviour> m_Behaviours = new List<MonoBehaviour>();
        private static readonly List<Coroutine> m_Coroutines = new List<Coroutine>();
        private static readonly List<PendingDestroy> m_PendingDestroys = new List<PendingDestroy>();
        private static readonly List<AsyncOperation> m_Operations = new List<AsyncOperation>();

        public static string DataPath
        {
            get
            {
                if (m_DataPath == null)
                {
                    string fromEnvironment = Environment.GetEnvironmentVariable("UNITY_STANDIN_DATA");
                    m_DataPath = string.IsNullOrEmpty(fromEnvironment) ? Path.Combine(Path.GetTempPath(), "unity-standin") : fromEnvironment;
                }

                return m_DataPath;
            }
            set
            {
                m_DataPath = value;
                PlayerPrefs.Unload();
            }
        }

        /// <summary>
        /// The build's bundle version, a player setting: what Application.version answers.
        /// </summary>
        public static string BundleVersion { get; set; } = "1.0";

        // What Application.internetReachability answers when set; else this machine's network.
        public static NetworkReachability? InternetReachability { get; set; }

        public static string ResourcesPath
        {
            get { return m_ResourcesPath ?? (m_ResourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources")); }
            set { m_ResourcesPath = value; }
        }

        // Set by Quit (and Application.Quit); cleared by Reset.
        public static bool QuitRequested { get; private set; }

        public static IEnumerable<GameObject> SceneObjects
        {
            get
            {
                List<GameObject> result = new List<GameObject>();

                foreach (GameObject go in m_GameObjects)
                {
                    if (!go.m_IsAsset && !go.m_Destroyed)
                    {
                        result.Add(go);
                    }
                }

                return result;
            }
        }

        // --- Host API ---

        public static void Reset()
        {
            if (m_InFrame)
            {
                throw new InvalidOperationException("Player.Reset cannot run inside a frame.");
            }

            m_Phase = Phase.Idle;

            for (int pass = 0; pass < 10; pass++)
            {
                List<GameObject> roots = new List<GameObject>();

                foreach (GameObject go in m_GameObjects)
                {
                    if (!go.m_IsAsset && !go.m_Destroyed && go.m_Transform.m_Parent == null)
                    {
                        roots.Add(go);
                    }
                }

                if (roots.Count == 0)
                {
                    break;
                }

                foreach (GameObject root in roots)
                {
                    DestroyNow(root, true);
                }
            }

            foreach (ScriptableObject so in m_ScriptableObjects.ToArray())
            {
                DestroyNow(so, true);
            }

            foreach (GameObject go in m_GameObjects.ToArray())
            {
                go.m_Destroyed = true;

                foreach (Component c in go.m_Components)
                {
                    c.m_Destroyed = true;
                }
            }

            foreach (Coroutine co in m_Coroutines)
            {
                co.m_Done = true;
            }

            m_GameObjects.Clear();
            m_ScriptableObjects.Clear();
            m_Behaviours.Clear();
            m_Coroutines.Clear();
            m_PendingDestroys.Clear();
            m_Operations.Clear();
            m_AssetMode = false;
            Resources.Clear();
            Time.Reset();
            Random.InitState(0);
            Screen.m_Width = 1920;
            Screen.m_Height = 1080;
            QuitRequested = false;
            InternetReachability = null;
            Keys.Reset();
            GuiButtons.Reset();
            PlayerPrefs.Load();
        }

        public static void Frame(float deltaTime = 1f / 30f)
        {
            if (m_InFrame)
            {
                throw new InvalidOperationException("Player.Frame cannot run inside a frame.");
            }

            m_InFrame = true;

            try
            {
                Time.Advance(deltaTime);
                CompleteOperations();

                m_Phase = Phase.Start;
                RunStarts();

                m_Phase = Phase.Update;
                RunPhysics();
                RunMessage("Update");

                m_Phase = Phase.Coroutines;
                ResumeCoroutines(false);

                m_Phase = Phase.LateUpdate;
                RunMessage("LateUpdate");

                m_Phase = Phase.GUI;
                GuiButtons.BeginPass();
                // OnGUI runs once per frame here. Unity calls it once per GUI event, so at least
                // twice a frame (layout and repaint).
                RunMessage("OnGUI");
                GuiButtons.EndPass();

                m_Phase = Phase.EndOfFrame;
                ResumeCoroutines(true);

                // Deferred Destroys run after the end-of-frame coroutines, so those coroutines
                // still see objects destroyed this frame. Unity destroys them before rendering,
                // which is ahead of WaitForEndOfFrame.
                m_Phase = Phase.Destroy;
                RunDestroys();
            }
            finally
            {
                m_Phase = Phase.Idle;
                m_InFrame = false;
            }
        }

        public static void Run(float seconds, float deltaTime = 1f / 30f)
        {
            if (deltaTime <= 0f)
            {
                throw new ArgumentException("Player.Run needs a positive deltaTime.");
            }

            double end = Time.m_UnscaledTime + seconds - TimeEpsilon;

            while (Time.m_UnscaledTime < end)
            {
                Frame(deltaTime);
            }
        }

        public static void Quit()
        {
            QuitRequested = true;
            Broadcast("OnApplicationQuit", null);
        }

        // --- Registries ---

        internal static void Register(GameObject go)
        {
            m_GameObjects.Add(go);
        }

        internal static void Register(ScriptableObject so)
        {
            m_ScriptableObjects.Add(so);
        }

        internal static void RegisterClone(GameObject go)
        {
            m_GameObjects.Add(go);

            foreach (Component c in go.m_Components)
            {
                if (c is MonoBehaviour mb)
                {
                    m_Behaviours.Add(mb);
                }
            }
        }

        internal static void AddOperation(AsyncOperation operation)
        {
            m_Operations.Add(operation);
        }

        internal static List<Object> FindObjects(Type type)
        {
            List<Object> result = new List<Object>();

            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                foreach (ScriptableObject so in m_ScriptableObjects)
                {
                    if (type.IsInstanceOfType(so) && !so.m_Destroyed)
                    {
                        result.Add(so);
                    }
                }

                return result;
            }

            foreach (GameObject go in m_GameObjects)
            {
                if (go.m_IsAsset || go.m_Destroyed || !go.activeInHierarchy)
                {
                    continue;
                }

                if (type.IsInstanceOfType(go))
                {
                    result.Add(go);
                }

                foreach (Component c in go.m_Components)
                {
                    if (type.IsInstanceOfType(c))
                    {
                        result.Add(c);
                    }
                }
            }

            return result;
        }

        internal static void CollectHierarchy(GameObject go, List<GameObject> list)
        {
            list.Add(go);

            foreach (Transform child in go.m_Transform.m_Children)
            {
                CollectHierarchy(child.m_GameObject, list);
            }
        }

        // --- Components and lifecycle ---

        internal static Component AddComponent(GameObject go, Type type)
        {
            if (go.m_Destroyed || type == null || !typeof(Component).IsAssignableFrom(type))
            {
                Debug.LogError("AddComponent asking for invalid type " + type);
                return null;
            }

            if (type == typeof(Transform))
            {
                return go.m_Transform;
            }

            if (type == typeof(RectTransform))
            {
                return MakeRectTransform(go);
            }

            if (type.IsAbstract || type.ContainsGenericParameters)
            {
                Debug.LogError("Cannot add component of type '" + type.Name + "' because it is abstract.");
                return null;
            }

            foreach (RequireComponent required in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                // Only the first type named in RequireComponent is added here. Unity also adds the
                // second and third.
                Type t = required.m_Type0;

                if (t != null && !t.IsAbstract && go.GetComponent(t) == null)
                {
                    AddComponent(go, t);
                }
            }

            // DisallowMultipleComponent is not checked in this stub. Unity refuses a second such
            // component on one GameObject.
            Component c = (Component)Activator.CreateInstance(type, true);
            c.m_GameObject = go;
            c.m_IsAsset = go.m_IsAsset;
            go.m_Components.Add(c);

            if (c is MonoBehaviour mb && !go.m_IsAsset)
            {
                m_Behaviours.Add(mb);
                SyncBehaviour(mb);
            }

            return c;
        }

        private static RectTransform MakeRectTransform(GameObject go)
        {
            Transform old = go.m_Transform;

            if (old is RectTransform existing)
            {
                return existing;
            }

            RectTransform rect = new RectTransform();
            rect.m_GameObject = go;
            rect.m_IsAsset = go.m_IsAsset;
            rect.m_LocalPosition = old.m_LocalPosition;
            rect.m_LocalRotation = old.m_LocalRotation;
            rect.m_LocalScale = old.m_LocalScale;
            rect.m_Parent = old.m_Parent;
            rect.m_Children = old.m_Children;

            foreach (Transform child in rect.m_Children)
            {
                child.m_Parent = rect;
            }

            if (old.m_Parent != null)
            {
                old.m_Parent.m_Children[old.m_Parent.m_Children.IndexOf(old)] = rect;
            }

            go.m_Components[go.m_Components.IndexOf(old)] = rect;
            go.m_Transform = rect;
            old.m_Children = new List<Transform>();
            old.m_Destroyed = true;
            return rect;
        }

        // Runs Awake/OnEnable/OnDisable for every script below go whose state no longer matches.
        internal static void SyncHierarchy(GameObject go)
        {
            if (go.m_IsAsset)
            {
                return;
            }

            List<GameObject> all = new List<GameObject>();
            CollectHierarchy(go, all);

            foreach (GameObject g in all)
            {
                if (g.m_Destroyed)
                {
                    continue;
                }

                foreach (Component c in g.m_Components.ToArray())
                {
                    if (c is MonoBehaviour mb)
                    {
                        SyncBehaviour(mb);
                    }
                }
            }
        }

        internal static void SyncBehaviour(MonoBehaviour mb)
        {
            GameObject go = mb.m_GameObject;

            if (mb.m_Destroyed || mb.m_IsAsset || go == null || go.m_BeingDestroyed)
            {
                return;
            }

            if (!mb.m_Awoken && go.activeInHierarchy)
            {
                mb.m_Awoken = true;
                Messages.Call(mb, "Awake");
            }

            if (mb.m_Destroyed || go.m_BeingDestroyed)
            {
                return;
            }

            bool active = go.activeInHierarchy;
            bool enable = active && mb.m_Enabled && mb.m_Awoken;

            if (enable && !mb.m_EnableCalled)
            {
                mb.m_EnableCalled = true;
                Messages.Call(mb, "OnEnable");
            }
            else if (!enable && mb.m_EnableCalled)
            {
                mb.m_EnableCalled = false;
                Messages.Call(mb, "OnDisable");
            }

            if (!go.activeInHierarchy)
            {
                StopCoroutines(mb, c => true);
            }
        }

        internal static void WakeScriptableObject(ScriptableObject so)
        {
            if (!so.m_Awoken)
            {
                so.m_Awoken = true;
                Messages.Call(so, "Awake");
            }

            if (!so.m_EnableCalled && !so.m_Destroyed)
            {
                so.m_EnableCalled = true;
                Messages.Call(so, "OnEnable");
            }
        }

        private static void Broadcast(string message, object value)
        {
            foreach (MonoBehaviour mb in m_Behaviours.ToArray())
            {
                if (!mb.m_Destroyed && mb.m_Awoken && mb.m_GameObject.activeInHierarchy)
                {
                    Messages.Call(mb, Messages.Find(mb.GetType(), message, value), value);
                }
            }
        }

        // --- Frame phases ---

        private static void CompleteOperations()
        {
            foreach (AsyncOperation operation in m_Operations.ToArray())
            {
                if (Time.frameCount >= operation.m_DoneFrame)
                {
                    m_Operations.Remove(operation);

                    try
                    {
                        operation.Complete();
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                }
            }
        }

        private static void RunStarts()
        {
            for (int pass = 0; pass < 100; pass++)
            {
                bool any = false;

                foreach (MonoBehaviour mb in m_Behaviours.ToArray())
                {
                    if (!mb.m_Started && mb.m_Awoken && mb.m_Enabled && !mb.m_Destroyed && mb.m_GameObject.activeInHierarchy)
                    {
                        mb.m_Started = true;
                        any = true;
                        Messages.Call(mb, "Start");
                    }
                }

                if (!any)
                {
                    break;
                }
            }
        }

        private static void RunPhysics()
        {
            try
            {
                Physics.Step();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        private static void RunMessage(string message)
        {
            foreach (MonoBehaviour mb in m_Behaviours.ToArray())
            {
                if (mb.m_Started && mb.m_Enabled && !mb.m_Destroyed && mb.m_GameObject.activeInHierarchy)
                {
                    Messages.Call(mb, Messages.Find0(mb.GetType(), message));
                }
            }
        }

        private static void RunDestroys()
        {
            while (true)
            {
                List<Object> due = new List<Object>();

                for (int i = m_PendingDestroys.Count - 1; i >= 0; i--)
                {
                    if (m_PendingDestroys[i].Time <= Time.m_Time + TimeEpsilon)
                    {
                        due.Insert(0, m_PendingDestroys[i].Target);
                        m_PendingDestroys.RemoveAt(i);
                    }
                }

                if (due.Count == 0)
                {
                    return;
                }

                foreach (Object o in due)
                {
                    DestroyNow(o, false);
                }
            }
        }

        // --- Destroy ---

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            if (obj is null || obj.m_Destroyed)
            {
                return;
            }

            if (obj.m_IsAsset)
            {
                Debug.LogError("Destroying assets is not permitted to avoid data loss.");
                return;
            }

            m_PendingDestroys.Add(new PendingDestroy { Target = obj, Time = Time.m_Time + Math.Max(0f, delay) });
        }

        internal static void DestroyNow(Object obj, bool allowDestroyingAssets)
        {
            if (obj is null || obj.m_Destroyed)
            {
                return;
            }

            if (obj.m_IsAsset && !allowDestroyingAssets)
            {
                Debug.LogError("Destroying assets is not permitted to avoid data loss.");
                return;
            }

            switch (obj)
            {
                case GameObject go:
                    DestroyGameObject(go);
                    break;
                case Transform t:
                    Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject '" + t.name + "' instead.");
                    break;
                case Component c:
                    if (c is MonoBehaviour mb && !mb.m_IsAsset && !mb.m_GameObject.m_BeingDestroyed)
                    {
                        Retire(mb);
                    }

                    c.m_GameObject.m_Components.Remove(c);
                    MarkDestroyed(c);
                    break;
                case ScriptableObject so:
                    if (so.m_EnableCalled)
                    {
                        so.m_EnableCalled = false;
                        Messages.Call(so, "OnDisable");
                    }

                    if (so.m_Awoken)
                    {
                        Messages.Call(so, "OnDestroy");
                    }

                    so.m_Destroyed = true;
                    m_ScriptableObjects.Remove(so);
                    break;
                default:
                    obj.m_Destroyed = true;
                    break;
            }
        }

        // OnDisable (if enabled) then OnDestroy (if it ever woke up).
        private static void Retire(MonoBehaviour mb)
        {
            if (mb.m_EnableCalled)
            {
                mb.m_EnableCalled = false;
                Messages.Call(mb, "OnDisable");
            }

            if (mb.m_Awoken && !mb.m_Destroyed)
            {
                Messages.Call(mb, "OnDestroy");
            }
        }

        private static void DestroyGameObject(GameObject go)
        {
            if (go.m_BeingDestroyed)
            {
                return;
            }

            List<GameObject> all = new List<GameObject>();
            CollectHierarchy(go, all);

            foreach (GameObject g in all)
            {
                g.m_BeingDestroyed = true;
            }

            if (!go.m_IsAsset)
            {
                foreach (GameObject g in all)
                {
                    foreach (Component c in g.m_Components.ToArray())
                    {
                        if (c is MonoBehaviour mb && mb.m_EnableCalled)
                        {
                            mb.m_EnableCalled = false;
                            Messages.Call(mb, "OnDisable");
                        }
                    }
                }

                foreach (GameObject g in all)
                {
                    foreach (Component c in g.m_Components.ToArray())
                    {
                        if (c is MonoBehaviour mb && mb.m_Awoken && !mb.m_Destroyed)
                        {
                            Messages.Call(mb, "OnDestroy");
                        }
                    }
                }
            }

            // Objects parented below it during OnDestroy go too.
            CollectHierarchy(go, all);
            go.m_Transform.m_Parent?.m_Children.Remove(go.m_Transform);
            go.m_Transform.m_Parent = null;

            foreach (GameObject g in all)
            {
                if (g.m_Destroyed)
                {
                    continue;
                }

                foreach (Component c in g.m_Components)
                {
                    MarkDestroyed(c);
                }

                g.m_Destroyed = true;
                m_GameObjects.Remove(g);
            }
        }

        private static void MarkDestroyed(Component c)
        {
            c.m_Destroyed = true;

            if (c is MonoBehaviour mb)
            {
                m_Behaviours.Remove(mb);
                StopCoroutines(mb, co => true);
            }
        }

        // --- Coroutines ---

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null)
            {
                throw new ArgumentNullException(nameof(routine));
            }

            if (owner.m_Destroyed || owner.m_IsAsset || owner.m_GameObject == null || !owner.m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }

            Coroutine co = new Coroutine();
            co.m_Owner = owner;
            co.m_Stack.Add(routine);
            m_Coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            for (int i = m_Coroutines.Count - 1; i >= 0; i--)
            {
                Coroutine co = m_Coroutines[i];

                if (ReferenceEquals(co.m_Owner, owner) && match(co))
                {
                    co.m_Done = true;
                    m_Coroutines.RemoveAt(i);
                }
            }
        }

        // Runs the routine until it yields something to wait for, or ends.
        private static void Step(Coroutine co)
        {
            while (!co.m_Done)
            {
                IEnumerator top = co.m_Stack[co.m_Stack.Count - 1];
                bool moved;

                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Kill(co);
                    Debug.LogException(e, co.m_Owner);
                    return;
                }

                if (co.m_Done)
                {
                    return;
                }

                if (!moved)
                {
                    co.m_Stack.RemoveAt(co.m_Stack.Count - 1);

                    if (co.m_Stack.Count == 0)
                    {
                        Finish(co);
                        return;
                    }

                    continue;
                }

                object yielded = top.Current;
                co.m_WaitFrame = Time.frameCount;
                co.m_WaitTarget = null;

                switch (yielded)
                {
                    case IEnumerator nested:
                        co.m_Stack.Add(nested);
                        continue;
                    case Coroutine other:
                        if (other.m_Done)
                        {
                            continue;
                        }

                        co.m_Wait = WaitKind.Routine;
                        co.m_WaitTarget = other;
                        other.m_Waiters.Add(co);
                        return;
                    case WaitForSeconds seconds:
                        co.m_Wait = WaitKind.ScaledTime;
                        co.m_WaitUntil = Time.m_Time + seconds.m_Seconds;
                        return;
                    case WaitForEndOfFrame _:
                        co.m_Wait = WaitKind.EndOfFrame;

                        if (m_Phase == Phase.Idle || m_Phase == Phase.EndOfFrame || m_Phase == Phase.Destroy)
                        {
                            co.m_WaitFrame = Time.frameCount + 1;
                        }

                        return;
                    case AsyncOperation operation:
                        co.m_Wait = WaitKind.Operation;
                        co.m_WaitTarget = operation;
                        return;
                    default:
                        co.m_Wait = WaitKind.NextFrame;
                        return;
                }
            }
        }

        private static void Kill(Coroutine co)
        {
            co.m_Done = true;
            m_Coroutines.Remove(co);
        }

        // Routines that yielded this one go on at once, as in Unity.
        private static void Finish(Coroutine co)
        {
            Kill(co);
            Coroutine[] waiters = co.m_Waiters.ToArray();
            co.m_Waiters.Clear();

            foreach (Coroutine waiter in waiters)
            {
                if (!waiter.m_Done && waiter.m_Wait == WaitKind.Routine && ReferenceEquals(waiter.m_WaitTarget, co))
                {
                    Step(waiter);
                }
            }
        }

        private static void ResumeCoroutines(bool endOfFrame)
        {
            int frame = Time.frameCount;

            foreach (Coroutine co in m_Coroutines.ToArray())
            {
                if (co.m_Done || co.m_Owner.m_Destroyed)
                {
                    continue;
                }

                bool ready;

                if (endOfFrame)
                {
                    ready = co.m_Wait == WaitKind.EndOfFrame && frame >= co.m_WaitFrame;
                }
                else
                {
                    switch (co.m_Wait)
                    {
                        case WaitKind.NextFrame:
                            ready = frame > co.m_WaitFrame;
                            break;
                        case WaitKind.ScaledTime:
                            ready = frame > co.m_WaitFrame && Time.m_Time >= co.m_WaitUntil - TimeEpsilon;
                            break;
                        case WaitKind.Operation:
                            ready = ((AsyncOperation)co.m_WaitTarget).isDone;
                            break;
                        default:
                            ready = false;
                            break;
                    }
                }

                if (ready)
                {
                    Step(co);
                }
            }
        }
    }
}
