/*
 * On the moon2 and outro scenes, finds each listed rescue dropship by its root name and child
 * path, hides its skinned mesh and collision, and parents a copy of the pelican prefab to the
 * dropship's armature bone so the ship's own animation carries it. Swap gathers the rig, disables
 * the originals and records the pelican's ramp and wing rest rotations in a Swapped record. Apply
 * then scales, places and poses the pelican from that record, and on moon2 bakes the posed mesh
 * into a world-layer collider that AddHull built. The prefab's size is measured once by Extent and
 * cached for later swaps, and nothing happens until Init subscribes the scene-load handler.
 */
using RoR2;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

namespace HelldiversMod.Survivors.Helldiver.Components
{
    public static class RescueShipSwap
    {
        /// <summary>
        /// Each entry is a scene root name, then, after the first '/', the child path under that
        /// root to the dropship transform. Only the third entry ends in "Space", which marks it as
        /// a space ship for Apply.
        /// </summary>
        private static readonly string[] ShipPaths = new string[]
        {
            "Moon2DropshipZone/RescueshipMoon/escapeship",
            "Set 1 - Moon Surface/Dropship",
            "Set 2 - Space/Dropship, Space"
        };

        /// <summary>
        /// Per-ship record handed from Swap to Apply: the carrying bone, the pelican instance, the
        /// measured size, the pose flags, the moving parts with their rest rotations, and the hull
        /// pieces that only a ramp-open ship gets.
        /// </summary>
        private class Swapped
        {
            public Transform bone;
            public Transform pelican;
            /// <summary>
            /// Largest world-space extent of the original dropship mesh, in the same units as
            /// pelicanSize.
            /// </summary>
            public float fit;
            public bool rampOpen, space;
            public Transform ramp, wingL, wingR;
            /// <summary>
            /// Read right after instantiation; Apply rotates from these, so calling Apply again
            /// gives the same pose instead of stacking turns.
            /// </summary>
            public Quaternion rampRest, wingLRest, wingRRest;

            // hull
            public SkinnedMeshRenderer skin;
            /// <summary>
            /// Stays null unless AddHull ran, and Apply uses that as its test for rebaking.
            /// </summary>
            public MeshCollider hull;
            public Mesh hullMesh;
        }

        /// <summary>
        /// -1 means not measured yet. A failed measurement returns -1 and leaves it unmeasured, so
        /// the next swap tries again; a zero result is kept and makes every later swap bail out.
        /// </summary>
        private static float pelicanSize = -1f;

        /// <summary>
        /// Given in the pelican's own units: Apply multiplies it by the pelican's local scale, so
        /// the offset stays matched to the ship at any size.
        /// </summary>
        public static Vector3 offset = new Vector3(0.02f, 2.32f, 0.14f);
        public static readonly Vector3 euler = new Vector3(90f, 0f, 0f);

        /// <summary>
        /// Fraction of the dropship's extent that the pelican's largest extent is scaled to.
        /// </summary>
        public const float sizeMult = 0.68f;

        public static void Init()
        {
            SceneManager.sceneLoaded += OnSceneLoaded;
        }

        private static void OnSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            if (scene.name != "moon2" && scene.name != "outro")
            {
                return;
            }

            GameObject prefab = HelldiversAssets.pelicanPrefab;
            if (prefab == null)
            {
                return;
            }

            // Example: the root "Set 2 - Space" matches the third path, so Find looks for the
            // child "Dropship, Space" and the swap runs with space set.
            foreach (GameObject root in scene.GetRootGameObjects())
            {
                foreach (string path in ShipPaths)
                {
                    int sep = path.IndexOf('/');
                    if (root.name != path.Substring(0, sep))
                    {
                        continue;
                    }

                    Transform ship = root.transform.Find(path.Substring(sep + 1));
                    if (ship != null)
                    {
                        // The ramp is posed open only on moon2; in outro it stays shut and the
                        // ship's jets are hidden.
                        Swap(ship, prefab, scene.name == "moon2", path.EndsWith("Space"));
                    }
                }
            }
        }

        private static void Swap(Transform ship, GameObject prefab, bool rampOpen, bool space)
        {
            Transform meshTransform = ship.Find("DropshipMesh");
            Transform bone = ship.Find("DropshipArmature/ROOT/Base");
            SkinnedMeshRenderer skin = meshTransform ? meshTransform.GetComponent<SkinnedMeshRenderer>() : null;
            if (skin == null || bone == null)
            {
                Log.Warning(ship.name + ": rig not as expected, rescue ship left alone");
                return;
            }

            // Mesh bounds are local, so they are scaled by the mesh transform's world scale, and
            // Abs handles mirrored axes.
            Bounds bounds = skin.sharedMesh.bounds;
            Vector3 world = Vector3.Scale(bounds.size, meshTransform.lossyScale);
            float fit = Mathf.Max(Mathf.Abs(world.x), Mathf.Abs(world.y), Mathf.Abs(world.z));

            if (pelicanSize < 0f)
            {
                pelicanSize = Extent(prefab);
            }
            // Without a usable pelican size the method returns before anything is disabled, so the
            // original dropship stays as it was.
            if (pelicanSize <= 0f)
            {
                return;
            }

            skin.enabled = false;
            Animator animator = ship.GetComponent<Animator>();
            if (animator != null)
            {
                // Renderer-based culling could stop the animator now that its skinned renderer is
                // off, freezing the bone the pelican is parented to.
                animator.cullingMode = AnimatorCullingMode.AlwaysAnimate;
            }

            SurfaceDef surface = null;
            // Every child collider whose name starts with "Collision" is turned off, inactive ones
            // included. The first SurfaceDef found among them is kept for the pelican's hull.
            foreach (Collider col in ship.GetComponentsInChildren<Collider>(true))
            {
                if (!col.name.StartsWith("Collision"))
                {
                    continue;
                }

                col.enabled = false;
                SurfaceDefProvider provider = col.GetComponent<SurfaceDefProvider>();
                if (surface == null && provider != null)
                {
                    surface = provider.surfaceDef;
                }
            }

            if (!rampOpen)
            {
                HideJets(bone);
            }

            // Parented under the animated bone with its local values kept, so Apply's scale,
            // position and rotation are all relative to that bone.
            GameObject pelican = UnityEngine.Object.Instantiate(prefab, bone, false);
            pelican.name = "PelicanRescue";

            // Every game instance builds its own copy on scene load, so the NetworkIdentity
            // components are removed from the copy.
            foreach (NetworkIdentity identity in pelican.GetComponentsInChildren<NetworkIdentity>(true))
            {
                UnityEngine.Object.Destroy(identity);
            }

            Swapped s = new Swapped
            {
                bone = bone, pelican = pelican.transform, fit = fit, rampOpen = rampOpen, space = space
            };

            // The prefab needs a ChildLocator with Ramp, WingL and WingR entries; their current
            // rotations are taken as the rest poses.
            ChildLocator locator = pelican.GetComponent<ChildLocator>();
            s.ramp = locator.FindChild("Ramp");
            s.wingL = locator.FindChild("WingL");
            s.wingR = locator.FindChild("WingR");
            s.rampRest = s.ramp.localRotation;
            s.wingLRest = s.wingL.localRotation;
            s.wingRRest = s.wingR.localRotation;

            if (rampOpen)
            {
                AddHull(s, surface);
            }

            Apply(s);
        }

        private static void HideJets(Transform bone)
        {
            foreach (Transform child in bone.GetComponentsInChildren<Transform>(true))
            {
                if (child.name != "JetCenter" && !child.name.StartsWith("JetsOn"))
                {
                    continue;
                }

                foreach (Renderer r in child.GetComponentsInChildren<Renderer>(true))
                {
                    r.enabled = false;
                }

                foreach (Light l in child.GetComponentsInChildren<Light>(true))
                {
                    l.enabled = false;
                }
            }
        }

        private static void Apply(Swapped s)
        {
            // Example: a dropship extent of 20 against a pelican extent of 10 gives a target of
            // 1.36 (20/10*0.68). Under a bone of world scale 2, the pelican's local scale becomes
            // 0.68, which is 1.36 in world terms.
            float target = s.fit / pelicanSize * sizeMult;
            float boneScale = Mathf.Abs(s.bone.lossyScale.x);
            // A near-zero bone scale is ignored rather than divided by.
            float scale = boneScale > 0.0001f ? target / boneScale : target;

            s.pelican.localScale = Vector3.one * scale;
            s.pelican.localPosition = offset * scale;
            Quaternion jig = Quaternion.Euler(euler);
            if (s.space)
            {
                // space ones are upside-down
                jig *= Quaternion.Euler(0f, 0f, 180f);
            }
            s.pelican.localRotation = jig;

            // Each part turns about its local Z from its rest rotation. The ramp goes to -50 when
            // open or 90 when closed. The wings go to 0 in space or 90 otherwise, with the right
            // wing turned the opposite way to mirror the left.
            float ramp = s.rampOpen ? -50f : 90f;
            float wing = s.space ? 0f : 90f;
            s.ramp.localRotation = s.rampRest * Quaternion.AngleAxis(ramp, Vector3.forward);
            s.wingL.localRotation = s.wingLRest * Quaternion.AngleAxis(wing, Vector3.forward);
            s.wingR.localRotation = s.wingRRest * Quaternion.AngleAxis(-wing, Vector3.forward);

            // The hull is baked after posing, so the collider matches the final ramp and wing
            // angles.
            if (s.hull != null)
            {
                BakeHull(s);
            }
        }

        private static void AddHull(Swapped s, SurfaceDef surface)
        {
            // The first skinned renderer in the pelican is the mesh that gets baked; without one,
            // no hull is made and Apply skips baking.
            SkinnedMeshRenderer skin = s.pelican.GetComponentInChildren<SkinnedMeshRenderer>(true);
            if (skin == null)
            {
                return;
            }

            GameObject holder = new GameObject("PelicanHull");
            // The world layer makes the collider act as level geometry, and parenting it under the
            // skin's transform applies the scale that BakeMesh leaves out.
            holder.layer = LayerIndex.world.intVal;
            holder.transform.SetParent(skin.transform, false);
            if (surface != null)
            {
                holder.AddComponent<SurfaceDefProvider>().surfaceDef = surface;
            }

            s.skin = skin;
            s.hullMesh = new Mesh { name = "PelicanHull" };
            s.hull = holder.AddComponent<MeshCollider>();
        }

        private static void BakeHull(Swapped s)
        {
            // Bakes the posed skinned mesh without the renderer's scale, which the collider's
            // parent transform applies; clearing sharedMesh first forces the collider to take
            // the new vertices.
            s.skin.BakeMesh(s.hullMesh, false);
            s.hull.sharedMesh = null;
            s.hull.sharedMesh = s.hullMesh;

            // With the baked hull in place, the prefab's HullFloor and RampDeck children are
            // removed; Destroy takes effect at the end of the frame.
            Transform floor = s.pelican.Find("HullFloor");
            if (floor != null)
            {
                UnityEngine.Object.Destroy(floor.gameObject);
            }

            Transform deck = s.ramp.Find("RampDeck");
            if (deck != null)
            {
                UnityEngine.Object.Destroy(deck.gameObject);
            }
        }

        /// <summary>
        /// Returns the largest side of a box enclosing every renderer mesh in the prefab, or -1
        /// when no renderer has a mesh.
        /// </summary>
        private static float Extent(GameObject prefab)
        {
            bool found = false;
            Bounds box = default;
            foreach (Renderer r in prefab.GetComponentsInChildren<Renderer>(true))
            {
                Mesh mesh = null;
                MeshFilter filter = r.GetComponent<MeshFilter>();
                if (filter)
                {
                    mesh = filter.sharedMesh;
                }
                // A skinned renderer's own mesh wins over any MeshFilter on the same object.
                SkinnedMeshRenderer skin = r as SkinnedMeshRenderer;
                if (skin)
                {
                    mesh = skin.sharedMesh;
                }
                if (mesh == null)
                {
                    continue;
                }

                Bounds b = mesh.bounds;
                // Only the min and max corners of each local box are moved into the prefab's world
                // space and enclosed.
                Vector3 lo = r.transform.TransformPoint(b.min);
                Vector3 hi = r.transform.TransformPoint(b.max);
                if (!found)
                {
                    // The first corner seeds the box, so it doesn't also enclose the origin as a
                    // default Bounds would.
                    box = new Bounds(lo, Vector3.zero);
                    found = true;
                }
                box.Encapsulate(lo);
                box.Encapsulate(hi);
            }

            if (!found)
            {
                return -1f;
            }

            Vector3 s = box.size;
            return Mathf.Max(s.x, s.y, s.z);
        }
    }
}
