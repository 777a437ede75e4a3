// Stand-in for UnityEngine (Unity 4): the player loop behind StandIn.Frame — lifecycle messages,
// activation, deferred destruction, coroutines, SendMessage, the physics step after FixedUpdate.
// Written for this project; it is not Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal sealed class LifeInfo
    {
        public MethodInfo Awake, OnEnable, Start, Update, FixedUpdate, LateUpdate, OnDisable, OnDestroy;
        static readonly Dictionary<Type, LifeInfo> cache = new Dictionary<Type, LifeInfo>();
        const BindingFlags Flags = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        public static LifeInfo For(Type type)
        {
            if (cache.TryGetValue(type, out var info)) return info;
            info = new LifeInfo
            {
                Awake = Find(type, "Awake"), OnEnable = Find(type, "OnEnable"), Start = Find(type, "Start"),
                Update = Find(type, "Update"), FixedUpdate = Find(type, "FixedUpdate"), LateUpdate = Find(type, "LateUpdate"),
                OnDisable = Find(type, "OnDisable"), OnDestroy = Find(type, "OnDestroy"),
            };
            cache[type] = info;
            return info;
        }

        static MethodInfo Find(Type type, string name)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                var m = t.GetMethod(name, Flags, null, Type.EmptyTypes, null);
                if (m != null && !m.IsGenericMethodDefinition) return m;
            }
            return null;
        }

        static readonly Dictionary<(Type, string), MethodInfo[]> messageCache = new Dictionary<(Type, string), MethodInfo[]>();

        public static MethodInfo[] Receivers(Type type, string name)
        {
            if (messageCache.TryGetValue((type, name), out var ms)) return ms;
            var list = new List<MethodInfo>();
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var m in t.GetMethods(Flags))
                    if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1) list.Add(m);
            ms = list.ToArray();
            messageCache[(type, name)] = ms;
            return ms;
        }
    }

    internal static class Runtime
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> updaters = new List<MonoBehaviour>();
        internal static readonly List<MonoBehaviour> fixedUpdaters = new List<MonoBehaviour>();
        internal static readonly List<MonoBehaviour> lateUpdaters = new List<MonoBehaviour>();
        internal static readonly List<Collider> colliders = new List<Collider>();
        internal static readonly List<Rigidbody> bodies = new List<Rigidbody>();
        internal static readonly List<Camera> cameras = new List<Camera>();
        internal static List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static bool needCompact;
        internal static int frameCount;
        internal static double time;
        internal static float unscaledDeltaTime;
        static double fixedAccumulator;

        internal static void RegisterObject(GameObject g) { objects.Add(g); }

        internal static void RegisterComponent(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                var life = mb.m_Life = LifeInfo.For(mb.GetType());
                if (life.Update != null) updaters.Add(mb);
                if (life.FixedUpdate != null) fixedUpdaters.Add(mb);
                if (life.LateUpdate != null) lateUpdaters.Add(mb);
            }
            else if (c is Collider col) colliders.Add(col);
            else if (c is Rigidbody body) bodies.Add(body);
            else if (c is Camera cam) cameras.Add(cam);
        }

        /// <summary>
        /// Exceptions thrown from lifecycle methods, messages and coroutines are unwrapped from
        /// reflection's TargetInvocationException and printed to standard error as type, message
        /// and stack trace, and the failing call then yields null. Unity instead reports such
        /// exceptions in its own console through its logger.
        /// </summary>
        internal static void LogException(Exception e)
        {
            if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            Console.Error.WriteLine(e.GetType().FullName + ": " + e.Message + "\n" + e.StackTrace);
        }

        internal static object Call(MonoBehaviour mb, MethodInfo m)
        {
            if (m == null) return null;
            try { return m.Invoke(mb, null); }
            catch (Exception e) { LogException(e); return null; }
        }

        // ---- activation ----

        internal static void AwakeAndEnable(MonoBehaviour mb)
        {
            if (!mb.m_Awoken)
            {
                mb.m_Awoken = true;
                Call(mb, mb.m_Life.Awake);
            }
            if (!mb.m_Destroyed && mb.m_Enabled && !mb.m_Live && mb.m_GameObject.InScene && mb.m_GameObject.activeInHierarchy)
            {
                mb.m_Live = true;
                Call(mb, mb.m_Life.OnEnable);
                QueueStart(mb);
            }
        }

        static void QueueStart(MonoBehaviour mb)
        {
            if (mb.m_Started || mb.m_StartQueued) return;
            mb.m_StartQueued = true;
            pendingStart.Add(mb);
        }

        internal static void ActiveChanged(GameObject g, bool wasActive)
        {
            if (!g.InScene) return;
            bool now = g.activeInHierarchy;
            if (now == wasActive) return;
            if (now) ActivateTree(g); else DeactivateTree(g);
        }

        static void ActivateTree(GameObject g)
        {
            foreach (var c in g.m_Components.ToArray())
                if (c is MonoBehaviour mb && !mb.m_Destroyed && g.activeInHierarchy) AwakeAndEnable(mb);
            foreach (var t in g.m_Transform.m_Children.ToArray())
                if (t.m_GameObject.m_ActiveSelf && g.activeInHierarchy) ActivateTree(t.m_GameObject);
        }

        static void DeactivateTree(GameObject g)
        {
            foreach (var c in g.m_Components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || mb.m_Destroyed) continue;
                StopCoroutines(mb);
                if (mb.m_Live) { mb.m_Live = false; Call(mb, mb.m_Life.OnDisable); }
            }
            foreach (var t in g.m_Transform.m_Children.ToArray())
                if (t.m_GameObject.m_ActiveSelf) DeactivateTree(t.m_GameObject);
        }

        internal static void EnabledChanged(MonoBehaviour mb)
        {
            GameObject g = mb.m_GameObject;
            if (g is null || !mb.m_Awoken || !g.InScene || mb.m_Destroyed) return;
            if (mb.m_Enabled)
            {
                if (!mb.m_Live && g.activeInHierarchy)
                {
                    mb.m_Live = true;
                    Call(mb, mb.m_Life.OnEnable);
                    QueueStart(mb);
                }
            }
            else if (mb.m_Live)
            {
                mb.m_Live = false;
                Call(mb, mb.m_Life.OnDisable);
            }
        }

        internal static void MarkPrefabTree(GameObject g)
        {
            g.m_IsPrefab = true;
            foreach (var c in g.m_Components)
                if (c is MonoBehaviour mb) { StopCoroutines(mb); mb.m_Live = false; }
            foreach (var t in g.m_Transform.m_Children) MarkPrefabTree(t.m_GameObject);
            needCompact = true;
        }

        // ---- destruction ----

        internal static void DestroyNow(Object o)
        {
            if (o.m_Destroyed) return;
            if (o is GameObject g)
            {
                Transform p = g.m_Transform.m_Parent;
                if (!(p is null)) { p.m_Children.Remove(g.m_Transform); g.m_Transform.m_Parent = null; }
                DestroyTree(g);
            }
            else if (o is Transform)
            {
                o.m_DestroyQueued = false;
                Debug.Log("Can't destroy Transform component of '" + o.name + "'. Destroy the GameObject instead.");
            }
            else if (o is Component c)
            {
                DestroyComponent(c);
                c.m_GameObject?.m_Components.Remove(c);
            }
            else o.m_Destroyed = true;
            needCompact = true;
        }

        static void DestroyTree(GameObject g)
        {
            foreach (var t in g.m_Transform.m_Children.ToArray()) DestroyTree(t.m_GameObject);
            foreach (var c in g.m_Components.ToArray()) DestroyComponent(c);
            g.m_Destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c.m_Destroyed) return;
            if (c is MonoBehaviour mb)
            {
                StopCoroutines(mb);
                if (mb.m_Live) { mb.m_Live = false; Call(mb, mb.m_Life.OnDisable); }
                if (mb.m_Awoken && !mb.m_GameObject.m_IsPrefab) Call(mb, mb.m_Life.OnDestroy);
            }
            c.m_Destroyed = true;
        }

        static void Compact()
        {
            needCompact = false;
            objects.RemoveAll(g => g.m_Destroyed);
            Predicate<MonoBehaviour> dead = mb => mb.m_Destroyed || mb.m_GameObject.m_IsPrefab;
            updaters.RemoveAll(dead);
            fixedUpdaters.RemoveAll(dead);
            lateUpdaters.RemoveAll(dead);
            colliders.RemoveAll(c => c.m_Destroyed || c.m_GameObject.m_IsPrefab);
            bodies.RemoveAll(b => b.m_Destroyed || b.m_GameObject.m_IsPrefab);
            cameras.RemoveAll(c => c.m_Destroyed || c.m_GameObject.m_IsPrefab);
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("StartCoroutine: routine is null");
            GameObject g = mb.m_GameObject;
            if (mb.m_Destroyed || g is null || !g.InScene || !g.activeInHierarchy)
            {
                Debug.Log("Coroutine couldn't be started because the the game object '" + (g is null ? "" : g.m_Name) + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = mb };
            co.stack.Push(routine);
            (mb.m_Coroutines ??= new List<Coroutine>()).Add(co);
            coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour mb)
        {
            if (mb.m_Coroutines == null) return;
            foreach (var co in mb.m_Coroutines) co.done = true;
            mb.m_Coroutines.Clear();
        }

        static void Finish(Coroutine co)
        {
            co.done = true;
            co.owner.m_Coroutines?.Remove(co);
        }

        static void Step(Coroutine co)
        {
            while (!co.done)
            {
                IEnumerator top = co.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { LogException(e); Finish(co); return; }
                if (co.done) return;
                if (!moved)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) { Finish(co); return; }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested) { co.stack.Push(nested); continue; }
                // Any yielded value other than a nested enumerator, WaitForSeconds or a Coroutine
                // resumes in the next frame's coroutine pass, after Update. That includes
                // WaitForEndOfFrame and WaitForFixedUpdate, unlike Unity, where WaitForEndOfFrame
                // resumes at the end of the same frame and WaitForFixedUpdate resumes after the
                // next physics step.
                co.waitFrame = frameCount;
                co.waitUntil = y is WaitForSeconds w ? time + w.seconds : -1;
                co.waitFor = y as Coroutine;
                return;
            }
        }

        static void CoroutinePass()
        {
            int n = coroutines.Count;
            for (int i = 0; i < n && i < coroutines.Count; i++)
            {
                var co = coroutines[i];
                if (co.done) continue;
                if (frameCount <= co.waitFrame) continue;
                if (co.waitUntil >= 0 && time + 1e-7 < co.waitUntil) continue;
                if (co.waitFor != null && !co.waitFor.done) continue;
                Step(co);
            }
            coroutines.RemoveAll(c => c.done);
        }

        // ---- SendMessage ----

        internal static bool SendTo(MonoBehaviour mb, string name, object value)
        {
            MethodInfo zero = null, one = null;
            foreach (var m in LifeInfo.Receivers(mb.GetType(), name))
            {
                var ps = m.GetParameters();
                if (ps.Length == 0) { if (zero == null) zero = m; }
                else if (one == null)
                {
                    Type pt = ps[0].ParameterType;
                    if (value == null ? !pt.IsValueType : pt.IsInstanceOfType(value)) one = m;
                }
            }
            MethodInfo pick = value != null ? (one ?? zero) : (zero ?? one);
            if (pick == null) return false;
            try { pick.Invoke(mb, pick.GetParameters().Length == 0 ? null : new[] { value }); }
            catch (Exception e) { LogException(e); }
            return true;
        }

        // ---- player loop ----

        static void StartPass()
        {
            while (pendingStart.Count > 0)
            {
                var batch = pendingStart;
                pendingStart = new List<MonoBehaviour>();
                foreach (var mb in batch)
                {
                    mb.m_StartQueued = false;
                    if (mb.m_Destroyed || mb.m_Started || !mb.m_Live) continue;
                    mb.m_Started = true;
                    if (Call(mb, mb.m_Life.Start) is IEnumerator routine) StartCoroutine(mb, routine);
                }
            }
        }

        static void Pass(List<MonoBehaviour> list, Func<LifeInfo, MethodInfo> which)
        {
            int n = list.Count;
            for (int i = 0; i < n && i < list.Count; i++)
            {
                var mb = list[i];
                if (mb.m_Live && mb.m_Started && !mb.m_Destroyed) Call(mb, which(mb.m_Life));
            }
        }

        static readonly Func<LifeInfo, MethodInfo> upd = l => l.Update, fix = l => l.FixedUpdate, late = l => l.LateUpdate;

        internal static void Frame(float deltaTime)
        {
            frameCount++;
            unscaledDeltaTime = deltaTime;
            float scaled = deltaTime * Time.s_TimeScale;
            time += scaled;
            StartPass();
            float fdt = Time.s_FixedDeltaTime;
            if (fdt > 0f)
            {
                fixedAccumulator += scaled;
                // The number of fixed steps per frame has no upper bound, because the accumulator
                // takes the whole scaled deltaTime. For example, Frame(1) with fixedDeltaTime 0.02
                // runs about 50 FixedUpdate and physics steps. Unity instead limits a frame's time
                // by Time.maximumDeltaTime.
                while (fixedAccumulator >= fdt - 1e-6)
                {
                    fixedAccumulator -= fdt;
                    Pass(fixedUpdaters, fix);
                    Physics.Step(fdt);
                }
            }
            StartPass();
            Pass(updaters, upd);
            CoroutinePass();
            Pass(lateUpdaters, late);
            while (pendingDestroy.Count > 0)
            {
                var batch = pendingDestroy.ToArray();
                pendingDestroy.Clear();
                foreach (var o in batch) DestroyNow(o);
            }
            if (needCompact) Compact();
            Input.EndFrame();
        }

        internal static void Restart()
        {
            time = fixedAccumulator = 0;
            frameCount = 0;
            unscaledDeltaTime = 0f;
            Time.s_TimeScale = 1f;
            Array.Clear(Input.held, 0, Input.held.Length);
            Input.EndFrame();
        }

        /// <summary>
        /// Every object that is not a prefab is flagged destroyed at once, with its coroutines
        /// stopped and no OnDisable or OnDestroy call. Unity's level load calls OnDisable and
        /// OnDestroy on the objects it unloads.
        /// </summary>
        internal static void UnloadAll()
        {
            foreach (var g in objects)
            {
                if (g.m_IsPrefab) continue;
                foreach (var c in g.m_Components)
                {
                    if (c is MonoBehaviour mb) { StopCoroutines(mb); mb.m_Live = false; }
                    c.m_Destroyed = true;
                }
                g.m_Destroyed = true;
            }
            foreach (var g in objects)
            {
                Transform p = g.m_Transform?.m_Parent;
                if (!g.m_Destroyed && !(p is null) && p.m_Destroyed) { p.m_Children.Remove(g.m_Transform); g.m_Transform.m_Parent = null; g.m_Transform.SetDirty(); }
            }
            pendingStart.Clear();
            pendingDestroy.Clear();
            coroutines.Clear();
            Compact();
            if (StandIn.PendingLevel >= 0) Application.s_LoadedLevel = StandIn.PendingLevel;
        }
    }
}
