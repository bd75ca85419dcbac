// Stand-in for the Unity engine: only the members that the middleware, example and tests call.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity, nothing here overrides ==, so a destroyed object never compares equal to null.
    /// </summary>
    public class GameObject
    {
        internal readonly List<Component> Components = new();

        public GameObject() => transform = AddComponent<Transform>();

        public Transform transform { get; }

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            Components.Add(component);
            return component;
        }
    }

    public class Component
    {
        public GameObject gameObject { get; internal set; }

        public Component GetComponent(Type type) => gameObject.Components.Find(type.IsInstanceOfType);
    }

    public class Transform : Component { }

    public class MonoBehaviour : Component { }
}
