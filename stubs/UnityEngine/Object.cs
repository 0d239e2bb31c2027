// A stand-in for the Unity engine: objects, game objects and components, without rendering.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

#pragma warning disable 660, 661 // == is Unity's "destroyed counts as null"; Equals stays reference equality
namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        public static bool operator ==(Object a, Object b)
        {
            return IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o.destroyed;
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)(Object)Engine.Clone(original as GameObject);
        }

        // Deferred to the end of the frame, as in Unity.
        public static void Destroy(Object obj)
        {
            Engine.doomed.Add(obj);
        }
    }

    public class GameObject : Object
    {
        public string name;
        public string tag = "Untagged";
        public readonly Transform transform;
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true;

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            components.Add(transform);
        }

        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        internal Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            components.Add(c);
            Engine.Register(c);
            if (activeInHierarchy && c is MonoBehaviour b)
                Engine.Enable(b);
            return c;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public void SetActive(bool value)
        {
            bool was = activeInHierarchy;
            active = value;
            if (!was && activeInHierarchy)
                Engine.Activate(this);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag => gameObject.tag;

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool awoken, started;
        internal readonly List<Engine.Routine> routines = new List<Engine.Routine>();

        // Runs at once up to the first yield, as Unity does.
        public void StartCoroutine(IEnumerator routine)
        {
            var r = new Engine.Routine(routine);
            routines.Add(r);
            if (!r.Step())
                routines.Remove(r);
        }

        public void StopAllCoroutines()
        {
            routines.Clear();
        }
    }
}
