// Stand-in for the Unity engine's object model: Object, GameObject, Component, Behaviour, MonoBehaviour,
// Transform and ScriptableObject. Positions compose by translation only (a stand-in simplification).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string _name = "";
        public virtual string name { get { return _name; } set { _name = value; } }

        static bool Alive(Object o) => o is not null && !o.destroyed;
        public static bool operator ==(Object a, Object b) => Alive(a) || Alive(b) ? ReferenceEquals(a, b) : true;
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => Alive(o);
        public override string ToString() => name;

        public static void Destroy(Object o)
        {
            if (o) Engine.doomed.Add(o);
        }

        public static void DontDestroyOnLoad(Object o)
        {
            GameObject go = o is Component c ? c.gameObject : (GameObject)o;
            go.transform.root.gameObject.scene = SceneManager.ddol;
        }

        public static T Instantiate<T>(T original) where T : Object => Instantiate(original, null);

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            GameObject src = original is Component c ? c.gameObject : (GameObject)(Object)original;
            var map = new Dictionary<object, object>();
            Engine.hold++;
            GameObject copy = CloneTree(src, map);
            foreach (var pair in map.ToArray())
                if (pair.Key is Component)
                    CopyFields(pair.Key, pair.Value, map);
            copy.transform.SetParent(parent, false);
            copy.name = src.name + "(Clone)";
            Engine.hold--;
            Engine.Wake(copy);
            return (T)map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
        {
            var go = new GameObject(src.name) { tag = src.tag };
            go.active = src.active;
            map[src] = go;
            var t = (RectTransform)go.transform;
            var st = (RectTransform)src.transform;
            map[st] = t;
            t.localPosition = st.localPosition;
            t.localEulerAngles = st.localEulerAngles;
            t.localScale = st.localScale;
            t.sizeDelta = st.sizeDelta;
            foreach (Component c in src.components)
                if (c != st)
                    map[c] = go.AddComponent(c.GetType());
            foreach (Transform child in st)
                CloneTree(child.gameObject, map).transform.SetParent(t, false);
            return go;
        }

        // Copies what Unity serializes: public or [SerializeField] instance fields, not readonly, [NonSerialized],
        // delegates, dictionaries or multi-dimensional arrays.
        static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            for (Type t = src.GetType(); t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    Type ft = f.FieldType;
                    if (f.IsInitOnly || f.IsNotSerialized || !(f.IsPublic || f.IsDefined(typeof(SerializeField)))
                        || typeof(Delegate).IsAssignableFrom(ft) || typeof(IDictionary).IsAssignableFrom(ft) || (ft.IsArray && ft.GetArrayRank() > 1))
                        continue;
                    f.SetValue(dst, Remap(f.GetValue(src), map));
                }
        }

        static object Remap(object v, Dictionary<object, object> map)
        {
            if (v == null || v is string)
                return v;
            if (map.TryGetValue(v, out object r))
                return r;
            if (v is Array a)
            {
                Array copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++)
                    copy.SetValue(Remap(a.GetValue(i), map), i);
                return copy;
            }
            if (v is IList list)
            {
                var copy = (IList)Activator.CreateInstance(v.GetType());
                foreach (object item in list)
                    copy.Add(Remap(item, map));
                return copy;
            }
            // Unity's Instantiate copies only persistent listeners and drops those added with
            // AddListener. This stub copies every listener in calls, pointed at the copies through
            // RemapDelegate.
            if (v is UnityEventBase ev)
            {
                var copy = (UnityEventBase)Activator.CreateInstance(v.GetType());
                copy.calls = ev.calls.Select(d => RemapDelegate(d, map)).ToList();
                return copy;
            }
            // Unity gives a clone its own copy of a field holding a [Serializable] class. Here
            // such an object is returned as is, so the original and the clone share it.
            return v;
        }

        // A listener on an object of the copied hierarchy, or a closure over such objects, is pointed at the copies.
        static Delegate RemapDelegate(Delegate d, Dictionary<object, object> map)
        {
            object target = d.Target;
            if (target == null)
                return d;
            if (map.TryGetValue(target, out object mapped))
                return Delegate.CreateDelegate(d.GetType(), mapped, d.Method);
            if (target is Object || !target.GetType().IsDefined(typeof(System.Runtime.CompilerServices.CompilerGeneratedAttribute)))
                return d;
            object closure = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(target, null);
            foreach (FieldInfo f in target.GetType().GetFields())
                f.SetValue(closure, Remap(f.GetValue(target), map));
            return Delegate.CreateDelegate(d.GetType(), closure, d.Method);
        }
    }

    public sealed class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        internal bool active = true;
        internal Scene scene;
        public Transform transform { get; }
        public string tag { get; set; } = "Untagged";
        public GameObject gameObject => this;
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        public GameObject(string name = "New Game Object")
        {
            this.name = name;
            scene = SceneManager.building ?? (SceneManager.loaded.Count > 0 ? SceneManager.loaded[0] : SceneManager.ddol);
            // Every object here gets a RectTransform, whereas in Unity a plain GameObject has a
            // Transform. CloneTree casts both transforms to RectTransform and relies on this.
            transform = new RectTransform { gameObject = this };
            components.Add(transform);
            Engine.objects.Add(this);
        }

        public void SetActive(bool value)
        {
            active = value;
            if (value)
                Engine.Wake(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            components.Add(c);
            if (c is MonoBehaviour m && Engine.hold == 0 && activeInHierarchy)
                Engine.Awaken(m);
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        /// <summary>
        /// Unity's GetComponentInChildren skips inactive objects unless includeInactive is true.
        /// This stub ignores the flag and also searches inactive objects.
        /// </summary>
        public T GetComponentInChildren<T>(bool includeInactive = true) => GetComponentsInChildren<T>().FirstOrDefault();

        // Depth-first over the object and its children, inactive ones included (a stand-in simplification).
        public T[] GetComponentsInChildren<T>(bool includeInactive = true)
        {
            var found = new List<T>(GetComponents<T>());
            foreach (Transform child in transform)
                found.AddRange(child.gameObject.GetComponentsInChildren<T>());
            return found.ToArray();
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t is not null; t = t.parent)
            {
                T c = t.gameObject.GetComponent<T>();
                if (c != null)
                    return c;
            }
            return default;
        }

        public static GameObject Find(string name) => Engine.objects.FirstOrDefault(o => o && o.name == name && o.activeInHierarchy);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
        public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = true) => gameObject.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive = true) => gameObject.GetComponentsInChildren<T>();
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
        internal virtual string Describe() => null;
    }

    public class Behaviour : Component
    {
        [SerializeField] bool m_Enabled = true;
        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var c = new Coroutine { owner = this, routine = routine };
            Engine.coroutines.Add(c);
            Engine.Step(c);
            return c;
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new() => new T();
    }

    public class Transform : Component, IEnumerable
    {
        Transform _parent;
        readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localEulerAngles;
        public Vector3 localScale = Vector3.one;

        public Transform parent { get { return _parent; } set { SetParent(value); } }
        public Transform root => _parent is null ? this : _parent.root;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        /// <summary>
        /// Unity's Find also takes a path such as "a/b" that reaches grandchildren. This stub
        /// matches only the name of a direct child.
        /// </summary>
        public Transform Find(string n) => children.FirstOrDefault(c => c.name == n);
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

        public Vector3 position
        {
            get { return _parent is null ? localPosition : _parent.position + localPosition; }
            set { localPosition = _parent is null ? value : value - _parent.position; }
        }
        public Vector3 eulerAngles
        {
            // Unity composes rotations as quaternions. Here world Euler angles are summed per
            // axis, which matches Unity only when all the rotations are about one shared axis.
            get { return _parent is null ? localEulerAngles : _parent.eulerAngles + localEulerAngles; }
            set { localEulerAngles = _parent is null ? value : value - _parent.eulerAngles; }
        }
        public Quaternion rotation { get { return Quaternion.Euler(eulerAngles); } set { eulerAngles = value.eulerAngles; } }

        public void SetParent(Transform p, bool worldPositionStays = true)
        {
            Vector3 world = position;
            if (_parent is not null)
            {
                gameObject.scene = root.gameObject.scene;
                _parent.children.Remove(this);
            }
            _parent = p;
            p?.children.Add(this);
            if (worldPositionStays)
                position = world;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal float resumeAt;
        internal int frame;
    }

    public class WaitForSeconds
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
    public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    public class SpaceAttribute : Attribute { public SpaceAttribute(float height = 8) { } }
    public class TextAreaAttribute : Attribute { }
    public class CreateAssetMenuAttribute : Attribute { public string fileName; public string menuName; }
}
