// Stand-in for the engine's object model: objects, game objects, components, transforms and behaviours.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    public class Object
    {
        [NonSerialized] internal bool _destroyed;

        public virtual string name { get; set; }

        private static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o._destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            if (IsNull(a) || IsNull(b))
            {
                return IsNull(a) && IsNull(b);
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static implicit operator bool(Object o) { return !IsNull(o); }

        public override bool Equals(object other) { return other is Object o ? this == o : other == null && IsNull(this); }
        public override int GetHashCode() { return base.GetHashCode(); }
        /// <summary>
        /// Gives only the name, unlike Unity, which adds the type in parentheses after the name.
        /// </summary>
        public override string ToString() { return name; }

        public static T Instantiate<T>(T original) where T : Object
        {
            return Clone.Make(original, null, true);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return Clone.Make(original, parent, false);
        }

        public static void Destroy(Object obj)
        {
            if (obj)
            {
                Engine.DestroyLater(obj);
            }
        }

        public static void DestroyImmediate(Object obj)
        {
            if (obj)
            {
                Engine.DestroyNow(obj);
            }
        }

        /// <summary>
        /// Does nothing in this stub, unlike Unity, which keeps the object alive when another scene
        /// is loaded.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        private Transform _transform;
        internal bool _activeSelf = true;

        public int layer;
        public string tag = "Untagged";

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            _transform = components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            _transform._gameObject = this;
            _components.Add(_transform);
            Engine.AddRoot(this);
            foreach (var type in components.Where(t => t != typeof(RectTransform) && t != typeof(Transform)))
            {
                AddComponent(type);
            }
        }

        public Transform transform { get { return _transform; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return _activeSelf; } }

        public bool activeInHierarchy
        {
            get { return !_destroyed && _activeSelf && (_transform._parent == null || _transform._parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (value == _activeSelf)
            {
                return;
            }
            var was = activeInHierarchy;
            _activeSelf = value;
            if (!was && activeInHierarchy)
            {
                Engine.Awaken(this);
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform))
            {
                if (!(_transform is RectTransform))
                {
                    var rect = new RectTransform();
                    rect.TakeOver(_transform);
                    _components[0] = _transform = rect;
                }
                return _transform;
            }
            var component = Attach(type);
            if (activeInHierarchy)
            {
                Engine.Awaken(this);
            }
            return component;
        }

        internal Component Attach(Type type)
        {
            var component = (Component)Activator.CreateInstance(type, true);
            component._gameObject = this;
            _components.Add(component);
            if (component is MonoBehaviour behaviour)
            {
                Engine.Register(behaviour);
            }
            return component;
        }

        public T GetComponent<T>()
        {
            return _components.OfType<T>().FirstOrDefault(c => !((Object)(object)c)._destroyed);
        }

        public Component GetComponent(Type type)
        {
            return _components.FirstOrDefault(c => !c._destroyed && type.IsInstanceOfType(c));
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(this, includeInactive, list);
            return list.ToArray();
        }

        private static void Collect<T>(GameObject go, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !go.activeInHierarchy)
            {
                return;
            }
            list.AddRange(go._components.Where(c => !c._destroyed).OfType<T>());
            foreach (var child in go._transform._children.ToArray())
            {
                Collect(child.gameObject, includeInactive, list);
            }
        }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject _gameObject;

        public GameObject gameObject { get { return _gameObject; } }
        public Transform transform { get { return _gameObject.transform; } }
        public string tag { get { return _gameObject.tag; } set { _gameObject.tag = value; } }

        public override string name
        {
            get { return _gameObject != null ? _gameObject.name : null; }
            set { _gameObject.name = value; }
        }

        public T GetComponent<T>() { return _gameObject.GetComponent<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return _gameObject.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return _gameObject.GetComponentsInChildren<T>(includeInactive); }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;

        public bool isActiveAndEnabled { get { return enabled && gameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool _awoken;
        [NonSerialized] internal bool _started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Engine.StartCoroutine(this, routine);
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new()
        {
            return new T();
        }
    }

    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform _parent;
        [NonSerialized] internal List<Transform> _children = new List<Transform>();
        private Vector3 _localPosition;
        private Quaternion _localRotation = Quaternion.identity;
        private Vector3 _localScale = Vector3.one;

        internal void TakeOver(Transform old)
        {
            _gameObject = old._gameObject;
            _parent = old._parent;
            _children = old._children;
            _localPosition = old._localPosition;
            _localRotation = old._localRotation;
            _localScale = old._localScale;
            foreach (var child in _children)
            {
                child._parent = this;
            }
            if (_parent != null)
            {
                _parent._children[_parent._children.IndexOf(old)] = this;
            }
        }

        internal virtual void CopyLocal(Transform other)
        {
            _localPosition = other._localPosition;
            _localRotation = other._localRotation;
            _localScale = other._localScale;
        }

        public Vector3 localPosition { get { return _localPosition; } set { _localPosition = value; } }
        public Quaternion localRotation { get { return _localRotation; } set { _localRotation = value; } }
        public Vector3 localScale { get { return _localScale; } set { _localScale = value; } }

        public Vector3 position
        {
            get { return _parent == null ? _localPosition : _parent.TransformPoint(_localPosition); }
            set { _localPosition = _parent == null ? value : _parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return _parent == null ? _localRotation : _parent.rotation * _localRotation; }
            set { _localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        public Vector3 forward { get { return rotation * Vector3.forward; } }

        public Vector3 up
        {
            get { return rotation * Vector3.up; }
            set { rotation = Quaternion.FromToRotation(Vector3.up, value); }
        }

        public Transform parent
        {
            get { return _parent; }
            set { SetParent(value); }
        }

        public Transform GetChild(int index) { return _children[index]; }

        public IEnumerator GetEnumerator() { return _children.ToArray().GetEnumerator(); }

        public Transform Find(string path)
        {
            var current = this;
            foreach (var part in path.Split('/'))
            {
                current = current._children.FirstOrDefault(c => c.gameObject.name == part);
                if (current == null)
                {
                    return null;
                }
            }
            return current;
        }

        public void SetParent(Transform parent)
        {
            SetParent(parent, true);
        }

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            var position = this.position;
            var rotation = this.rotation;
            var was = gameObject.activeInHierarchy;
            Link(parent);
            if (worldPositionStays)
            {
                this.position = position;
                this.rotation = rotation;
            }
            if (!was && gameObject.activeInHierarchy)
            {
                Engine.Awaken(gameObject);
            }
        }

        internal void Link(Transform parent)
        {
            if (_parent != null)
            {
                _parent._children.Remove(this);
            }
            else
            {
                Engine.RemoveRoot(gameObject);
            }
            _parent = parent;
            if (parent != null)
            {
                parent._children.Add(this);
            }
            else
            {
                Engine.AddRoot(gameObject);
            }
        }

        public Vector3 TransformPoint(Vector3 point)
        {
            var local = _localPosition + _localRotation * Vector3.Scale(_localScale, point);
            return _parent == null ? local : _parent.TransformPoint(local);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            var inParent = _parent == null ? point : _parent.InverseTransformPoint(point);
            var d = Quaternion.Inverse(_localRotation) * (inParent - _localPosition);
            return new Vector3(Divide(d.x, _localScale.x), Divide(d.y, _localScale.y), Divide(d.z, _localScale.z));
        }

        private static float Divide(float a, float b)
        {
            return b == 0 ? 0 : a / b;
        }

        public void Translate(Vector3 translation)
        {
            position += rotation * translation;
        }

        public void Translate(float x, float y, float z)
        {
            Translate(new Vector3(x, y, z));
        }

        public void LookAt(Vector3 worldPosition)
        {
            var direction = worldPosition - position;
            if (direction.magnitude > 1e-5f)
            {
                rotation = Quaternion.LookRotation(direction, Vector3.up);
            }
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;

        internal override void CopyLocal(Transform other)
        {
            base.CopyLocal(other);
            if (other is RectTransform rect)
            {
                sizeDelta = rect.sizeDelta;
            }
        }

        public Vector2 anchoredPosition
        {
            // Equals localPosition here because anchors and pivot are ignored, unlike Unity, where
            // the anchored position is measured from the anchor reference point.
            get { return localPosition; }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        /// <summary>
        /// Always centred on the pivot with sizeDelta as its size, unlike Unity, where the rect
        /// depends on the pivot and on the anchors' spread.
        /// </summary>
        public Rect rect { get { return new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y); } }
    }

    public class Coroutine
    {
        internal MonoBehaviour Owner;
        internal IEnumerator Routine;
        internal bool Done;
    }

    /// <summary>
    /// Instantiate: copies a hierarchy, its components and their serialized fields; references into the copied
    /// hierarchy are pointed at the copy, as the engine does.
    /// </summary>
    internal static class Clone
    {
        public static T Make<T>(T original, Transform parent, bool worldStays) where T : Object
        {
            var source = original is Component component ? component.gameObject : original as GameObject;
            // Only game objects and components can be copied; any other object, such as a
            // ScriptableObject, throws ArgumentException here, unlike Unity, which instantiates
            // those as well.
            if (source == null)
            {
                throw new ArgumentException("Instantiate: unsupported object " + original);
            }
            var map = new Dictionary<Object, Object>();
            var copy = Structure(source, map);
            foreach (var pair in map.ToArray())
            {
                if (pair.Key is Component from && !(from is Transform))
                {
                    CopyFields(from, (Component)pair.Value, map);
                }
            }
            copy.name = source.name + "(Clone)";
            var position = source.transform.position;
            var rotation = source.transform.rotation;
            copy.transform.Link(parent);
            if (worldStays)
            {
                copy.transform.position = position;
                copy.transform.rotation = rotation;
            }
            Restore(source, map);
            if (copy.activeInHierarchy)
            {
                Engine.Awaken(copy);
            }
            return (T)map[original];
        }

        private static GameObject Structure(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name, source.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
            copy._activeSelf = false;
            copy.layer = source.layer;
            copy.tag = source.tag;
            copy.transform.CopyLocal(source.transform);
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (var component in source._components.Skip(1).Where(c => !c._destroyed))
            {
                map[component] = copy.Attach(component.GetType());
            }
            foreach (var child in source.transform._children)
            {
                var childCopy = Structure(child.gameObject, map);
                childCopy.transform.Link(copy.transform);
            }
            return copy;
        }

        private static void Restore(GameObject source, Dictionary<Object, Object> map)
        {
            ((GameObject)map[source])._activeSelf = source._activeSelf;
            foreach (var child in source.transform._children)
            {
                Restore(child.gameObject, map);
            }
        }

        private static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            for (var type = from.GetType(); type != typeof(Component); type = type.BaseType)
            {
                var engineType = type.Assembly == typeof(Component).Assembly;
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.IsDefined(typeof(NonSerializedAttribute)) || !(engineType || field.IsPublic || field.IsDefined(typeof(SerializeField))))
                    {
                        continue;
                    }
                    // Values other than engine objects and events are assigned as they are, so a
                    // list or a plain class instance stays shared between original and copy,
                    // unlike Unity, which copies serialized data into new instances.
                    field.SetValue(to, Map(field.GetValue(from), map));
                }
            }
        }

        private static object Map(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o && map.TryGetValue(o, out var mapped))
            {
                return mapped;
            }
            if (value is UnityEventBase unityEvent)
            {
                return unityEvent.CopyFor(target => target is Object t && map.TryGetValue(t, out var m) ? m : target);
            }
            return value;
        }
    }
}
