// Stand-in for the engine's GameObject / Component / Behaviour / MonoBehaviour: a plain object tree with components and lifecycle messages, so the plug-in's code runs. Not the engine's code.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum PrimitiveType
    {
        Sphere = 0,
        Cylinder = 2,
    }

    public partial class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfValue = true;
        // True for objects that stand for loaded assets (prefabs): they are never live in the scene.
        internal bool isAsset;

        public int layer;
        public string tag = "Untagged";

        public GameObject()
            : this("New Game Object", false)
        {
        }

        public GameObject(string name)
            : this(name, false)
        {
        }

        public GameObject(string name, params Type[] components)
            : this(name, Array.IndexOf(components ?? new Type[0], typeof(RectTransform)) >= 0)
        {
            if (components == null) return;
            foreach (Type t in components)
            {
                if (GetComponent(t) == null) AddComponent(t);
            }
        }

        internal GameObject(string name, bool rect)
        {
            this.name = name ?? "";
            Transform t = rect ? new RectTransform() : new Transform();
            t.gameObjectRef = this;
            components.Add(t);
            StandInLoop.RegisterGameObject(this);
        }

        public Transform transform => (Transform)components[0];

        public GameObject gameObject => this;

        public bool activeSelf => activeSelfValue;

        public bool activeInHierarchy => !destroyed && ActiveChain(false);

        // Every object up the parent chain is active; the root must not be an asset unless ignoreAsset.
        internal bool ActiveChain(bool ignoreAsset)
        {
            for (Transform t = transform; t != null; t = t.parentRef)
            {
                GameObject g = t.gameObjectRef;
                if (!g.activeSelfValue) return false;
                if (t.parentRef == null && g.isAsset && !ignoreAsset) return false;
            }
            return true;
        }

        public void SetActive(bool value)
        {
            if (destroyed || activeSelfValue == value) return;
            bool was = activeInHierarchy;
            activeSelfValue = value;
            bool now = activeInHierarchy;
            if (was == now) return;
            if (now) StandInLoop.ActivateTree(this);
            else StandInLoop.DeactivateTree(this);
        }

        public bool CompareTag(string tag)
        {
            return this.tag == tag;
        }

        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            var go = new GameObject(type.ToString());
            go.AddComponent<MeshFilter>();
            go.AddComponent<MeshRenderer>();
            if (type == PrimitiveType.Sphere) go.AddComponent<SphereCollider>();
            else go.AddComponent<CapsuleCollider>();
            return go;
        }

        // ---- components ----

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            if (destroyed || componentType == null) return null;
            if (componentType == typeof(Transform)) return transform;
            if (componentType == typeof(RectTransform)) return SwapToRectTransform();
            if (componentType.IsAbstract || componentType.IsInterface || !typeof(Component).IsAssignableFrom(componentType)) return null;

            foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type needed in req.types)
                {
                    if (needed != null && GetComponent(needed) == null) AddComponent(needed);
                }
            }

            Component c;
            Component.pendingOwner = this;
            try
            {
                c = (Component)Activator.CreateInstance(componentType, true);
            }
            finally
            {
                Component.pendingOwner = null;
            }
            c.gameObjectRef = this;
            components.Add(c);
            if (c is MonoBehaviour mb)
            {
                StandInLoop.Register(mb);
                if (activeInHierarchy) StandInLoop.Awaken(mb);
            }
            return c;
        }

        private RectTransform SwapToRectTransform()
        {
            Transform old = transform;
            if (old is RectTransform existing) return existing;
            var rt = new RectTransform();
            rt.gameObjectRef = this;
            old.CopyTransformValuesTo(rt);
            rt.parentRef = old.parentRef;
            if (old.parentRef != null)
            {
                int i = old.parentRef.children.IndexOf(old);
                old.parentRef.children[i] = rt;
            }
            rt.children.AddRange(old.children);
            foreach (Transform child in rt.children) child.parentRef = rt;
            old.children.Clear();
            old.parentRef = null;
            old.destroyed = true;
            components[0] = rt;
            return rt;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T t) return t;
            }
            return default;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
            {
                if (type.IsInstanceOfType(c)) return c;
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (Component c in components)
            {
                if (c is T t) list.Add(t);
            }
            return list.ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            foreach (GameObject go in Walk(includeInactive))
            {
                T found = go.GetComponent<T>();
                if (found != null) return found;
            }
            return default;
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            foreach (GameObject go in Walk(includeInactive))
            {
                foreach (Component c in go.components)
                {
                    if (c is T t) list.Add(t);
                }
            }
            return list.ToArray();
        }

        public T GetComponentInParent<T>()
        {
            return GetComponentInParent<T>(false);
        }

        public T GetComponentInParent<T>(bool includeInactive)
        {
            for (Transform t = transform; t != null; t = t.parentRef)
            {
                GameObject go = t.gameObjectRef;
                if (!includeInactive && !go.ActiveChain(true)) continue;
                T found = go.GetComponent<T>();
                if (found != null) return found;
            }
            return default;
        }

        // This object and its descendants, depth first; inactive ones (and their subtrees) are skipped unless includeInactive.
        // Only the subtree's own active flags count, so a prefab kept under an inactive holder is searched like an asset.
        internal IEnumerable<GameObject> Walk(bool includeInactive)
        {
            var stack = new Stack<Transform>();
            stack.Push(transform);
            while (stack.Count > 0)
            {
                Transform t = stack.Pop();
                if (t.destroyed) continue;
                if (!includeInactive && !t.gameObjectRef.activeSelfValue) continue;
                yield return t.gameObjectRef;
                for (int i = t.children.Count - 1; i >= 0; i--) stack.Push(t.children[i]);
            }
        }
    }

    public partial class Component : Object
    {
        [ThreadStatic]
        internal static GameObject pendingOwner;

        internal GameObject gameObjectRef;

        public Component()
        {
            gameObjectRef = pendingOwner;
        }

        public GameObject gameObject => gameObjectRef;

        public Transform transform => gameObjectRef?.transform;

        public string tag
        {
            get { return gameObjectRef.tag; }
            set { gameObjectRef.tag = value; }
        }

        public bool CompareTag(string tag)
        {
            return gameObjectRef.tag == tag;
        }

        public T GetComponent<T>()
        {
            return gameObjectRef.GetComponent<T>();
        }

        public Component GetComponent(Type type)
        {
            return gameObjectRef.GetComponent(type);
        }

        public T[] GetComponents<T>()
        {
            return gameObjectRef.GetComponents<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return gameObjectRef.GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return gameObjectRef.GetComponentInChildren<T>(includeInactive);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return gameObjectRef.GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return gameObjectRef.GetComponentsInChildren<T>(includeInactive);
        }

        public T GetComponentInParent<T>()
        {
            return gameObjectRef.GetComponentInParent<T>(false);
        }

        public T GetComponentInParent<T>(bool includeInactive)
        {
            return gameObjectRef.GetComponentInParent<T>(includeInactive);
        }
    }

    public partial class Behaviour : Component
    {
        private bool enabledValue = true;

        public bool enabled
        {
            get { return enabledValue; }
            set
            {
                if (enabledValue == value) return;
                enabledValue = value;
                if (this is MonoBehaviour mb && !destroyed && mb.awakened && gameObjectRef != null && gameObjectRef.activeInHierarchy)
                {
                    StandInLoop.SendMessageTo(mb, value ? "OnEnable" : "OnDisable");
                }
            }
        }

        public bool isActiveAndEnabled => enabledValue && !destroyed && gameObjectRef != null && gameObjectRef.activeInHierarchy;
    }

    public partial class MonoBehaviour : Behaviour
    {
        internal bool awakened;
        internal bool started;

        internal void ResetLifecycle()
        {
            awakened = false;
            started = false;
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return StandInLoop.StartCoroutine(this, routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            StandInLoop.StopCoroutine(this, routine);
        }

        public void Invoke(string methodName, float time)
        {
            StandInLoop.ScheduleInvoke(this, methodName, time);
        }

        public void CancelInvoke(string methodName)
        {
            StandInLoop.CancelInvoke(this, methodName);
        }
    }
}
