// Stand-in for the Unity engine's object model (Object, GameObject, Component, Transform):
// plain objects in memory, no rendering. Written from the calls that BlockSlide's scripts make.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        // Unity's truth test: an object is true while it exists.
        public static implicit operator bool(Object o)
        {
            // Only a null reference gives false here; Unity also gives false for an object that
            // has been destroyed.
            return !ReferenceEquals(o, null);
        }

        // Copies the object with its components, then wakes the copy at once (as Unity does).
        public static T Instantiate<T>(T original) where T : Object
        {
            Component component = original as Component;
            GameObject source = component ? component.gameObject : (GameObject)(Object)original;
            // Only the object's own components are copied; Unity also copies the children under
            // its transform.
            GameObject copy = source.Clone();
            Player.Spawn(copy);
            return component ? (T)(Object)copy.components[source.components.IndexOf(component)] : (T)(Object)copy;
        }

        internal Object Copy()
        {
            return (Object)MemberwiseClone();
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return FindObjectsOfType<T>().FirstOrDefault();
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return Player.Objects().Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().ToArray();
        }
    }

    public class GameObject : Object
    {
        internal List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            AddComponent<Transform>();
        }

        public bool activeSelf { get; private set; } = true;

        public Transform transform { get; private set; }

        public bool activeInHierarchy
        {
            get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            // Only the flag changes; Unity also calls OnEnable or OnDisable on the object's
            // scripts.
            activeSelf = value;
        }

        // A Transform or RectTransform takes the place of the object's transform.
        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            if (component is Transform t)
            {
                components.Remove(transform);
                transform = t;
            }
            components.Add(component);
            return component;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public static GameObject Find(string name)
        {
            return Player.Objects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }

        // Each component is copied field by field; a field that pointed at this object or one of its
        // components points at the copy's.
        internal GameObject Clone()
        {
            GameObject copy = new GameObject(name + "(Clone)") { activeSelf = activeSelf };
            Dictionary<Object, Object> copies = new Dictionary<Object, Object> { [this] = copy };
            copy.components.Clear();
            foreach (Component c in components)
            {
                // A shallow copy, so a list or array field stays shared with the original, where
                // Unity gives serialized fields new ones.
                Component cc = (Component)c.Copy();
                copy.components.Add(cc);
                copies[c] = cc;
            }
            copy.transform = (Transform)copies[transform];
            foreach (Component cc in copy.components)
            {
                for (Type type = cc.GetType(); type != typeof(Object); type = type.BaseType)
                {
                    foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (field.GetValue(cc) is Object value && copies.TryGetValue(value, out Object mapped))
                        {
                            field.SetValue(cc, mapped);
                        }
                    }
                }
            }
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class Behaviour : Component
    {
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(System.Collections.IEnumerator routine)
        {
            return Player.StartCoroutine(routine);
        }
    }

    // Positions are kept in the world; a parent only carries activity and the local offset.
    public class Transform : Component
    {
        public Vector3 position;
        public Vector3 localScale = Vector3.one;
        public Vector3 eulerAngles;

        public Transform parent { get; private set; }

        public Vector3 localPosition
        {
            // Parent rotation and scale are ignored here, and moving a parent leaves its children
            // in place, unlike Unity.
            get { return parent == null ? position : position - parent.position; }
            set { position = parent == null ? value : value + parent.position; }
        }

        public void SetParent(Transform parent)
        {
            this.parent = parent;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition;
    }
}
