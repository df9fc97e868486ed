// Plain stand-in for the Unity engine's objects, components and one loaded scene (the engine is
// not rebuilt): only the members that src/ and host/ call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        /// Clones a GameObject into the scene: new instances of its components, public fields copied.
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            GameObject source = original as GameObject, clone = new GameObject(source.name + "(Clone)");
            foreach (Component component in source.components.Where(c => c is not Transform))
            {
                Component copy = (Component)Activator.CreateInstance(component.GetType());
                // Only public fields are copied, and reference values are shared, unlike Unity,
                // whose copy also takes serialized private fields and duplicates nested
                // serializable objects.
                foreach (var field in component.GetType().GetFields()) field.SetValue(copy, field.GetValue(component));
                clone.add(copy);
            }
            clone.transform.localPosition = position;
            clone.transform.localRotation = rotation;
            return clone as T;
        }

        /// <summary>
        /// True for any non-null reference; Unity also gives false for a destroyed object.
        /// </summary>
        public static implicit operator bool(Object o) => o is not null;
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class MonoBehaviour : Component { }

    public class GameObject : Object
    {
        /// The loaded scene's objects, which the host's scene loader replaces.
        internal static readonly List<GameObject> scene = new();
        internal readonly List<Component> components = new();
        public readonly Transform transform;
        public bool isStatic;

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            scene.Add(this);
        }

        public static GameObject Find(string name) => scene.Find(o => o.name == name);

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T AddComponent<T>() where T : Component, new() => (T)add(new T());

        /// Each public List field gets a list of its own, as Unity's serializer gives every instance.
        internal Component add(Component component)
        {
            component.gameObject = this;
            foreach (var field in component.GetType().GetFields().Where(f => f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>)))
            {
                IList own = (IList)Activator.CreateInstance(field.FieldType);
                foreach (object item in (IList)field.GetValue(component) ?? own) own.Add(item);
                field.SetValue(component, own);
            }
            components.Add(component);
            return component;
        }
    }

    /// World values go through the parent chain; there is no scale.
    public class Transform : Component
    {
        readonly List<Transform> children_ = new();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Transform parent { get; private set; }

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.position + parent.rotation * localPosition;
            set => localPosition = parent == null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position);
        }

        public Quaternion rotation
        {
            get => parent == null ? localRotation : parent.rotation * localRotation;
            set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
        }

        /// Keeps the world pose.
        public void SetParent(Transform new_parent)
        {
            Vector3 world_position = position;
            Quaternion world_rotation = rotation;
            parent?.children_.Remove(this);
            parent = new_parent;
            new_parent?.children_.Add(this);
            position = world_position;
            rotation = world_rotation;
        }

        /// Direct children only.
        public Transform Find(string name) => children_.Find(c => c.gameObject.name == name);

        public void LookAt(Vector3 worldPosition, Vector3 worldUp) => rotation = Quaternion.LookRotation(worldPosition - position, worldUp);
    }

    public class Camera : Component
    {
        /// <summary>
        /// The first Camera in the scene, unlike Unity, which takes an enabled camera tagged
        /// MainCamera.
        /// </summary>
        public static Camera main => GameObject.scene.Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null);
    }

    public class Material : Object { }

    public class Renderer : Component
    {
        public Material material;
    }
}
