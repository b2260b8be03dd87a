// Stands in for Unity's engine (UnityEngine): the object model (Object with Unity's null rules, Component, Behaviour)
// and Instantiate, which clones a GameObject tree with its components as Unity does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private static int _nextId;

        private int _instanceId = ++_nextId;
        private string _name = "";
        internal bool _destroyed;

        public virtual string name
        {
            get { return _name; }
            set { _name = value; }
        }

        public int GetInstanceID()
        {
            return _instanceId;
        }

        public override int GetHashCode()
        {
            return _instanceId;
        }

        public override bool Equals(object other)
        {
            Object o = other as Object;
            if ((object)o == null && other != null)
            {
                return false;
            }
            return Compare(this, o);
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        // A destroyed object equals null, as in Unity.
        private static bool Compare(Object x, Object y)
        {
            bool xNull = (object)x == null || x._destroyed;
            bool yNull = (object)y == null || y._destroyed;
            if ((object)x == null || (object)y == null)
            {
                return xNull && yNull;
            }
            return ReferenceEquals(x, y);
        }

        public static implicit operator bool(Object exists)
        {
            return !Compare(exists, null);
        }

        public static bool operator ==(Object x, Object y)
        {
            return Compare(x, y);
        }

        public static bool operator !=(Object x, Object y)
        {
            return !Compare(x, y);
        }

        public static Object Instantiate(Object original)
        {
            return Cloner.Instantiate(original);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Cloner.Instantiate(original);
        }

        // Takes effect at the end of the frame.
        public static void Destroy(Object obj)
        {
            if (obj != null)
            {
                Engine.ScheduleDestroy(obj);
            }
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target is Component ? ((Component)target).gameObject : null);
            if (go != null)
            {
                go.transform.root.gameObject._keepOnLoad = true;
            }
        }

        public static Object FindObjectOfType(Type type)
        {
            return Engine.FindObjectsOfType(type).FirstOrDefault();
        }

        internal Object ShallowCopy()
        {
            Object copy = (Object)MemberwiseClone();
            copy._instanceId = ++_nextId;
            return copy;
        }
    }

    public class Component : Object
    {
        internal GameObject _gameObject;

        public GameObject gameObject
        {
            get { return _gameObject; }
        }

        public Transform transform
        {
            get { return _gameObject != null ? _gameObject.transform : null; }
        }

        public override string name
        {
            get { return _gameObject != null ? _gameObject.name : base.name; }
            set
            {
                if (_gameObject != null)
                {
                    _gameObject.name = value;
                }
                else
                {
                    base.name = value;
                }
            }
        }

        public T GetComponent<T>()
        {
            return _gameObject.GetComponent<T>();
        }

        public Component[] GetComponents(Type type)
        {
            return _gameObject.GetComponents(type);
        }

        public T GetComponentInChildren<T>()
        {
            return _gameObject.GetComponentInChildren<T>();
        }
    }

    public class Behaviour : Component
    {
        internal bool _enabled = true;

        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value)
                {
                    return;
                }
                _enabled = value;
                Engine.SyncBehaviour(this);
            }
        }
    }

    // Clones objects for Instantiate: a GameObject tree with its components; references into the
    // original tree are pointed at the clone's copies, as Unity's serialization does.
    internal static class Cloner
    {
        public static Object Instantiate(Object original)
        {
            if ((object)original == null || original._destroyed)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject go = original as GameObject ?? (original is Component ? ((Component)original).gameObject : null);
            if (go == null)
            {
                // MemberwiseClone copies every field, serialized or not, and the copy shares its
                // lists, arrays and referenced objects with the original, unlike Unity, which
                // copies serialized fields only and duplicates their collections.
                Object copy = original.ShallowCopy();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject clone;
            Engine.Suspend();
            try
            {
                clone = CloneTree(go, map);
                foreach (KeyValuePair<object, object> pair in map.ToList())
                {
                    if (pair.Key is Component && !(pair.Key is Transform))
                    {
                        CopyFields(pair.Key, pair.Value, map);
                    }
                }
                clone.name = go.name + "(Clone)";
                Engine.SetInScene(clone, true);
            }
            finally
            {
                Engine.Resume();
            }
            Engine.Refresh(clone);
            return (Object)map[original];
        }

        private static GameObject CloneTree(GameObject original, Dictionary<object, object> map)
        {
            GameObject clone = new GameObject(original.name, false);
            clone.tag = original.tag;
            clone.layer = original.layer;
            clone._activeSelf = original._activeSelf;
            clone.IsBlankPrefab = original.IsBlankPrefab;
            Transform t = original.transform;
            Transform ct = clone.transform;
            ct._localPosition = t._localPosition;
            ct._localRotation = t._localRotation;
            ct._localScale = t._localScale;
            map[original] = clone;
            map[t] = ct;
            foreach (Component c in original._components)
            {
                if (c is Transform)
                {
                    continue;
                }
                Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
                if (c is Behaviour)
                {
                    ((Behaviour)cc)._enabled = ((Behaviour)c)._enabled;
                }
                clone.Attach(cc);
                map[c] = cc;
            }
            foreach (Transform child in t._children)
            {
                GameObject childClone = CloneTree(child.gameObject, map);
                childClone.transform.SetParentRaw(ct);
            }
            return clone;
        }

        private static void CopyFields(object source, object target, Dictionary<object, object> map)
        {
            for (Type type = source.GetType(); type != null && !Engine.IsEngineBase(type); type = type.BaseType)
            {
                // For types that IsOutsideType selects, every instance field except delegates is
                // copied, serialized or not, whereas Unity copies serialized fields only.
                bool outside = Engine.IsOutsideType(type);
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (outside ? IsDelegate(field.FieldType) : !IsSerialized(field))
                    {
                        continue;
                    }
                    field.SetValue(target, Remap(field.GetValue(source), map, 0));
                }
            }
        }

        internal static bool IsSerialized(FieldInfo field)
        {
            if (field.IsStatic || field.IsLiteral || field.IsInitOnly || field.IsDefined(typeof(NonSerializedAttribute), false))
            {
                return false;
            }
            if (!field.IsPublic && field.GetCustomAttribute<SerializeField>() == null)
            {
                return false;
            }
            return IsSerializableType(field.FieldType);
        }

        private static bool IsDelegate(Type type)
        {
            return typeof(Delegate).IsAssignableFrom(type);
        }

        private static bool IsSerializableType(Type type)
        {
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type))
            {
                return true;
            }
            if (type.IsArray)
            {
                // Nested collections such as int[][] or List<List<int>> pass this check, though
                // Unity does not serialize them.
                return type.GetArrayRank() == 1 && IsSerializableType(type.GetElementType());
            }
            if (type.IsGenericType)
            {
                return type.GetGenericTypeDefinition() == typeof(List<>) && IsSerializableType(type.GetGenericArguments()[0]);
            }
            if (IsDelegate(type) || type.IsInterface || type.IsAbstract)
            {
                return false;
            }
            return type.Namespace == "UnityEngine" && type.IsValueType || type.IsDefined(typeof(SerializableAttribute), false);
        }

        private static object Remap(object value, Dictionary<object, object> map, int depth)
        {
            // A null field stays null in the clone, whereas Unity's serializer keeps no null for a
            // [Serializable] class field and gives the clone a new instance.
            if (value == null)
            {
                return null;
            }
            if (value is Object)
            {
                object mapped;
                return map.TryGetValue(value, out mapped) ? mapped : value;
            }
            Type type = value.GetType();
            // Structs are returned as they are, so Object references inside a [Serializable]
            // struct keep pointing into the original tree, whereas Unity remaps them.
            if (type.IsValueType || value is string || depth > 7)
            {
                return value;
            }
            if (type.IsArray)
            {
                Array source = (Array)value;
                Array copy = Array.CreateInstance(type.GetElementType(), source.Length);
                for (int i = 0; i < source.Length; i++)
                {
                    copy.SetValue(Remap(source.GetValue(i), map, depth + 1), i);
                }
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList copy = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value)
                {
                    copy.Add(Remap(item, map, depth + 1));
                }
                return copy;
            }
            if (type.IsDefined(typeof(SerializableAttribute), false) && !IsDelegate(type) && type.GetConstructor(Type.EmptyTypes) != null && !type.IsGenericType)
            {
                object copy = Activator.CreateInstance(type);
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (IsSerialized(field))
                    {
                        field.SetValue(copy, Remap(field.GetValue(value), map, depth + 1));
                    }
                }
                return copy;
            }
            return value;
        }
    }
}
