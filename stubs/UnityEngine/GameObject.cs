// Stand-in for UnityEngine's GameObject: a named node of the scene with a Transform and components,
// active flags and a layer. Lifecycle messages are sent by EngineHost.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        private Transform _transform;
        private bool _activeSelf = true;

        public GameObject(string name) : this(name, false, true)
        {
        }

        // A RectTransform in `components` replaces the Transform; the other types are added.
        public GameObject(string name, params Type[] components) : this(name, Array.IndexOf(components, typeof(RectTransform)) >= 0, true)
        {
            foreach (Type type in components)
            {
                if (!typeof(Transform).IsAssignableFrom(type))
                {
                    AddComponent(type);
                }
            }
        }

        internal GameObject(string name, bool rectTransform, bool register)
        {
            this.name = name;
            Transform transform = rectTransform ? new RectTransform() : new Transform();
            Attach(transform);
            if (register)
            {
                EngineHost.Register(this);
            }
        }

        public Transform transform => _transform;
        public GameObject gameObject => this;
        /// <summary>
        /// Any int is kept in this stub, while Unity accepts only layers 0 to 31.
        /// </summary>
        public int layer { get; set; }
        public bool activeSelf => _activeSelf;

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = _transform; t != null; t = t.parentRef)
                {
                    if (!t.gameObjectRef._activeSelf)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (_activeSelf == value || isDestroyed)
            {
                return;
            }
            bool wasActive = activeInHierarchy;
            _activeSelf = value;
            bool isActive = activeInHierarchy;
            if (isActive && !wasActive)
            {
                EngineHost.Activate(this);
            }
            else if (wasActive && !isActive)
            {
                EngineHost.Deactivate(this);
            }
        }

        // Sets the flag only (used while cloning, before the clone is in the scene).
        internal void SetActiveFlag(bool value)
        {
            _activeSelf = value;
        }

        internal void Attach(Component component)
        {
            component.gameObjectRef = this;
            if (component is Transform t)
            {
                _transform = t;
                components.Insert(0, t);
            }
            else
            {
                components.Add(component);
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                if (componentType == typeof(RectTransform) && !(_transform is RectTransform))
                {
                    ReplaceTransformWithRect();
                }
                return _transform;
            }

            var component = (Component)Activator.CreateInstance(componentType, true);
            Attach(component);
            if (activeInHierarchy)
            {
                EngineHost.ActivateComponent(component);
            }
            return component;
        }

        private void ReplaceTransformWithRect()
        {
            Transform old = _transform;
            var rect = new RectTransform();
            rect.CopyLocalValues(old);
            components.Remove(old);
            Attach(rect);
            old.ReplaceWith(rect);
            old.isDestroyed = true;
        }

        public T GetComponent<T>()
        {
            foreach (Component component in components)
            {
                if (component is T found)
                {
                    return found;
                }
            }
            return default;
        }

        public T[] GetComponents<T>()
        {
            var result = new List<T>();
            foreach (Component component in components)
            {
                if (component is T found)
                {
                    result.Add(found);
                }
            }
            return result.ToArray();
        }

        public Component GetComponent(Type type)
        {
            foreach (Component component in components)
            {
                if (type.IsInstanceOfType(component))
                {
                    return component;
                }
            }
            return null;
        }
    }
}
