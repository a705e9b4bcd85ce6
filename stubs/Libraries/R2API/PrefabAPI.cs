// Stand-in for R2API's PrefabAPI: clones kept as prefabs, and network prefab registration. Not R2API's code.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

namespace R2API
{
    public static partial class PrefabAPI
    {
        private static GameObject prefabParent;
        private static readonly List<GameObject> networkPrefabs = new List<GameObject>();

        /// <summary>Inactive holder: clones under it stay prefabs (no Awake/Update) until instantiated.</summary>
        private static Transform PrefabParent
        {
            get
            {
                if (!prefabParent)
                {
                    prefabParent = new GameObject("ModdedPrefabs");
                    Object.DontDestroyOnLoad(prefabParent);
                    prefabParent.SetActive(false);
                }
                return prefabParent.transform;
            }
        }

        /// <summary>Copies the object tree under the inactive holder and names the copy.</summary>
        public static GameObject InstantiateClone(this GameObject g, string nameToSet, bool registerNetwork = true)
        {
            GameObject clone = Object.Instantiate(g, PrefabParent);
            clone.name = nameToSet;
            if (registerNetwork) RegisterNetworkPrefab(clone);
            return clone;
        }

        /// <summary>Gives the prefab a NetworkIdentity if it lacks one and records it as networked.</summary>
        public static void RegisterNetworkPrefab(GameObject prefab)
        {
            if (!prefab.GetComponent<NetworkIdentity>()) prefab.AddComponent<NetworkIdentity>();
            if (!networkPrefabs.Contains(prefab)) networkPrefabs.Add(prefab);
        }
    }
}
