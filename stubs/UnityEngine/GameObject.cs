// Stands in for Unity's engine (UnityEngine): GameObject, its components, active state and the scene look-ups
// (Find, FindGameObjectWithTag), plus the blank prefabs that Resources hands out when no asset is registered.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal bool _activeSelf = true;
        internal bool _inScene;
        internal bool _lifeActive;
        internal bool _keepOnLoad;
        internal bool _listed;
        private readonly Transform _transform;
        private string _tag = "Untagged";

        // A placeholder prefab (or its clone): asking it for a component adds that component, with blank inspector fields.
        internal bool IsBlankPrefab;

        /// <summary>
        /// Any int is kept here; Unity accepts only layers 0 to 31 and logs an error for any other
        /// value.
        /// </summary>
        public int layer;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, true)
        {
        }

        internal GameObject(string name, bool inScene)
        {
            this.name = name;
            _transform = new Transform();
            Attach(_transform);
            Engine.Track(this);
            if (inScene)
            {
                Engine.SetInScene(this, true);
                Engine.Refresh(this);
            }
        }

        public Transform transform
        {
            get { return _transform; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public string tag
        {
            get { return _tag; }
            // Any string is accepted here; Unity throws for a tag that is not defined in its tag
            // manager.
            set { _tag = value; }
        }

        public bool activeSelf
        {
            get { return _activeSelf; }
        }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = _transform; t != null; t = t._parent)
                {
                    if (!t.gameObject._activeSelf)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (_activeSelf == value)
            {
                return;
            }
            _activeSelf = value;
            Engine.Refresh(this);
        }

        internal void Attach(Component component)
        {
            component._gameObject = this;
            _components.Add(component);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            return AddComponent(componentType, 0);
        }

        internal Component AddComponent(Type componentType, int blankDepth)
        {
            foreach (RequireComponent require in componentType.GetCustomAttributes<RequireComponent>(true))
            {
                Type required = require.m_Type0;
                if (required != null && FindComponent(required) == null && !required.IsAbstract)
                {
                    AddComponent(required, blankDepth);
                }
            }
            Component component = (Component)Activator.CreateInstance(componentType, true);
            Attach(component);
            if (IsBlankPrefab)
            {
                Engine.FillBlankFields(component, blankDepth);
            }
            if (component is MonoBehaviour)
            {
                Engine.Sync((MonoBehaviour)component);
            }
            return component;
        }

        internal Component FindComponent(Type type)
        {
            foreach (Component c in _components)
            {
                if (!c._destroyed && type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            Component found = FindComponent(type);
            if (found == null && IsBlankPrefab && typeof(Component).IsAssignableFrom(type) && !type.IsAbstract)
            {
                found = AddComponent(type);
            }
            return found;
        }

        public T[] GetComponents<T>()
        {
            return _components.Where(c => !c._destroyed && c is T).Cast<T>().ToArray();
        }

        public Component[] GetComponents(Type type)
        {
            return _components.Where(c => !c._destroyed && type.IsInstanceOfType(c)).ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            List<T> inChildren = new List<T>();
            CollectInChildren(inChildren);
            T found = inChildren.FirstOrDefault();
            if (found == null && IsBlankPrefab)
            {
                found = GetComponent<T>();
            }
            return found;
        }

        // Components of active objects in the tree, this one first.
        private void CollectInChildren<T>(List<T> found)
        {
            if (!activeInHierarchy)
            {
                return;
            }
            found.AddRange(GetComponents<T>());
            foreach (Transform child in _transform._children.ToArray())
            {
                child.gameObject.CollectInChildren(found);
            }
        }

        // Active objects of the scene, by name or by a path from a root ("Menu/InfoLabel", "/Menu").
        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                bool fromRoot = name.StartsWith("/");
                string path = name.TrimStart('/');
                int slash = path.IndexOf('/');
                string first = slash < 0 ? path : path.Substring(0, slash);
                foreach (GameObject go in Engine.SceneObjects())
                {
                    if (go.name != first || (fromRoot && go._transform._parent != null))
                    {
                        continue;
                    }
                    Transform found = slash < 0 ? go._transform : go._transform.Find(path.Substring(slash + 1));
                    if (found != null && found.gameObject.activeInHierarchy)
                    {
                        return found.gameObject;
                    }
                }
                if (!fromRoot)
                {
                    foreach (GameObject go in Engine.SceneObjects())
                    {
                        Transform found = go._transform.Find(path);
                        if (found != null && found.gameObject.activeInHierarchy)
                        {
                            return found.gameObject;
                        }
                    }
                }
                return null;
            }
            return Engine.SceneObjects().FirstOrDefault(go => go.name == name && go.activeInHierarchy);
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            return FindGameObjectsWithTag(tag).FirstOrDefault();
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            // An undefined tag just gives an empty array here; Unity throws for a tag missing from
            // its tag manager.
            return Engine.SceneObjects().Where(go => go._tag == tag && go.activeInHierarchy).ToArray();
        }
    }
}
