// Part of the Unity engine stand-in: the frame loop, MonoBehaviour messages, coroutines, Invoke, Destroy and Time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool m_Awoken, m_Live, m_Started;

        public Coroutine StartCoroutine(IEnumerator routine) { return Runtime.StartCoroutine(this, routine, null); }
        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
        public Coroutine StartCoroutine(string methodName, object value)
        {
            var routine = Messages.Call(this, methodName, value, true, -1) as IEnumerator;
            return routine == null ? null : Runtime.StartCoroutine(this, routine, methodName);
        }
        public void StopCoroutine(Coroutine routine) { Runtime.StopCoroutines(this, c => c == routine); }
        public void StopCoroutine(string methodName) { Runtime.StopCoroutines(this, c => c.m_Method == methodName); }
        public void StopAllCoroutines() { Runtime.StopCoroutines(this, c => true); }

        public void Invoke(string methodName, float time) { Runtime.AddInvoke(this, methodName, time); }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal string m_Method;
        internal Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal bool m_Done;
        internal int m_Phase, m_MinFrame;
        internal Func<bool> m_Ready;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }
    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting { get { return !m_Predicate(); } }
    }
    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitWhile(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting { get { return m_Predicate(); } }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal bool m_Done;
        internal float m_Progress;
        public bool isDone { get { return m_Done; } }
        public float progress { get { return m_Done ? 1f : m_Progress; } }
        /// <summary>
        /// This flag has no effect here. In Unity, setting it false holds a scene load at 0.9
        /// progress and leaves isDone false.
        /// </summary>
        public bool allowSceneActivation { get; set; } = true;
        /// <summary>
        /// A handler added after Finish is never called here, whereas Unity calls a late handler at
        /// once.
        /// </summary>
        public event Action<AsyncOperation> completed;
        internal void Finish()
        {
            m_Done = true;
            var c = completed; if (c != null) c(this);
        }
    }

    public static class Time
    {
        /// <summary>
        /// The frame time stays at one thirtieth of a second whatever the real time, whereas Unity
        /// measures it each frame.
        /// </summary>
        internal static float s_Time, s_Unscaled, s_FrameTime = 1f / 30f;
        internal static int s_Frame;
        public static float timeScale { get; set; } = 1f;
        public static float deltaTime { get { return s_FrameTime * timeScale; } }
        public static float unscaledDeltaTime { get { return s_FrameTime; } }
        public static float time { get { return s_Time; } }
        public static float unscaledTime { get { return s_Unscaled; } }
        /// <summary>
        /// Here fixedTime follows time and FixedUpdate runs once per frame, whereas Unity steps
        /// fixedTime in fixed timesteps and may run FixedUpdate zero or several times a frame.
        /// </summary>
        public static float fixedTime { get { return s_Time; } }
        public static int frameCount { get { return s_Frame; } }
    }

    // Finds Unity messages (Awake, Start, Update, ...) by name on the most derived class, private ones too.
    internal static class Messages
    {
        static readonly Dictionary<(Type, string, int), MethodInfo> s_Cache = new Dictionary<(Type, string, int), MethodInfo>();

        // arity: the parameter count the message has (0 or 1); -1 takes either, as SendMessage does.
        internal static MethodInfo Find(Type type, string name, int arity)
        {
            MethodInfo m;
            if (s_Cache.TryGetValue((type, name, arity), out m)) return m;
            for (var t = type; m == null && t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
                m = t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .Where(x => x.Name == name && (arity < 0 ? x.GetParameters().Length <= 1 : x.GetParameters().Length == arity) && !x.IsGenericMethodDefinition)
                    .OrderBy(x => x.GetParameters().Length).FirstOrDefault();
            return s_Cache[(type, name, arity)] = m;
        }

        // Calls the message; exceptions are logged as Unity logs them. Returns the method's result.
        internal static object Call(Object target, string name, object arg, bool required = false, int arity = 0)
        {
            var m = Find(target.GetType(), name, arity);
            if (m == null)
            {
                if (required) Debug.LogError("Method '" + name + "' not found on " + target.GetType().Name);
                return null;
            }
            var ps = m.GetParameters();
            try
            {
                return m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, ps.Length == 0 ? null : new[] { arg ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) }, null);
            }
            catch (Exception e) { Debug.LogException(e); return null; }
        }

        internal static bool Send(Object target, string name, object arg, int arity = 0)
        {
            if (Find(target.GetType(), name, arity) == null) return false;
            Call(target, name, arg, false, arity);
            return true;
        }
    }

    internal static class Runtime
    {
        static readonly List<GameObject> s_Objects = new List<GameObject>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        internal static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
        static readonly List<KeyValuePair<Object, float>> s_DestroyQueue = new List<KeyValuePair<Object, float>>();
        static List<Action> s_NextFrame = new List<Action>();
        static List<Action> s_EndOfFrame = new List<Action>();
        const int PhaseFixed = 0, PhaseUpdate = 1, PhaseEndOfFrame = 2;
        static int s_Phase = PhaseUpdate;

        internal sealed class InvokeEntry { public MonoBehaviour Owner; public string Method; public float Due; }

        internal static void Register(GameObject go) { s_Objects.Add(go); }
        internal static IEnumerable<GameObject> SceneObjects() { return s_Objects.Where(g => !g.m_Destroyed && !g.m_Dying).ToArray(); }
        internal static int RootIndex(Transform t) { return s_Objects.Where(g => !g.m_Destroyed && g.transform.m_Parent == null).ToList().IndexOf(t.gameObject); }

        // Work to do at the start of the next frame (asynchronous loads complete there) or at the end of this one.
        static readonly object s_Gate = new object();
        internal static void NextFrame(Action a) { lock (s_Gate) s_NextFrame.Add(a); }
        internal static void EndOfFrame(Action a) { lock (s_Gate) s_EndOfFrame.Add(a); }
        static List<Action> Take(ref List<Action> list) { lock (s_Gate) { var taken = list; list = new List<Action>(); return taken; } }

        static IEnumerable<MonoBehaviour> Behaviours(GameObject go)
        {
            foreach (var c in go.m_Components.ToArray()) { var mb = c as MonoBehaviour; if (mb != null) yield return mb; }
            foreach (var child in go.transform.m_Children.ToArray())
                foreach (var mb in Behaviours(child.gameObject)) yield return mb;
        }

        // Brings every behaviour below go in line with its active/enabled state: Awake, OnEnable, OnDisable.
        internal static int s_Suspended;
        internal static void Activate(GameObject go)
        {
            if (go.m_IsAsset || go.m_Destroyed || s_Suspended > 0) return;
            foreach (var mb in Behaviours(go).ToArray()) Refresh(mb);
        }
        internal static void Refresh(MonoBehaviour mb)
        {
            if (mb.m_Destroyed) return;
            var go = mb.gameObject;
            bool goActive = !go.m_IsAsset && !go.m_Destroyed && go.activeInHierarchy;
            if (goActive && !mb.m_Awoken)
            {
                mb.m_Awoken = true;
                Messages.Call(mb, "Awake", null);
                goActive = !go.m_Destroyed && go.activeInHierarchy;
            }
            bool live = goActive && mb.enabled && mb.m_Awoken && !mb.m_Destroyed;
            if (live && !mb.m_Live) { mb.m_Live = true; Messages.Call(mb, "OnEnable", null); }
            else if (!live && mb.m_Live) { mb.m_Live = false; Messages.Call(mb, "OnDisable", null); }
            if (!goActive) StopCoroutines(mb, c => true);
        }
        internal static void EnabledChanged(Behaviour b) { var mb = b as MonoBehaviour; if (mb != null) Refresh(mb); }

        internal static IEnumerable<MonoBehaviour> LiveBehaviours()
        {
            var list = new List<MonoBehaviour>();
            foreach (var go in s_Objects.ToArray())
                if (!go.m_Destroyed)
                    foreach (var c in go.m_Components) { var mb = c as MonoBehaviour; if (mb != null && mb.m_Live) list.Add(mb); }
            return list;
        }

        // Real time each frame leaves to other threads (thread-pool work, sockets), in milliseconds.
        internal static int s_FramePause = 1;

        internal static void Step()
        {
            if (s_FramePause > 0) System.Threading.Thread.Sleep(s_FramePause);
            Time.s_Frame++;
            Time.s_Time += Time.deltaTime;
            Time.s_Unscaled += Time.s_FrameTime;
            foreach (var a in Take(ref s_NextFrame)) Guard(a);

            s_Phase = PhaseFixed;
            foreach (var mb in LiveBehaviours()) if (mb.m_Started && mb.m_Live) Messages.Call(mb, "FixedUpdate", null);
            ResumeCoroutines(PhaseFixed);

            s_Phase = PhaseUpdate;
            foreach (var mb in LiveBehaviours())
                if (!mb.m_Started && mb.m_Live)
                {
                    mb.m_Started = true;
                    var r = Messages.Call(mb, "Start", null) as IEnumerator;
                    if (r != null) StartCoroutine(mb, r, null);
                }
            foreach (var mb in LiveBehaviours()) if (mb.m_Started && mb.m_Live) Messages.Call(mb, "Update", null);
            foreach (var go in s_Objects.ToArray())
                if (!go.m_Destroyed)
                    foreach (var a in go.m_Components.OfType<Animator>().ToArray()) a.StepEvents(go.activeInHierarchy && a.enabled);
            RunInvokes();
            ResumeCoroutines(PhaseUpdate);
            foreach (var mb in LiveBehaviours()) if (mb.m_Started && mb.m_Live) Messages.Call(mb, "LateUpdate", null);

            s_Phase = PhaseEndOfFrame;
            ResumeCoroutines(PhaseEndOfFrame);
            var due = s_DestroyQueue.Where(d => d.Value <= Time.time).ToList();
            s_DestroyQueue.RemoveAll(d => d.Value <= Time.time);
            foreach (var d in due) if (!Object.IsNull(d.Key)) DestroyNow(d.Key);
            foreach (var a in Take(ref s_EndOfFrame)) Guard(a);
            s_Phase = PhaseUpdate;
        }

        static void Guard(Action a) { try { a(); } catch (Exception e) { Debug.LogException(e); } }

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string method)
        {
            if (routine == null) return null;
            if (Object.IsNull(owner) || !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + (Object.IsNull(owner) ? "null" : owner.name) + "' is inactive!");
                return null;
            }
            var co = new Coroutine { m_Owner = owner, m_Method = method };
            co.m_Stack.Push(routine);
            s_Coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> match)
        {
            foreach (var c in s_Coroutines.ToArray())
                if (c.m_Owner == (object)owner && !c.m_Done && match(c)) { c.m_Done = true; s_Coroutines.Remove(c); }
        }

        static void ResumeCoroutines(int phase)
        {
            foreach (var co in s_Coroutines.ToArray())
            {
                if (co.m_Done || co.m_Phase != phase || co.m_MinFrame > Time.frameCount) continue;
                bool ready;
                try { ready = co.m_Ready == null || co.m_Ready(); }
                catch (Exception e) { Debug.LogException(e); ready = true; }
                if (ready) Advance(co);
            }
        }

        static void Wait(Coroutine co, int phase, int minFrame, Func<bool> ready)
        {
            co.m_Phase = phase; co.m_MinFrame = minFrame; co.m_Ready = ready;
        }

        static void Advance(Coroutine co)
        {
            while (!co.m_Done)
            {
                if (co.m_Stack.Count == 0) { Finish(co); return; }
                var top = co.m_Stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Finish(co); return; }
                if (co.m_Done) return;
                if (!moved) { co.m_Stack.Pop(); continue; }
                var cur = top.Current;
                int frame = Time.frameCount;
                if (cur is IEnumerator) { co.m_Stack.Push((IEnumerator)cur); continue; }
                var other = cur as Coroutine;
                if (other != null) { if (other.m_Done) continue; Wait(co, PhaseUpdate, frame + 1, () => other.m_Done); return; }
                var seconds = cur as WaitForSeconds;
                if (seconds != null) { var until = Time.time + seconds.m_Seconds; Wait(co, PhaseUpdate, frame + 1, () => Time.time >= until - 1e-5f); return; }
                if (cur is WaitForEndOfFrame) { Wait(co, PhaseEndOfFrame, s_Phase == PhaseEndOfFrame ? frame + 1 : frame, null); return; }
                if (cur is WaitForFixedUpdate) { Wait(co, PhaseFixed, frame + 1, null); return; }
                var op = cur as AsyncOperation;
                if (op != null) { Wait(co, PhaseUpdate, frame + 1, () => op.isDone); return; }
                Wait(co, PhaseUpdate, frame + 1, null);
                return;
            }
        }

        static void Finish(Coroutine co) { co.m_Done = true; s_Coroutines.Remove(co); }

        // ---- Invoke ----
        internal static void AddInvoke(MonoBehaviour owner, string method, float delay)
        {
            s_Invokes.Add(new InvokeEntry { Owner = owner, Method = method, Due = Time.time + delay });
        }
        static void RunInvokes()
        {
            foreach (var i in s_Invokes.ToArray())
            {
                if (Object.IsNull(i.Owner)) { s_Invokes.Remove(i); continue; }
                if (i.Due > Time.time + 1e-5f) continue;
                s_Invokes.Remove(i);
                Messages.Call(i.Owner, i.Method, null, true);
            }
        }

        // ---- Destroy ----
        internal static void DestroyLater(Object obj, float t) { s_DestroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + t)); }

        internal static void DestroyNow(Object obj)
        {
            var go = obj as GameObject;
            if (go != null)
            {
                var all = Behaviours(go).ToArray();
                MarkDying(go);
                foreach (var mb in all) if (mb.m_Live) { mb.m_Live = false; Messages.Call(mb, "OnDisable", null); }
                foreach (var mb in all) if (mb.m_Awoken && !mb.m_Destroyed) Messages.Call(mb, "OnDestroy", null);
                MarkDestroyed(go);
                var p = go.transform.m_Parent;
                if (p != null) p.m_Children.Remove(go.transform);
                go.transform.m_Parent = null;
                return;
            }
            var c = obj as Component;
            if (c != null)
            {
                if (c is Transform) { Debug.LogError("Destroying the Transform component is not permitted."); return; }
                var mb = c as MonoBehaviour;
                if (mb != null)
                {
                    if (mb.m_Live) { mb.m_Live = false; Messages.Call(mb, "OnDisable", null); }
                    if (mb.m_Awoken) Messages.Call(mb, "OnDestroy", null);
                    StopCoroutines(mb, x => true);
                }
                c.m_Destroyed = true;
                c.gameObject.m_Components.Remove(c);
                return;
            }
            obj.m_Destroyed = true;
        }

        // An object on its way out is no longer found (FindObjectOfType, Find) by the OnDestroy calls it triggers.
        static void MarkDying(GameObject go)
        {
            go.m_Dying = true;
            foreach (var child in go.transform.m_Children) MarkDying(child.gameObject);
        }

        static void MarkDestroyed(GameObject go)
        {
            foreach (var child in go.transform.m_Children.ToArray()) MarkDestroyed(child.gameObject);
            foreach (var c in go.m_Components)
            {
                var mb = c as MonoBehaviour;
                if (mb != null) StopCoroutines(mb, x => true);
                c.m_Destroyed = true;
            }
            go.m_Destroyed = true;
            s_Objects.Remove(go);
        }

        // Destroys every root that is not kept across scene loads (or every root, for a reset).
        internal static void DestroyRoots(bool all)
        {
            foreach (var go in s_Objects.Where(g => !g.m_Destroyed && g.transform.m_Parent == null && (all || !g.m_DontDestroyOnLoad)).ToArray())
                if (!go.m_Destroyed) DestroyNow(go);
        }

        internal static void Reset()
        {
            // Objects made while others go (a tween runner started from an OnDisable) go too.
            for (var pass = 0; pass < 3 && s_Objects.Any(g => !g.m_Destroyed && g.transform.m_Parent == null); pass++) DestroyRoots(true);
            s_Objects.Clear();
            s_Coroutines.Clear();
            s_Invokes.Clear();
            s_DestroyQueue.Clear();
            s_NextFrame.Clear();
            s_EndOfFrame.Clear();
            Time.s_Frame = 0; Time.s_Time = 0; Time.s_Unscaled = 0; Time.timeScale = 1f;
            Random.Reseed();
        }
    }
}
