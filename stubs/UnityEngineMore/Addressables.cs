// Stand-in for Unity's Addressables: a load finishes at once with a blank placeholder of the asked type, named after the key. Not Unity's code.
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace UnityEngine.AddressableAssets
{
    public static partial class Addressables
    {
        private static readonly Dictionary<string, object> loaded = new Dictionary<string, object>();

        // The same key and type give the same object every time, as a loaded asset does.
        public static ResourceManagement.AsyncOperations.AsyncOperationHandle<T> LoadAssetAsync<T>(object key)
        {
            string name = key != null ? key.ToString() : "";
            string cacheKey = typeof(T).FullName + "|" + name;
            object asset;
            if (!loaded.TryGetValue(cacheKey, out asset) || (asset is Object && !(Object)asset))
            {
                asset = MakePlaceholder(typeof(T), name);
                loaded[cacheKey] = asset;
            }
            return new ResourceManagement.AsyncOperations.AsyncOperationHandle<T>((T)asset);
        }

        private static object MakePlaceholder(Type type, string name)
        {
            if (type == typeof(GameObject))
            {
                return new GameObject(name);
            }
            if (typeof(Component).IsAssignableFrom(type))
            {
                return new GameObject(name).AddComponent(type);
            }
            object instance;
            try
            {
                instance = Activator.CreateInstance(type, true);
            }
            catch (MissingMethodException)
            {
                instance = FormatterServices.GetUninitializedObject(type);
            }
            Object unityObject = instance as Object;
            if (unityObject != null)
            {
                unityObject.name = name;
            }
            return instance;
        }
    }
}

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public partial struct AsyncOperationHandle<TObject>
    {
        private readonly TObject result;

        public AsyncOperationHandle(TObject result)
        {
            this.result = result;
        }

        public TObject WaitForCompletion()
        {
            return result;
        }
    }
}
