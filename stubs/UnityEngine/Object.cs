// Stands in for the engine's object model: Object, GameObject, Component, Transform, Behaviour, MonoBehaviour, Instantiate and the script attributes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Keeps each new GameObject in Player.objects and reports changes to Player: attaching a
    /// component calls Player.Register, and changes to active, enabled or parent call
    /// Player.Refresh. Instantiate rebuilds the source hierarchy one GameObject at a time. It then
    /// copies fields chosen by reflection, swapping references into the copied tree for their
    /// clones. Destroy only queues the object on Player.destroyQueue. A destroyed object reads as
    /// false and equals null.
    /// </summary>
    public class Object
    {
        [NonSerialized] internal bool destroyed;
        [NonSerialized] internal readonly int id = ++lastId;
        static int lastId;
        [NonSerialized] string objectName;

        public virtual string name { get { return objectName; } set { objectName = value; } }

        // A destroyed object compares equal to null and reads as false, as in the engine.
        public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = !a, bNull = !b;
            if (aNull || bNull)
                return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public override bool Equals(object o) { return o is Object ? this == (Object)o : o == null && !this; }
        public override int GetHashCode() { return base.GetHashCode(); }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        public static void Destroy(Object obj) { if (obj) Player.destroyQueue.Add(obj); }
        public static void DestroyObject(Object obj) { Destroy(obj); }

        // Clones the whole hierarchy of the original's GameObject; references into it are remapped to the clone.
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            GameObject src = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            var originals = new List<Component>();
            GameObject root = CloneTree(src, null, map, originals);
            root.name = src.name + "(Clone)";
            foreach (Component c in originals)
                CopyFields(c, map[c], c.GetType(), typeof(Component), map);
            root.transform.localPosition = position;
            root.transform.localRotation = rotation;
            Player.Refresh(root);
            return map[original];
        }

        static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map, List<Component> originals)
        {
            var go = new GameObject(src.name);
            go.tag = src.tag;
            go.activeSelf = src.activeSelf;
            map[src] = go;
            map[src.transform] = go.transform;
            originals.Add(src.transform);
            if (parent != null)
                go.transform.SetParent(parent);
            foreach (Component c in src.components)
            {
                if (c is Transform)
                    continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                go.Attach(copy);
                map[c] = copy;
                originals.Add(c);
            }
            foreach (Transform child in src.transform.children.ToArray())
                CloneTree(child.gameObject, go.transform, map, originals);
            return go;
        }

        static readonly Dictionary<Type, FieldInfo[]> copiedFields = new Dictionary<Type, FieldInfo[]>();

        // Engine types copy every field not marked [NonSerialized]; scripts copy what the engine serializes: public or [SerializeField].
        static FieldInfo[] FieldsOf(Type t)
        {
            FieldInfo[] result;
            if (copiedFields.TryGetValue(t, out result))
                return result;
            bool engine = t.Assembly == typeof(Object).Assembly;
            var list = new List<FieldInfo>();
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (f.IsNotSerialized || f.IsInitOnly || !Serialized(f.FieldType))
                    continue;
                if (engine || f.IsPublic || f.IsDefined(typeof(SerializeField), false))
                    list.Add(f);
            }
            return copiedFields[t] = list.ToArray();
        }

        static bool Serialized(Type t)
        {
            if (t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
                return true;
            if (t.IsArray)
                return t.GetArrayRank() == 1 && Serialized(t.GetElementType());
            if (t.IsGenericType)
                return t.GetGenericTypeDefinition() == typeof(List<>) && Serialized(t.GetGenericArguments()[0]);
            return t.IsSerializable && !t.IsAbstract && !typeof(Delegate).IsAssignableFrom(t)
                && (t.Namespace == null || !t.Namespace.StartsWith("System"));
        }

        static void CopyFields(object src, object dst, Type type, Type stop, Dictionary<Object, Object> map)
        {
            for (Type t = type; t != null && t != stop && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in FieldsOf(t))
                    f.SetValue(dst, CopyValue(f.GetValue(src), map));
        }

        static object CopyValue(object v, Dictionary<Object, Object> map)
        {
            if (v == null || v is string || v.GetType().IsValueType)
                return v;
            var o = v as Object;
            if (!ReferenceEquals(o, null))
            {
                Object clone;
                return map.TryGetValue(o, out clone) ? clone : o;
            }
            var array = v as Array;
            if (array != null)
            {
                Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                    copy.SetValue(CopyValue(array.GetValue(i), map), i);
                return copy;
            }
            var list = v as IList;
            if (list != null)
            {
                var copy = (IList)Activator.CreateInstance(v.GetType());
                foreach (object item in list)
                    copy.Add(CopyValue(item, map));
                return copy;
            }
            object nested = Activator.CreateInstance(v.GetType(), true);
            CopyFields(v, nested, v.GetType(), null, map);
            return nested;
        }
    }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> components = new List<Component>();
        [NonSerialized] internal bool activeSelf = true;
        [NonSerialized] internal bool isAsset;
        readonly Transform tr;

        public GameObject(string name)
        {
            this.name = name;
            tag = "Untagged";
            tr = new Transform();
            Attach(tr);
            Player.objects.Add(this);
        }

        /// <summary>
        /// Any string is accepted as a tag in this stub, unlike Unity, which throws when a tag is
        /// not defined in the project.
        /// </summary>
        public string tag { get; set; }
        public Transform transform { get { return tr; } }
        public Animation animation { get { return GetComponent<Animation>(); } }

        // The object's own flag, as in Unity 4; what runs follows activeInHierarchy.
        public bool active
        {
            get { return activeSelf; }
            set { activeSelf = value; Player.Refresh(this); }
        }

        public void SetActiveRecursively(bool state)
        {
            SetFlag(this, state);
            Player.Refresh(this);
        }

        static void SetFlag(GameObject go, bool state)
        {
            go.activeSelf = state;
            foreach (Transform child in go.tr.children)
                SetFlag(child.gameObject, state);
        }

        internal bool activeInHierarchy
        {
            get { return activeSelf && (tr.parent == null || tr.parent.gameObject.activeInHierarchy); }
        }

        internal bool inScene { get { return !isAsset && !destroyed; } }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(rc.type) == null)
                    AddComponent(rc.type);
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            var b = c as MonoBehaviour;
            if (b != null)
                Player.Refresh(b);
            return c;
        }

        internal void Attach(Component c)
        {
            c.go = this;
            components.Add(c);
            Player.Register(c);
        }

        public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
                if (type.IsInstanceOfType(c))
                    return c;
            return null;
        }

        // Only active objects are searched, this one included.
        public T[] GetComponentsInChildren<T>() where T : Component
        {
            var found = new List<T>();
            Collect(this, found);
            return found.ToArray();
        }

        static void Collect<T>(GameObject go, List<T> found) where T : Component
        {
            if (!go.activeInHierarchy)
                return;
            foreach (Component c in go.components)
                if (c is T)
                    found.Add((T)c);
            foreach (Transform child in go.tr.children)
                Collect(child.gameObject, found);
        }

        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

        // Calls the method, private ones included, on every script of the object; messages don't reach inactive objects.
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (!Deliver(methodName, value) && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        internal bool Deliver(string methodName, object value)
        {
            bool found = false;
            if (!inScene || !activeInHierarchy)
                return false;
            foreach (Component c in components.ToArray())
            {
                var b = c as MonoBehaviour;
                if (b != null && !b.destroyed && Player.Call(b, methodName, value))
                    found = true;
            }
            return found;
        }

        public static GameObject Find(string name)
        {
            foreach (GameObject go in Player.objects)
                if (go.name == name && go.inScene && go.activeInHierarchy)
                    return go;
            return null;
        }

        /// <summary>
        /// A tag that is not defined gives null in this stub, unlike Unity, which throws.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (GameObject go in Player.objects)
                if (go.tag == tag && go.inScene && go.activeInHierarchy)
                    return go;
            return null;
        }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject go;

        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go.transform; } }
        public string tag { get { return go.tag; } }
        public override string name { get { return go.name; } set { go.name = value; } }

        public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
        public Animation animation { get { return GetComponent<Animation>(); } }
        public Camera camera { get { return GetComponent<Camera>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }

        public T GetComponent<T>() where T : Component { return go.GetComponent<T>(); }
        public T[] GetComponentsInChildren<T>() where T : Component { return go.GetComponentsInChildren<T>(); }
        public void SendMessage(string methodName) { go.SendMessage(methodName); }
        public void SendMessage(string methodName, SendMessageOptions options) { go.SendMessage(methodName, options); }
    }

    public class Behaviour : Component
    {
        bool enabledFlag = true;

        public bool enabled
        {
            get { return enabledFlag; }
            set
            {
                enabledFlag = value;
                var b = this as MonoBehaviour;
                if (b != null)
                    Player.Refresh(b);
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken, started, live;

        public Coroutine StartCoroutine(IEnumerator routine) { return Player.StartCoroutine(this, routine); }
    }

    public sealed class Coroutine
    {
        internal bool done;
        internal Coroutine() { }
    }

    public sealed class Transform : Component, IEnumerable
    {
        Vector3 localPos = Vector3.zero;
        Quaternion localRot = Quaternion.identity;
        Vector3 localScl = Vector3.one;
        [NonSerialized] Transform parentTr;
        [NonSerialized] internal readonly List<Transform> children = new List<Transform>();

        internal Transform() { }

        public Vector3 localPosition { get { return localPos; } set { localPos = value; } }
        public Quaternion localRotation { get { return localRot; } set { localRot = value.normalized; } }
        public Vector3 localScale { get { return localScl; } set { localScl = value; } }

        public Vector3 position
        {
            get { return parentTr == null ? localPos : parentTr.TransformPoint(localPos); }
            set { localPos = parentTr == null ? value : parentTr.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parentTr == null ? localRot : parentTr.rotation * localRot; }
            set { localRotation = parentTr == null ? value : Quaternion.Inverse(parentTr.rotation) * value; }
        }

        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        public Vector3 localEulerAngles { get { return localRot.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }

        public Vector3 forward
        {
            get { return rotation * Vector3.forward; }
            set { rotation = Quaternion.LookRotation(value); }
        }

        internal Vector3 lossyScale { get { return parentTr == null ? localScl : Vector3.Scale(parentTr.lossyScale, localScl); } }

        // Keeps the world position, rotation and scale, as assigning parent does in the engine.
        public Transform parent
        {
            get { return parentTr; }
            set
            {
                Vector3 p = position, s = lossyScale;
                Quaternion r = rotation;
                SetParent(value);
                position = p;
                rotation = r;
                localScl = Divide(s, value == null ? Vector3.one : value.lossyScale);
                if (value != null && value.go.isAsset)
                    MarkAsset(go);
                Player.Refresh(go);
            }
        }

        internal void SetParent(Transform p)
        {
            if (parentTr != null)
                parentTr.children.Remove(this);
            parentTr = p;
            if (p != null)
                p.children.Add(this);
        }

        static void MarkAsset(GameObject g)
        {
            g.isAsset = true;
            foreach (Transform child in g.transform.children)
                MarkAsset(child.gameObject);
        }

        static Vector3 Divide(Vector3 a, Vector3 b)
        {
            return new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);
        }

        internal Vector3 TransformPoint(Vector3 p)
        {
            Vector3 v = localPos + localRot * Vector3.Scale(localScl, p);
            return parentTr == null ? v : parentTr.TransformPoint(v);
        }

        internal Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 q = parentTr == null ? p : parentTr.InverseTransformPoint(p);
            return Divide(Quaternion.Inverse(localRot) * (q - localPos), localScl);
        }

        public void Translate(Vector3 translation) { position = position + rotation * translation; }
        public void Rotate(Vector3 eulerAngles) { localRotation = localRot * Quaternion.Euler(eulerAngles); }
        public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z)); }
        public void LookAt(Transform target) { LookAt(target.position); }

        public void LookAt(Vector3 worldPosition)
        {
            Vector3 dir = worldPosition - position;
            if (dir.magnitude > 1e-5f)
                rotation = Quaternion.LookRotation(dir);
        }

        public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type type;
        public RequireComponent(Type requiredComponent) { type = requiredComponent; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName) { }
    }
}
