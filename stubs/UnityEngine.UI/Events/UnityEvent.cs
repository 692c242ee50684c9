// Stand-in for Unity's UnityEvent, UnityEvent<T0> and UnityAction: runtime listeners plus persistent (scene-wired) calls.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public abstract class UnityEventBase
    {
        sealed class PersistentCall
        {
            public Object target;
            public string methodName;
            public object argument;
            public bool hasArgument;
        }

        readonly List<PersistentCall> persistentCalls = new List<PersistentCall>();
        readonly List<Delegate> runtimeCalls = new List<Delegate>();

        protected void AddCall(Delegate call)
        {
            if (call != null) runtimeCalls.Add(call);
        }

        protected void RemoveCall(Delegate call)
        {
            runtimeCalls.RemoveAll(d => d.Equals(call));
        }

        public void RemoveAllListeners() { runtimeCalls.Clear(); }

        public int GetPersistentEventCount() { return persistentCalls.Count; }
        public Object GetPersistentTarget(int index) { return persistentCalls[index].target; }
        public string GetPersistentMethodName(int index) { return persistentCalls[index].methodName; }

        // A call wired in a scene or prefab, as Unity's inspector would: a public method of the target, called
        // with the given argument, or with the event's own argument when none is given. It survives RemoveAllListeners.
        public void AddPersistentListener(Object target, string methodName)
        {
            persistentCalls.Add(new PersistentCall { target = target, methodName = methodName });
        }

        public void AddPersistentListener(Object target, string methodName, object argument)
        {
            persistentCalls.Add(new PersistentCall { target = target, methodName = methodName, argument = argument, hasArgument = true });
        }

        public void SetPersistentTarget(int index, Object target) { persistentCalls[index].target = target; }

        protected Delegate[] RuntimeCallsSnapshot() { return runtimeCalls.ToArray(); }

        protected void InvokePersistent(object[] eventArgs)
        {
            foreach (PersistentCall call in persistentCalls.ToArray())
            {
                if (call.target == null) continue;
                object[] args = call.hasArgument ? new[] { call.argument } : eventArgs;
                MethodInfo method = FindMethod(call.target.GetType(), call.methodName, args);
                if (method == null)
                {
                    Debug.LogError("Missing method " + call.methodName + " on " + call.target.GetType().Name);
                    continue;
                }
                method.Invoke(call.target, method.GetParameters().Length == 0 ? null : args);
            }
        }

        static MethodInfo FindMethod(Type type, string name, object[] args)
        {
            MethodInfo withoutArgs = null;
            foreach (MethodInfo m in type.GetMethods(BindingFlags.Public | BindingFlags.Instance))
            {
                if (m.Name != name) continue;
                ParameterInfo[] ps = m.GetParameters();
                if (ps.Length == 0) withoutArgs = m;
                else if (ps.Length == args.Length && Fits(ps, args)) return m;
            }
            return withoutArgs;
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
        public void RemoveListener(UnityAction call) { RemoveCall(call); }

        public void Invoke()
        {
            InvokePersistent(new object[0]);
            foreach (Delegate call in RuntimeCallsSnapshot()) ((UnityAction)call)();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { AddCall(call); }
        public void RemoveListener(UnityAction<T0> call) { RemoveCall(call); }

        public void Invoke(T0 arg0)
        {
            InvokePersistent(new object[] { arg0 });
            foreach (Delegate call in RuntimeCallsSnapshot()) ((UnityAction<T0>)call)(arg0);
        }
    }
}
