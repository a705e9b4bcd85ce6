// Stand-in for Unity's UnityEngine.SceneManagement: a scene is a name and its root objects; the host raises the load events. Not Unity's code.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public partial struct Scene
    {
        private readonly GameObject[] roots;

        // Host-side: a loaded scene with the root objects the host made for it.
        public Scene(string name, params GameObject[] roots)
        {
            this.name = name;
            this.roots = roots ?? new GameObject[0];
        }

        public string name { get; }

        public GameObject[] GetRootGameObjects()
        {
            List<GameObject> live = new List<GameObject>();
            foreach (GameObject root in roots ?? new GameObject[0])
            {
                if (root)
                {
                    live.Add(root);
                }
            }
            return live.ToArray();
        }
    }

    public static partial class SceneManager
    {
        private static Scene active;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static event Action<Scene, Scene> activeSceneChanged;

        // Host-side: announces that a scene finished loading. A Single load also makes it the
        // active scene (activeSceneChanged is raised first, as Unity does).
        public static void RaiseSceneLoaded(Scene scene, LoadSceneMode mode = LoadSceneMode.Single)
        {
            if (mode == LoadSceneMode.Single)
            {
                Scene previous = active;
                active = scene;
                activeSceneChanged?.Invoke(previous, scene);
            }
            sceneLoaded?.Invoke(scene, mode);
        }
    }
}
