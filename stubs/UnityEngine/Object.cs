// Stand-in for Unity's UnityEngine.Object: names, identity, the destroyed-is-null test, Instantiate, Destroy and Find.
using System;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        static int _nextInstanceID = 1;
        readonly int _instanceID = _nextInstanceID++;
        [NonSerialized] internal bool _destroyed;
        [NonSerialized] string _name;

        public virtual string name { get { return _name; } set { _name = value; } }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        static bool isNull(Object o) { return ReferenceEquals(o, null) || o._destroyed; }
        public static implicit operator bool(Object o) { return !isNull(o); }
        public static bool operator ==(Object a, Object b)
        {
            bool an = isNull(a), bn = isNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object other)
        {
            Object o = other as Object;
            if (o == null && other != null && !(other is Object)) return false;
            return this == o;
        }
        public override int GetHashCode() { return _instanceID; }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t) { if (!isNull(obj)) UnityHost.scheduleDestroy(obj, t); }
        public static void DestroyImmediate(Object obj) { if (!isNull(obj)) UnityHost.destroyNow(obj); }
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            // Marks the root of target's hierarchy even when target is a child object. Unity
            // applies DontDestroyOnLoad only to root objects and logs a warning otherwise.
            if (go != null) go.transform.root.gameObject._dontDestroyOnLoad = true;
        }

        public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
        public static Object Instantiate(Object original) { return UnityHost.instantiate(original, null, false, null, null); }

        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
        public static Object FindObjectOfType(Type type) { return UnityHost.findObjectsOfType(type).FirstOrDefault(); }
        public static T[] FindObjectsOfType<T>() where T : Object { return UnityHost.findObjectsOfType(typeof(T)).Cast<T>().ToArray(); }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
        public static ScriptableObject CreateInstance(Type type) { return (ScriptableObject)Activator.CreateInstance(type, true); }
    }
}
