// Stand-in for the engine's UnityEngine.Object (and ScriptableObject): plain objects with names, a destroyed state and cloning, so the plug-in's code runs. Not the engine's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public partial class Object
    {
        private static int nextInstanceId = 1;

        private int instanceId = nextInstanceId++;
        private string objectName = "";
        internal bool destroyed;

        public string name
        {
            get { return this is Component c && c.gameObjectRef != null ? c.gameObjectRef.name : objectName; }
            set
            {
                if (this is Component c && c.gameObjectRef != null) c.gameObjectRef.name = value;
                else objectName = value ?? "";
            }
        }

        public int GetInstanceID()
        {
            return instanceId;
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        public override bool Equals(object other)
        {
            if (other is Object o) return this == o;
            return other == null && destroyed;
        }

        public override int GetHashCode()
        {
            return instanceId;
        }

        private static bool IsNull(Object o)
        {
            return o is null || o.destroyed;
        }

        public static implicit operator bool(Object o)
        {
            return !IsNull(o);
        }

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a);
            bool bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        internal Object ShallowCopy()
        {
            Object copy = (Object)MemberwiseClone();
            copy.instanceId = nextInstanceId++;
            return copy;
        }

        // ---- Instantiate ----

        public static Object Instantiate(Object original)
        {
            return Cloner.Clone(original, null, false, null, null);
        }

        public static Object Instantiate(Object original, Transform parent)
        {
            return Cloner.Clone(original, parent, false, null, null);
        }

        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace)
        {
            return Cloner.Clone(original, parent, instantiateInWorldSpace, null, null);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Cloner.Clone(original, null, true, position, rotation);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent)
        {
            return Cloner.Clone(original, parent, true, position, rotation);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Cloner.Clone(original, null, false, null, null);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Cloner.Clone(original, parent, false, null, null);
        }

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            return (T)Cloner.Clone(original, parent, worldPositionStays, null, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Cloner.Clone(original, null, true, position, rotation);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return (T)Cloner.Clone(original, parent, true, position, rotation);
        }

        // ---- Destroy ----

        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            // With no delay this stub destroys the object at once through StandInLoop.DestroyNow.
            // Unity delays the destruction of a plain Destroy until after the current update loop.
            if (t > 0f) StandInLoop.ScheduleDestroy(obj, Time.time + t);
            else StandInLoop.DestroyNow(obj);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (IsNull(obj)) return;
            StandInLoop.DestroyNow(obj);
        }

        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            // The allowDestroyingAssets flag is ignored in this stub. In Unity it must be true to
            // destroy an asset, and without it Unity refuses with an error.
            DestroyImmediate(obj);
        }

        /// <summary>
        /// Empty in this stub. Unity keeps the target alive across scene loads; here nothing is
        /// marked.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (GameObject go in StandInLoop.AllGameObjects())
            {
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go.components)
                {
                    if (c is T found && !(c is Behaviour b && !b.enabled)) return found;
                }
            }
            return null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var found = new System.Collections.Generic.List<T>();
            foreach (GameObject go in StandInLoop.AllGameObjects())
            {
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go.components)
                {
                    if (c is T t && !(c is Behaviour b && !b.enabled)) found.Add(t);
                }
            }
            return found.ToArray();
        }
    }

    public partial class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }

        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            StandInLoop.SendMessageTo(so, "Awake");
            StandInLoop.SendMessageTo(so, "OnEnable");
            return so;
        }
    }

    // Clones objects for Instantiate: a GameObject tree with its components (fields shallow-copied,
    // references into the cloned tree remapped), or a plain shallow copy for other objects.
    internal static class Cloner
    {
        public static Object Clone(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            if (original is null || original.destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject sourceGo = original as GameObject ?? (original as Component)?.gameObjectRef;
            if (sourceGo == null)
            {
                // A non-scene object such as a ScriptableObject gets only a MemberwiseClone here,
                // so its arrays, lists and class fields stay shared with the original. Unity
                // copies such objects through serialization, which gives them their own
                // containers.
                Object copy = original.ShallowCopy();
                copy.name = original.name + "(Clone)";
                return copy;
            }

            var map = new Dictionary<Object, Object>();
            GameObject root = CloneTree(sourceGo, map);
            root.name = sourceGo.name + "(Clone)";
            foreach (Object o in map.Values)
            {
                if (o is Component c && !(c is Transform)) Remap(c, map);
            }

            Transform rt = root.transform;
            Transform st = sourceGo.transform;
            if (position.HasValue)
            {
                rt.SetParentNoNotify(parent, false);
                rt.position = position.Value;
                rt.rotation = rotation.Value;
            }
            else if (worldSpace)
            {
                rt.SetParentNoNotify(parent, false);
                rt.position = st.position;
                rt.rotation = st.rotation;
            }
            else
            {
                rt.SetParentNoNotify(parent, false);
            }

            if (root.activeInHierarchy) StandInLoop.ActivateTree(root);
            return original is GameObject ? root : map[original];
        }

        private static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name, source.transform is RectTransform);
            go.layer = source.layer;
            go.tag = source.tag;
            go.activeSelfValue = source.activeSelfValue;
            map[source] = go;

            Transform st = source.transform;
            Transform gt = go.transform;
            st.CopyTransformValuesTo(gt);
            map[st] = gt;

            foreach (Component c in source.components)
            {
                if (c is Transform) continue;
                // MemberwiseClone carries over every field of the component, including private
                // ones that are not serialized. Unity's Instantiate copies only serialized fields
                // and leaves the others at their initial values.
                Component copy = (Component)c.ShallowCopy();
                copy.gameObjectRef = go;
                if (copy is MonoBehaviour mb) mb.ResetLifecycle();
                go.components.Add(copy);
                if (copy is MonoBehaviour m) StandInLoop.Register(m);
                map[c] = copy;
            }

            foreach (Transform child in st.children.ToArray())
            {
                GameObject childCopy = CloneTree(child.gameObject, map);
                childCopy.transform.SetParentNoNotify(gt, false);
            }
            return go;
        }

        private static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
        private static readonly Dictionary<Type, bool> needsCopyCache = new Dictionary<Type, bool>();
        private static readonly MethodInfo memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        // Instance fields of the type and its bases, below Component/Object.
        private static FieldInfo[] FieldsOf(Type type)
        {
            if (fieldCache.TryGetValue(type, out FieldInfo[] fields)) return fields;
            var list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(Component) && t != typeof(Object) && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
            {
                list.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly));
            }
            fields = list.ToArray();
            fieldCache[type] = fields;
            return fields;
        }

        // Whether a value of this declared type may hold engine-object references or containers that a copy must not share.
        private static bool NeedsCopy(Type type)
        {
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || type.IsPointer) return false;
            if (needsCopyCache.TryGetValue(type, out bool needs)) return needs;
            needsCopyCache[type] = false; // guards against recursive types while deciding
            if (type == typeof(object) || typeof(Object).IsAssignableFrom(type) || typeof(Delegate).IsAssignableFrom(type) || type.IsArray || type.IsInterface) needs = true;
            else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) needs = true;
            else if (type.IsValueType || IsOwnSerializableClass(type))
            {
                foreach (FieldInfo f in FieldsOf(type))
                {
                    if (NeedsCopy(f.FieldType))
                    {
                        needs = true;
                        break;
                    }
                }
            }
            needsCopyCache[type] = needs;
            return needs;
        }

        // [Serializable] classes outside the runtime library (whose collections keep their own copies rules).
        private static bool IsOwnSerializableClass(Type type)
        {
            return type.IsClass && type.IsSerializable && !(type.Namespace ?? "").StartsWith("System");
        }

        private static void Remap(Component c, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in FieldsOf(c.GetType()))
            {
                if (!NeedsCopy(f.FieldType)) continue;
                object value = f.GetValue(c);
                if (value != null) f.SetValue(c, CopyValue(value, map, 0));
            }
        }

        // Arrays, lists, structs and [Serializable] classes are copied (not shared with the source;
        // their [NonSerialized] fields start new); references to objects of the cloned tree point to
        // their clones; delegates are dropped.
        private static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
        {
            if (value == null) return null;
            if (value is Object o) return map.TryGetValue(o, out Object mapped) ? mapped : o;
            if (value is Delegate) return null;
            Type type = value.GetType();
            if (!NeedsCopy(type) || depth > 6) return value;
            if (value is Array array)
            {
                var copy = (Array)array.Clone();
                Type elementType = type.GetElementType();
                if (elementType.IsPrimitive || elementType.IsEnum || elementType == typeof(string)) return copy;
                for (int i = 0; i < copy.Length; i++) copy.SetValue(CopyValue(copy.GetValue(i), map, depth + 1), i);
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (object e in (IList)value) list.Add(CopyValue(e, map, depth + 1));
                return list;
            }
            if (type.IsValueType || IsOwnSerializableClass(type))
            {
                object copy = type.IsValueType ? value : memberwiseClone.Invoke(value, null);
                foreach (FieldInfo f in FieldsOf(type))
                {
                    // A field left out of serialization is not carried over: the copy gets a new one.
                    if (f.IsNotSerialized)
                    {
                        f.SetValue(copy, f.FieldType.IsValueType || f.FieldType.GetConstructor(Type.EmptyTypes) == null ? null : Activator.CreateInstance(f.FieldType));
                        continue;
                    }
                    if (!NeedsCopy(f.FieldType)) continue;
                    object fieldValue = f.GetValue(copy);
                    if (fieldValue != null) f.SetValue(copy, CopyValue(fieldValue, map, depth + 1));
                }
                return copy;
            }
            return value;
        }
    }
}
