// Stand-in for UNET's scene change on the server (UnityEngine.Networking): the objects spawned in a scene go when the next scene loads. Not Unity's code.
using System.Collections.Generic;

namespace UnityEngine.Networking
{
    public static partial class NetworkServer
    {
        private static readonly List<GameObject> spawnedInScene = new List<GameObject>();

        // Host: a new scene loads; every object spawned in the one before is destroyed.
        public static void DestroySceneObjects()
        {
            foreach (GameObject obj in spawnedInScene)
            {
                if (obj)
                {
                    Object.Destroy(obj);
                }
            }
            spawnedInScene.Clear();
        }
    }
}
