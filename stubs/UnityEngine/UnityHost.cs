// Stand-in for the Unity player loop: scene objects, messages found by name, coroutines, Invoke, Destroy, scenes built by
// the host's registered builders, and runFrame(), the one stand-in-only call that advances a frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class UnityHost
    {
        static readonly List<GameObject> _objects = new List<GameObject>();
        static readonly List<MonoBehaviour> _behaviours = new List<MonoBehaviour>();
        static readonly List<MonoBehaviour> _deferred = new List<MonoBehaviour>();
        static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        static readonly List<Invocation> _invocations = new List<Invocation>();
        static readonly List<KeyValuePair<Object, float>> _toDestroy = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<string, Action> _sceneBuilders = new Dictionary<string, Action>();
        static readonly List<string> _sceneOrder = new List<string>();
        static readonly List<KeyValuePair<string, bool>> _pendingScenes = new List<KeyValuePair<string, bool>>();
        static readonly Dictionary<string, MethodInfo> _methods = new Dictionary<string, MethodInfo>();
        static int _deferDepth;

        /// <summary>Exceptions thrown by game code inside messages, coroutines and invokes; logged and kept, as Unity keeps running.</summary>
        public static readonly List<Exception> exceptions = new List<Exception>();
        public static float frameStep = 1f / 30f;
        internal static bool creatingAssets;
        internal static string currentSceneName = "";
        internal static string loadedLevelName = "";

        class Invocation { public MonoBehaviour owner; public string method; public float at; public float repeat; }

        // ---- scenes ----
        public static void registerScene(string name, Action build)
        {
            _sceneBuilders[name] = build;
            if (!_sceneOrder.Contains(name)) _sceneOrder.Add(name);
        }
        internal static int sceneIndex(string name) { return _sceneOrder.IndexOf(name); }
        internal static void requestScene(string name, bool additive) { _pendingScenes.Add(new KeyValuePair<string, bool>(name, additive)); }

        /// <summary>Loads a scene at once, as the player does with the first scene.</summary>
        public static void loadScene(string name, bool additive = false)
        {
            Action build;
            if (!_sceneBuilders.TryGetValue(name, out build))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            if (!additive)
            {
                foreach (GameObject go in _objects.Where(g => g.transform.parent == null && !g._dontDestroyOnLoad).ToList()) destroyNow(go);
                loadedLevelName = name;
            }
            string previous = currentSceneName;
            currentSceneName = name;
            _deferDepth++;
            try { build(); }
            catch (Exception e) { logException(e); }
            finally { _deferDepth--; currentSceneName = additive ? previous : name; }
            flushDeferred();
            int index = sceneIndex(name);
            foreach (MonoBehaviour b in _behaviours.ToArray()) if (b._live) callMessage(b, "OnLevelWasLoaded", index);
        }

        internal static bool unloadScene(string name)
        {
            List<GameObject> roots = _objects.Where(g => g._scene == name && g.transform.parent == null).ToList();
            foreach (GameObject go in roots) destroyNow(go);
            return roots.Count > 0;
        }

        // ---- the frame ----
        public static void runFrame()
        {
            Time.advance(frameStep);
            List<KeyValuePair<string, bool>> scenes = _pendingScenes.ToList();
            _pendingScenes.Clear();
            foreach (KeyValuePair<string, bool> s in scenes) loadScene(s.Key, s.Value);

            foreach (MonoBehaviour b in _behaviours.ToArray())
                if (b._live && !b._started && !b._destroyed)
                {
                    b._started = true;
                    IEnumerator routine = callMessage(b, "Start") as IEnumerator;
                    if (routine != null) startCoroutine(b, routine);
                }
            foreach (MonoBehaviour b in _behaviours.ToArray()) if (b._live && !b._destroyed) callMessage(b, "Update");
            runInvocations();
            runCoroutines(false);
            foreach (MonoBehaviour b in _behaviours.ToArray()) if (b._live && !b._destroyed) callMessage(b, "LateUpdate");
            foreach (MonoBehaviour b in _behaviours.ToArray()) if (b._live && !b._destroyed) callMessage(b, "OnGUI");
            runCoroutines(true);
            foreach (KeyValuePair<Object, float> d in _toDestroy.ToList())
                if (d.Value <= Time.time) { _toDestroy.Remove(d); destroyNow(d.Key); }
            Input.endFrame();
        }

        public static void runFrames(int count) { for (int i = 0; i < count; i++) runFrame(); }

        /// <summary>Destroys every object and forgets scenes, coroutines and timers: a fresh player.</summary>
        public static void reset()
        {
            foreach (GameObject go in Enumerable.Reverse(_objects).ToList()) if (go.transform.parent == null) destroyNow(go);
            _objects.Clear(); _behaviours.Clear(); _deferred.Clear(); _coroutines.Clear(); _invocations.Clear();
            _toDestroy.Clear(); _sceneBuilders.Clear(); _sceneOrder.Clear(); _pendingScenes.Clear(); exceptions.Clear();
            _deferDepth = 0; currentSceneName = ""; loadedLevelName = "";
            Time.reset();
            Input.endFrame();
            Resources.clearCache();
        }

        // ---- objects ----
        internal static void register(GameObject go) { if (!go._isAsset) _objects.Add(go); }

        internal static GameObject find(string name)
        {
            string[] path = name.Trim('/').Split('/');
            foreach (GameObject go in _objects.ToArray())
            {
                if (go._destroyed || !go.activeInHierarchy || go.name != path[path.Length - 1]) continue;
                Transform t = go.transform;
                bool match = true;
                for (int i = path.Length - 2; i >= 0 && match; i--)
                {
                    t = t.parent;
                    match = t != null && t.name == path[i];
                }
                if (match && (!name.StartsWith("/") || t.parent == null)) return go;
            }
            return null;
        }

        internal static IEnumerable<Object> findObjectsOfType(Type type)
        {
            foreach (GameObject go in _objects.ToArray())
            {
                if (go._destroyed || !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) yield return go;
                foreach (Component c in go._components.ToArray()) if (!c._destroyed && type.IsInstanceOfType(c)) yield return c;
            }
        }

        internal static void componentAdded(Component c)
        {
            MonoBehaviour b = c as MonoBehaviour;
            if (b == null || c.gameObject._isAsset) return;
            _behaviours.Add(b);
            if (_deferDepth > 0) _deferred.Add(b);
            else sync(b);
        }

        static void flushDeferred()
        {
            if (_deferDepth > 0) return;
            while (_deferred.Count > 0)
            {
                MonoBehaviour[] batch = _deferred.ToArray();
                _deferred.Clear();
                foreach (MonoBehaviour b in batch) sync(b);
            }
        }

        /// <summary>Brings a behaviour's Awake/OnEnable/OnDisable state in line with its object's activity and its enabled flag.</summary>
        internal static void sync(MonoBehaviour b)
        {
            if (b._destroyed || b.gameObject == null || b.gameObject._isAsset) return;
            if (_deferDepth > 0) { if (!_deferred.Contains(b)) _deferred.Add(b); return; }
            bool active = b.gameObject.activeInHierarchy;
            if (active && !b._awoken)
            {
                b._awoken = true;
                callMessage(b, "Awake");
                if (b._destroyed) return;
            }
            bool live = active && b.enabled && b._awoken && b.gameObject.activeInHierarchy;
            if (live && !b._live) { b._live = true; callMessage(b, "OnEnable"); }
            else if (!live && b._live) { b._live = false; callMessage(b, "OnDisable"); }
        }

        internal static void changeActivation(GameObject root, Action change)
        {
            List<GameObject> subtree = new List<GameObject>();
            collectTree(root, subtree);
            Dictionary<GameObject, bool> before = subtree.ToDictionary(g => g, g => g.activeInHierarchy);
            change();
            foreach (GameObject go in subtree)
            {
                bool now = go.activeInHierarchy;
                if (now == before[go]) continue;
                if (!now) stopCoroutines(go);
                foreach (MonoBehaviour b in go._components.OfType<MonoBehaviour>().ToArray()) sync(b);
            }
        }

        static void collectTree(GameObject go, List<GameObject> into)
        {
            into.Add(go);
            foreach (Transform c in go.transform._children.ToArray()) collectTree(c.gameObject, into);
        }

        internal static bool needsRectTransform(Type type)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                if (t.Namespace == "UnityEngine.UI" || t.Namespace == "UnityEngine.EventSystems" || t.Namespace == "TMPro") return true;
            return requiredComponents(type).Contains(typeof(RectTransform));
        }

        internal static IEnumerable<Type> requiredComponents(Type type)
        {
            foreach (Attribute a in type.GetCustomAttributes(true).OfType<Attribute>().Where(a => a.GetType().Name == "RequireComponent"))
            {
                foreach (FieldInfo f in a.GetType().GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
                    if (f.FieldType == typeof(Type) && f.GetValue(a) != null) yield return (Type)f.GetValue(a);
                foreach (PropertyInfo p in a.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
                    if (p.PropertyType == typeof(Type) && p.GetValue(a) != null && p.Name != "TypeId") yield return (Type)p.GetValue(a);
            }
        }

        internal static void makeRectTransform(GameObject go)
        {
            Transform old = go.transform;
            if (old is RectTransform) return;
            RectTransform rt = new RectTransform();
            rt._gameObject = go;
            rt.copyLocalFrom(old);
            rt._parent = old._parent;
            if (old._parent != null) old._parent._children[old._parent._children.IndexOf(old)] = rt;
            foreach (Transform c in old._children) { c._parent = rt; rt._children.Add(c); }
            old._children.Clear();
            old._destroyed = true;
            go._components[0] = rt;
        }

        // ---- destruction ----
        internal static void scheduleDestroy(Object obj, float delay)
        {
            if (_toDestroy.Any(d => ReferenceEquals(d.Key, obj))) return;
            _toDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        internal static void destroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj._destroyed) return;
            GameObject go = obj as GameObject;
            if (go != null)
            {
                List<GameObject> subtree = new List<GameObject>();
                collectTree(go, subtree);
                List<MonoBehaviour> behaviours = subtree.SelectMany(g => g._components.OfType<MonoBehaviour>()).Where(b => !b._destroyed).ToList();
                foreach (MonoBehaviour b in behaviours) if (b._live) { b._live = false; callMessage(b, "OnDisable"); }
                foreach (MonoBehaviour b in behaviours) if (b._awoken) callMessage(b, "OnDestroy");
                if (go.transform._parent != null) go.transform._parent._children.Remove(go.transform);
                go.transform._parent = null;
                foreach (GameObject g in subtree)
                {
                    stopCoroutines(g);
                    foreach (Component c in g._components) { c._destroyed = true; if (c is MonoBehaviour) forget((MonoBehaviour)c); }
                    g._destroyed = true;
                    _objects.Remove(g);
                }
                return;
            }
            Component comp = obj as Component;
            if (comp != null && !(comp is Transform))
            {
                MonoBehaviour b = comp as MonoBehaviour;
                if (b != null && b._live) { b._live = false; callMessage(b, "OnDisable"); }
                if (b != null && b._awoken) callMessage(b, "OnDestroy");
                comp._destroyed = true;
                if (comp.gameObject != null) comp.gameObject._components.Remove(comp);
                if (b != null) forget(b);
                return;
            }
            if (comp == null) obj._destroyed = true;
        }

        static void forget(MonoBehaviour b)
        {
            _behaviours.Remove(b);
            _deferred.Remove(b);
            _coroutines.RemoveAll(c => c._owner == b);
            _invocations.RemoveAll(i => i.owner == b);
        }

        // ---- messages ----
        static MethodInfo findMethod(Type type, string name, int argCount)
        {
            string key = type.FullName + "." + name + "/" + argCount;
            MethodInfo m;
            if (_methods.TryGetValue(key, out m)) return m;
            for (Type t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == argCount && !x.IsGenericMethodDefinition);
            _methods[key] = m;
            return m;
        }

        internal static object invokeMethod(object target, MethodInfo m, object[] args)
        {
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { logException(e.InnerException ?? e); return null; }
            catch (ArgumentException e) { logException(e); return null; }
        }

        static object callMessage(MonoBehaviour b, string name, params object[] args)
        {
            MethodInfo m = findMethod(b.GetType(), name, args.Length);
            if (m == null && args.Length > 0) { m = findMethod(b.GetType(), name, 0); args = new object[0]; }
            return m == null ? null : invokeMethod(b, m, args);
        }

        internal static object call(MonoBehaviour b, string name, object[] args)
        {
            MethodInfo m = findMethod(b.GetType(), name, args.Length);
            if (m == null) { Debug.LogError("Method " + name + " not found on " + b.GetType().Name); return null; }
            return invokeMethod(b, m, args);
        }

        internal static void logException(Exception e)
        {
            exceptions.Add(e);
            Debug.LogException(e);
        }

        // ---- coroutines ----
        internal static Coroutine startCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return null;
            Coroutine c = new Coroutine { _owner = owner, _routine = routine };
            _coroutines.Add(c);
            advance(c);
            return c;
        }

        static void advance(Coroutine c)
        {
            bool more;
            try { more = c._routine.MoveNext(); }
            catch (Exception e) { logException(e); more = false; }
            if (!more) { c._done = true; _coroutines.Remove(c); return; }
            object y = c._routine.Current;
            c._waitingOn = y;
            WaitForSeconds w = y as WaitForSeconds;
            if (w != null) c._resumeAt = Time.time + w._seconds;
            IEnumerator nested = y as IEnumerator;
            if (nested != null) c._waitingOn = startCoroutine(c._owner, nested) ?? (object)new Coroutine { _done = true };
        }

        static bool ready(Coroutine c, bool endOfFrame)
        {
            object y = c._waitingOn;
            if (y is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            if (y is WaitForSeconds) return Time.time >= c._resumeAt;
            Coroutine nested = y as Coroutine;
            if (nested != null) return nested._done;
            CustomYieldInstruction custom = y as CustomYieldInstruction;
            if (custom != null) return !custom.keepWaiting;
            AsyncOperation op = y as AsyncOperation;
            if (op != null) return op.isDone;
            return true;
        }

        static void runCoroutines(bool endOfFrame)
        {
            foreach (Coroutine c in _coroutines.ToArray())
            {
                if (c._done || !_coroutines.Contains(c)) continue;
                if (c._owner._destroyed) { _coroutines.Remove(c); continue; }
                if (ready(c, endOfFrame)) advance(c);
            }
        }

        internal static void stopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (Coroutine c in _coroutines.Where(c => c._owner == owner && which(c)).ToList()) { c._done = true; _coroutines.Remove(c); }
        }

        static void stopCoroutines(GameObject go)
        {
            foreach (Coroutine c in _coroutines.Where(c => c._owner.gameObject == go).ToList()) { c._done = true; _coroutines.Remove(c); }
        }

        // ---- Invoke ----
        internal static void invoke(MonoBehaviour owner, string method, float delay, float repeat)
        {
            _invocations.Add(new Invocation { owner = owner, method = method, at = Time.time + delay, repeat = repeat });
        }
        internal static void cancelInvoke(MonoBehaviour owner, string method) { _invocations.RemoveAll(i => i.owner == owner && (method == null || i.method == method)); }

        static void runInvocations()
        {
            foreach (Invocation i in _invocations.ToArray())
            {
                if (!_invocations.Contains(i) || i.at > Time.time) continue;
                if (i.owner._destroyed) { _invocations.Remove(i); continue; }
                if (i.repeat > 0f) i.at += i.repeat; else _invocations.Remove(i);
                if (i.owner.isActiveAndEnabled || i.repeat <= 0f) call(i.owner, i.method, new object[0]);
            }
        }

        // ---- Instantiate ----
        internal static Object instantiate(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            if (ReferenceEquals(original, null)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            if (source == null)
            {
                Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
                copyFields(original, copy, map);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            bool wasAssets = creatingAssets;
            creatingAssets = false;
            _deferDepth++;
            GameObject clone;
            try
            {
                clone = cloneTree(source, map);
                foreach (KeyValuePair<object, object> kv in map.ToList())
                    if (kv.Key is Component && !(kv.Key is Transform)) copyFields(kv.Key, kv.Value, map);
                clone.name = source.name + "(Clone)";
                if (parent != null) clone.transform.SetParent(parent, worldSpace && !position.HasValue);
                if (position.HasValue) { clone.transform.position = position.Value; clone.transform.rotation = rotation.Value; }
            }
            finally { _deferDepth--; creatingAssets = wasAssets; }
            foreach (Component c in map.Values.OfType<Component>()) if (!(c is Transform)) componentAdded(c);
            flushDeferred();
            return original is GameObject ? clone : (Object)map[original];
        }

        static GameObject cloneTree(GameObject source, Dictionary<object, object> map)
        {
            GameObject go = new GameObject(source.name);
            go._activeSelf = source._activeSelf;
            go.tag = source.tag;
            go.layer = source.layer;
            if (source.transform is RectTransform)
            {
                makeRectTransform(go);
                ((RectTransform)go.transform).copyRectFrom((RectTransform)source.transform);
            }
            go.transform.copyLocalFrom(source.transform);
            map[source] = go;
            map[source.transform] = go.transform;
            foreach (Component c in source._components.Skip(1))
            {
                if (c._destroyed) continue;
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy._gameObject = go;
                go._components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in source.transform._children)
            {
                GameObject childCopy = cloneTree(child.gameObject, map);
                childCopy.transform._parent = go.transform;
                go.transform._children.Add(childCopy.transform);
            }
            return go;
        }

        static bool isStubType(Type t) { return t.Assembly == typeof(UnityHost).Assembly; }

        static void copyFields(object source, object target, Dictionary<object, object> map)
        {
            for (Type t = source.GetType(); t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || f.IsInitOnly && !isStubType(t)) continue;
                    if (!isStubType(t) && !f.IsPublic && f.GetCustomAttributes(true).All(a => a.GetType().Name != "SerializeField")) continue;
                    object value;
                    if (copyValue(f.GetValue(source), f.FieldType, map, isStubType(t), out value)) f.SetValue(target, value);
                }
        }

        static bool copyValue(object value, Type declared, Dictionary<object, object> map, bool stub, out object result)
        {
            result = null;
            if (value == null) return true;
            Type type = value.GetType();
            if (value is Delegate) return false;
            if (value is Object) { object mapped; result = map.TryGetValue(value, out mapped) ? mapped : value; return true; }
            if (type.IsPrimitive || type.IsEnum || value is string || type.IsValueType) { result = value; return true; }
            if (map.TryGetValue(value, out result)) return true;
            Array array = value as Array;
            if (array != null)
            {
                Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) { object v; if (copyValue(array.GetValue(i), type.GetElementType(), map, stub, out v)) copy.SetValue(v, i); }
                result = copy;
                return true;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)Activator.CreateInstance(type);
                Type element = type.GetGenericArguments()[0];
                if (!typeof(Delegate).IsAssignableFrom(element))
                    foreach (object item in (IList)value) { object v; if (copyValue(item, element, map, stub, out v)) list.Add(v); }
                result = list;
                return true;
            }
            if (!stub && !isStubType(type) && !type.IsSerializable) return false;
            if (type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null) { result = value; return true; }
            result = Activator.CreateInstance(type, true);
            map[value] = result;
            copyFields(value, result, map);
            return true;
        }
    }
}
