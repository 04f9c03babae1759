// Stand-in for UnityEngine.Events: events with runtime listeners (AddListener) and the persistent
// calls that a scene wires in the Inspector (StandIn.Wiring.Persistent), copied by Instantiate with
// their targets remapped.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using StandIn;

namespace UnityEngine.Events
{
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    internal class PersistentCall
    {
        public Object target;
        public string methodName;
        public bool hasArgument;
        public int intArgument;
        public float floatArgument;
        public string stringArgument;
        public bool boolArgument;
        public Object objectArgument;

        internal object Argument(Type type)
        {
            if (type == typeof(int)) return intArgument;
            if (type == typeof(float)) return floatArgument;
            if (type == typeof(string)) return stringArgument;
            if (type == typeof(bool)) return boolArgument;
            return objectArgument;
        }

        internal void Call(object[] args)
        {
            if (Object.IsNull(target)) return;
            MethodInfo method = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)
                .Where(m => m.Name == methodName)
                .OrderByDescending(m => m.GetParameters().Length == args.Length)
                .FirstOrDefault(m => m.GetParameters().Length == (hasArgument ? 1 : args.Length) || m.GetParameters().Length == 0);
            if (method == null)
            {
                Debug.LogError("Missing method " + methodName + " on " + target);
                return;
            }
            ParameterInfo[] ps = method.GetParameters();
            object[] callArgs = ps.Length == 0 ? null : hasArgument ? new[] { Argument(ps[0].ParameterType) } : args;
            try
            {
                method.Invoke(target, callArgs);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField] internal List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
        [NonSerialized] private readonly List<Delegate> listeners = new List<Delegate>();

        internal void Add(Delegate d) { listeners.Add(d); }

        internal void Raise(params object[] args)
        {
            foreach (PersistentCall call in m_PersistentCalls.ToList()) call.Call(args);
            foreach (Delegate d in listeners.ToList()) d.DynamicInvoke(args.Length == 0 ? null : args);
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        /// <summary>
        /// A parameterless event takes no runtime listeners here, having no AddListener, unlike
        /// Unity's UnityEvent, so only Wiring's persistent calls run.
        /// </summary>
        public void Invoke() { Raise(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        /// <summary>
        /// This stub has AddListener only, with no RemoveListener or RemoveAllListeners as Unity's
        /// UnityEvent&lt;T0&gt; has, so a runtime listener stays for the event's life.
        /// </summary>
        public void AddListener(UnityAction<T0> call) { Add(call); }

        public void Invoke(T0 arg0) { Raise(arg0); }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        /// <summary>
        /// No AddListener exists here for two-argument events, unlike Unity's UnityEvent&lt;T0,
        /// T1&gt;, so only persistent calls from Wiring reach them.
        /// </summary>
        public void Invoke(T0 arg0, T1 arg1) { Raise(arg0, arg1); }
    }
}

namespace StandIn
{
    /// <summary>What the scene's Inspector wires: persistent listeners on UnityEvents.</summary>
    public static class Wiring
    {
        public static void Persistent(UnityEngine.Events.UnityEventBase e, UnityEngine.Object target, string methodName)
        {
            e.m_PersistentCalls.Add(new UnityEngine.Events.PersistentCall { target = target, methodName = methodName });
        }

        public static void Persistent(UnityEngine.Events.UnityEventBase e, UnityEngine.Object target, string methodName, object argument)
        {
            var call = new UnityEngine.Events.PersistentCall { target = target, methodName = methodName, hasArgument = true };
            if (argument is int i) call.intArgument = i;
            else if (argument is float f) call.floatArgument = f;
            else if (argument is string s) call.stringArgument = s;
            else if (argument is bool b) call.boolArgument = b;
            else call.objectArgument = argument as UnityEngine.Object;
            e.m_PersistentCalls.Add(call);
        }
    }
}
