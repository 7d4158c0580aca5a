// Stand-in for the Unity engine: plain objects with only the members the plug-ins and the game
// stand-in use. AddComponent<T>() calls the component's Awake, as Unity does when it starts one.
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name { get; set; }
    }

    public class ScriptableObject : Object
    {
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;
    }

    public class MonoBehaviour : Component
    {
    }

    public class Transform : Component
    {
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition { get; set; }
    }

    public class Animator : Component
    {
    }

    public sealed class GameObject : Object
    {
        public GameObject()
        {
            AddComponent<Transform>();
        }

        public bool activeSelf { get; private set; } = true;

        public Transform transform { get; private set; }

        public void SetActive(bool value)
        {
            activeSelf = value;
        }

        /// <summary>
        /// A RectTransform takes the place of the plain Transform, as on a UI object.
        /// </summary>
        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            if (component is Transform moved)
            {
                transform = moved;
            }

            typeof(T).GetMethod("Awake", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(component, null);
            return component;
        }
    }

    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static bool operator ==(Vector2 a, Vector2 b) => a.x == b.x && a.y == b.y;

        public static bool operator !=(Vector2 a, Vector2 b) => !(a == b);

        public override bool Equals(object other) => other is Vector2 v && this == v;

        public override int GetHashCode() => (x, y).GetHashCode();

        public override string ToString() => $"({x}, {y})";
    }
}
