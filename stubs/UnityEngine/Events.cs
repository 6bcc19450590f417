// Part of the Unity engine stand-in: UnityEvent with persistent calls (bound as the editor binds them) and runtime listeners.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);
    public delegate void UnityAction<T0, T1, T2, T3>(T0 arg0, T1 arg1, T2 arg2, T3 arg3);

    public enum PersistentListenerMode { EventDefined, Void, Object, Int, Float, String, Bool }

    // One call the editor bound: a target (GameObject or component), a method name and an optional argument.
    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string methodName;
        public PersistentListenerMode mode = PersistentListenerMode.Void;
        public Object objectArgument;
        public int intArgument;
        public float floatArgument;
        public string stringArgument;
        public bool boolArgument;

        internal object Argument
        {
            get
            {
                switch (mode)
                {
                    case PersistentListenerMode.Object: return objectArgument;
                    case PersistentListenerMode.Int: return intArgument;
                    case PersistentListenerMode.Float: return floatArgument;
                    case PersistentListenerMode.String: return stringArgument;
                    case PersistentListenerMode.Bool: return boolArgument;
                    default: return null;
                }
            }
        }

        internal void Invoke(object[] eventArgs)
        {
            if (Object.IsNull(target) || string.IsNullOrEmpty(methodName)) return;
            var methods = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .Where(m => m.Name == methodName || m.Name == "set_" + methodName).ToArray();
            MethodInfo method;
            object[] args;
            if (mode == PersistentListenerMode.Void) { method = methods.FirstOrDefault(m => m.GetParameters().Length == 0); args = new object[0]; }
            else if (mode == PersistentListenerMode.EventDefined) { method = methods.FirstOrDefault(m => m.GetParameters().Length == eventArgs.Length); args = eventArgs; }
            else
            {
                var arg = Argument;
                method = methods.FirstOrDefault(m => m.GetParameters().Length == 1 && (arg == null || m.GetParameters()[0].ParameterType.IsInstanceOfType(arg)))
                    ?? methods.FirstOrDefault(m => m.GetParameters().Length == 1);
                args = new[] { method == null ? null : Convert(arg, method.GetParameters()[0].ParameterType) };
            }
            if (method == null) { Debug.LogError("UnityEvent: no method " + methodName + " on " + target.GetType().Name); return; }
            method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
        }

        static object Convert(object arg, Type to)
        {
            if (arg == null || to.IsInstanceOfType(arg)) return arg;
            if (to.IsEnum) return Enum.ToObject(to, arg);
            return System.Convert.ChangeType(arg, to);
        }
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField] internal List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
        [NonSerialized] readonly List<Delegate> m_Listeners = new List<Delegate>();

        protected void Add(Delegate d) { if (d != null) m_Listeners.Add(d); }
        protected void Remove(Delegate d) { var i = m_Listeners.LastIndexOf(d); if (i >= 0) m_Listeners.RemoveAt(i); }
        public void RemoveAllListeners() { m_Listeners.Clear(); }

        // Persistent calls run first, then the listeners added at run time, as in Unity.
        protected void InvokeAll(params object[] args)
        {
            foreach (var call in m_PersistentCalls.ToArray())
                try { call.Invoke(args); } catch (Exception e) { Debug.LogException(e); }
            foreach (var d in m_Listeners.ToArray())
                try { d.DynamicInvoke(args); } catch (TargetInvocationException e) { Debug.LogException(e.InnerException); } catch (Exception e) { Debug.LogException(e); }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { Add(call); }
        public void RemoveListener(UnityAction call) { Remove(call); }
        public void Invoke() { InvokeAll(); }
    }
    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { Add(call); }
        public void RemoveListener(UnityAction<T0> call) { Remove(call); }
        public void Invoke(T0 arg0) { InvokeAll(arg0); }
    }
    /// <summary>
    /// Unlike Unity's, these events with two or more arguments have no Invoke, so nothing in this
    /// stub runs their persistent calls or listeners.
    /// </summary>
    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) { Add(call); }
        public void RemoveListener(UnityAction<T0, T1> call) { Remove(call); }
    }
    [Serializable]
    public class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2> call) { Add(call); }
        public void RemoveListener(UnityAction<T0, T1, T2> call) { Remove(call); }
    }
    [Serializable]
    public class UnityEvent<T0, T1, T2, T3> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2, T3> call) { Add(call); }
        public void RemoveListener(UnityAction<T0, T1, T2, T3> call) { Remove(call); }
    }
}
