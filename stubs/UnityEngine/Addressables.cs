// Stand-in for Unity's Addressables: a load finishes at once with the game's placeholder of the asked type (Placeholders.cs), named after the key. Not Unity's code.

namespace UnityEngine.AddressableAssets
{
    public static partial class Addressables
    {
        // The game's assets are missing art: the placeholders in Stubs' game-assets.txt, found by key
        // (path or GUID); a key not listed there gives a blank object of the type. The same key and
        // type give the same object every time, as a loaded asset does.
        public static ResourceManagement.AsyncOperations.AsyncOperationHandle<T> LoadAssetAsync<T>(object key)
        {
            string name = key != null ? key.ToString() : "";
            return new ResourceManagement.AsyncOperations.AsyncOperationHandle<T>((T)(object)PlaceholderAssets.Game.Load(name, typeof(T)));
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
