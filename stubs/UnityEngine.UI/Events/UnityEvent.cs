// Stand-in for Unity's UnityEvent, UnityEvent<T0>, UnityEvent<T0, T1> and UnityAction: runtime listeners plus persistent (scene- or prefab-wired) calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public abstract class UnityEventBase
    {
        // A call wired as in Unity's inspector: a public method of the target (of a component on it, when the
        // target is a GameObject without that method), called with the argument, converted to the parameter's
        // type, or with the event's own argument when none is given. In a prefab description:
        // "onClick": {"calls": [{"target": "/Path", "method": "Name", "argument": "value"}]}.
        [Serializable]
        sealed class PersistentCall
        {
            public Object target;
            public string method;
            public string argument;
        }

        List<PersistentCall> calls = new List<PersistentCall>();
        List<Delegate> listeners = new List<Delegate>();

        protected void AddCall(Delegate call)
        {
            if (call != null) listeners.Add(call);
        }

        /// <summary>
        /// Unity's UnityEvent also has RemoveListener for a single listener, but this stub can only
        /// clear all runtime listeners at once.
        /// </summary>
        public void RemoveAllListeners() { listeners.Clear(); }

        protected Delegate[] ListenersSnapshot() { return listeners.ToArray(); }

        protected void InvokePersistent(object[] eventArgs)
        {
            foreach (PersistentCall call in calls.ToArray())
            {
                if (call.target == null) continue;
                object receiver = call.target;
                MethodInfo method = FindMethod(receiver.GetType(), call, eventArgs);
                GameObject go = call.target as GameObject;
                if (method == null && go != null)
                {
                    foreach (Component c in go.GetComponents<Component>())
                    {
                        method = FindMethod(c.GetType(), call, eventArgs);
                        if (method != null) { receiver = c; break; }
                    }
                }
                if (method == null)
                {
                    Debug.LogError("UnityEvent: no public method " + call.method + " on " + call.target.name);
                    continue;
                }
                ParameterInfo[] ps = method.GetParameters();
                object[] args = ps.Length == 0 ? null : call.argument != null ? new[] { Convert(call.argument, ps[0].ParameterType) } : eventArgs;
                method.Invoke(receiver, args);
            }
        }

        static MethodInfo FindMethod(Type type, PersistentCall call, object[] eventArgs)
        {
            MethodInfo withoutArgs = null;
            foreach (MethodInfo m in type.GetMethods(BindingFlags.Public | BindingFlags.Instance))
            {
                if (m.Name != call.method) continue;
                ParameterInfo[] ps = m.GetParameters();
                if (ps.Length == 0) withoutArgs = m;
                else if (ps.Length == 1 && call.argument != null && IsConvertible(ps[0].ParameterType)) return m;
                else if (call.argument == null && ps.Length == eventArgs.Length && Fits(ps, eventArgs)) return m;
            }
            return withoutArgs;
        }

        static bool IsConvertible(Type t) { return t == typeof(string) || t.IsPrimitive || t.IsEnum; }

        static object Convert(string value, Type type)
        {
            if (type == typeof(string)) return value;
            if (type.IsEnum) return Enum.Parse(type, value);
            return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        static bool Fits(ParameterInfo[] ps, object[] args)
        {
            for (int i = 0; i < ps.Length; i++)
            {
                if (args[i] == null) { if (ps[i].ParameterType.IsValueType) return false; }
                else if (!ps[i].ParameterType.IsInstanceOfType(args[i])) return false;
            }
            return true;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { AddCall(call); }

        public void Invoke()
        {
            InvokePersistent(new object[0]);
            foreach (Delegate call in ListenersSnapshot()) ((UnityAction)call)();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        /// <summary>
        /// This stub has no AddListener, unlike Unity's UnityEvent&lt;T0&gt;, which takes a
        /// UnityAction&lt;T0&gt;.
        /// </summary>
        public void Invoke(T0 arg0)
        {
            InvokePersistent(new object[] { arg0 });
            foreach (Delegate call in ListenersSnapshot()) ((UnityAction<T0>)call)(arg0);
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) { AddCall(call); }

        public void Invoke(T0 arg0, T1 arg1)
        {
            InvokePersistent(new object[] { arg0, arg1 });
            foreach (Delegate call in ListenersSnapshot()) ((UnityAction<T0, T1>)call)(arg0, arg1);
        }
    }
}
