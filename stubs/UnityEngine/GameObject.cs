// Stand-in for UnityEngine's GameObject (Unity is the host and is not here): components, activation with
// OnEnable/OnDisable, RequireComponent and SendMessage by reflection.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        internal bool prefab;
        bool active = true;
        Transform ownTransform;

        public GameObject(string name)
        {
            this.name = name;
            prefab = Engine.buildingPrefab > 0;
            if (!prefab)
            {
                Engine.objects.Add(this);
            }
            ownTransform = new Transform();
            Engine.Attach(this, ownTransform);
        }

        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (Type t in components)
            {
                AddComponent(t);
            }
        }

        public Transform transform { get { return ownTransform; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return active; } }

        public bool activeInHierarchy
        {
            get
            {
                if (!active || prefab || destroyed)
                {
                    return false;
                }
                Transform p = ownTransform.parentRef;
                return p == null || p.owner.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (active == value)
            {
                return;
            }
            bool before = activeInHierarchy;
            active = value;
            Engine.ActiveChanged(this, before);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                // Only the first type of each RequireComponent is added here, unlike Unity, which
                // also adds the second and third types the attribute can name.
                if (req.m_Type0 != null && GetComponent(req.m_Type0) == null)
                {
                    AddComponent(req.m_Type0);
                }
            }
            // No check for DisallowMultipleComponent or for a second Transform here, unlike Unity,
            // which refuses both with an error.
            Component c = (Component)Activator.CreateInstance(componentType, true);
            Engine.Attach(this, c);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T t && !c.destroyed)
                {
                    return t;
                }
            }
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
            {
                if (type.IsInstanceOfType(c) && !c.destroyed)
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> found = new List<T>();
            foreach (Component c in components)
            {
                if (c is T t && !c.destroyed)
                {
                    found.Add(t);
                }
            }
            return found.ToArray();
        }

        public void SendMessage(string methodName)
        {
            Engine.Send(this, methodName, null, false, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, object value)
        {
            Engine.Send(this, methodName, value, true, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            Engine.Send(this, methodName, null, false, options);
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            Engine.Send(this, methodName, value, true, options);
        }
    }
}
