// Stand-in for the Unity engine (not Unity): objects, components and the scene tree.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        public string name { get; set; }

        /// <summary>
        /// Only tests for a null reference; Unity's conversion is also false for a destroyed
        /// object.
        /// </summary>
        public static implicit operator bool(Object obj)
        {
            return !ReferenceEquals(obj, null);
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        private bool active = true;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            AddComponent<Transform>();
        }

        public Transform transform { get { return (Transform)components[0]; } }
        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy { get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

        public void SetActive(bool value)
        {
            active = value;
            if (activeInHierarchy) {
                foreach (MonoBehaviour behaviour in transform.GetComponentsInChildren<MonoBehaviour>(false)) {
                    Engine.Awake(behaviour);
                }
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            Component component = (Component)Activator.CreateInstance(componentType, true);
            component.gameObject = this;
            components.Add(component);
            MonoBehaviour behaviour = component as MonoBehaviour;
            if (behaviour != null) {
                Engine.Add(behaviour);
                if (activeInHierarchy) {
                    Engine.Awake(behaviour);
                }
            }
            return component;
        }

        public T GetComponent<T>() where T : class
        {
            foreach (Component component in components) {
                T found = component as T;
                if (found != null) {
                    return found;
                }
            }
            return null;
        }

        /// <summary>Calls the method of that name on every script of this object.</summary>
        public void SendMessage(string methodName)
        {
            // A script without the method is skipped silently, whereas Unity by default logs an
            // error when no script receives the message.
            foreach (Component component in components.ToArray()) {
                if (component is MonoBehaviour) {
                    Engine.Invoke((MonoBehaviour)component, methodName);
                }
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public new string name { get { return gameObject.name; } set { gameObject.name = value; } }

        public T GetComponent<T>() where T : class
        {
            return gameObject.GetComponent<T>();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive) where T : class
        {
            List<T> result = new List<T>();
            Collect(transform, includeInactive, result);
            return result.ToArray();
        }

        private static void Collect<T>(Transform node, bool includeInactive, List<T> result) where T : class
        {
            if (!includeInactive && !node.gameObject.activeInHierarchy) {
                return;
            }
            foreach (Component component in node.gameObject.components) {
                if (component is T) {
                    result.Add(component as T);
                }
            }
            foreach (Transform child in node.children) {
                Collect(child, includeInactive, result);
            }
        }
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        private Transform parentTransform;

        public Vector3 localPosition { get; set; }

        public Vector3 position
        {
            // Adds local positions only; unlike Unity, the parent's rotation and scale are not
            // applied.
            get { return parentTransform == null ? localPosition : parentTransform.position + localPosition; }
            set { localPosition = parentTransform == null ? value : value - parentTransform.position; }
        }

        public Transform parent
        {
            get { return parentTransform; }
            // The local position is kept, so the world position follows the new parent. Unity's
            // parent setter keeps the world position instead.
            set {
                if (parentTransform != null) {
                    parentTransform.children.Remove(this);
                }
                parentTransform = value;
                if (value != null) {
                    value.children.Add(this);
                }
            }
        }

        /// <summary>Finds a child, active or not, by a path of names such as "a/b/c".</summary>
        public Transform Find(string path)
        {
            Transform node = this;
            foreach (string part in path.Split('/')) {
                node = node.children.Find(child => child.name == part);
                if (node == null) {
                    return null;
                }
            }
            return node;
        }
    }

    public class Behaviour : Component
    {
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Engine.StartCoroutine(routine);
        }
    }

    public enum CameraClearFlags
    {
        Skybox = 1,
        SolidColor = 2,
        Depth = 3,
        Nothing = 4
    }

    public class Camera : Behaviour
    {
        public CameraClearFlags clearFlags { get; set; }
    }

    public class TextAsset : Object
    {
        public TextAsset(byte[] bytes)
        {
            this.bytes = bytes;
        }

        public byte[] bytes { get; private set; }
        public string text { get { return System.Text.Encoding.UTF8.GetString(bytes); } }
    }

    /// <summary>A plain bundle: one text asset whose bytes are the whole file.</summary>
    public class AssetBundle : Object
    {
        private readonly TextAsset asset;

        internal AssetBundle(string assetName, byte[] bytes)
        {
            asset = new TextAsset(bytes);
            asset.name = assetName;
        }

        public string[] GetAllAssetNames()
        {
            return new string[] { asset.name };
        }

        public T LoadAsset<T>(string assetName) where T : Object
        {
            return assetName == asset.name ? asset as T : null;
        }

        public T[] LoadAllAssets<T>() where T : Object
        {
            return asset is T ? new T[] { asset as T } : new T[0];
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
        }
    }
}
