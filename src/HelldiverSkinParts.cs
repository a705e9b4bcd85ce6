using RoR2;
using System.Collections.Generic;
using UnityEngine;

namespace HelldiversMod.Survivors.Helldiver {
    /// <summary>Assembles a look's armor from the shared model's parts: each look names the
    /// mesh and material for every slot, or leaves a slot switched off.</summary>
    internal static class HelldiverSkinParts {
        /// <summary>
        /// One slot's choice in a look. The default value has a null mesh, which means the slot is
        /// switched off.
        /// </summary>
        internal struct Part {
            public string mesh;
            public string material;
            /// <summary>
            /// A part counts as on only when it has a mesh name; its material name is never checked
            /// here.
            /// </summary>
            public bool On => mesh != null;
        }

        /// <summary>The four slots that make up the armor.</summary>
        internal static readonly string[] Slots = { "01Cloth", "01Armor", "01Helm", "01Pauldrons" };

        /// <summary>Fixed local bounds given to every dressed renderer.</summary>
        internal static readonly Bounds RigBounds = new Bounds(new Vector3(0f, 1f, 0f), new Vector3(8f, 5f, 8f));

        /// <summary>The parts of each look, one per slot in <see cref="Slots"/>; an empty part
        /// switches that slot off.</summary>
        private static readonly Dictionary<string, Part[]> looks = new Dictionary<string, Part[]> {
            { "base", new[] { P("01Cloth", "B01Mat_Cloth"), P("01Armor", "B01Mat_Armor"), P("01Helm", "B01Mat_Armor"), P("01Pauldrons", "B01Mat_Armor") } },
            { "classic", new[] { P("ClassicSkirt", "ClassicMat"), P("ClassicBody", "ClassicMat"), Off, Off } },
            { "odst", new[] { P("odstCloth", "ODSTMat"), P("odstArmor", "ODSTMat"), Off, Off } },
            { "enforcer", new[] { P("EnforcerSkirt", "EnforcerMat_Cover"), P("EnforcerBody", "EnforcerMat_Coat"), Off, Off } },
            { "viper", new[] { P("ViperMan", "ViperMat_Man"), P("ViperArmor", "ViperMat_Armor"), Off, Off } },
            { "seaf", new[] { P("01Cloth", "B01Mat_Cloth"), P("01Armor", "B01Mat_Armor"), P("YogurtHem", "YogurtHelmMat"), Off } },
            { "general", new[] { P("General_Cloth", "GeneralClothMat"), P("General_Armor", "GeneralArmorMat"), P("General_Helmet", "GeneralHelmMat"), P("General_Pauldron", "GeneralPauldronMat") } },
        };

        /// <summary>
        /// This is a method and not a field, so the dictionary initializer above can call it even
        /// though it appears later in the file.
        /// </summary>
        private static Part P(string mesh, string material) => new Part { mesh = mesh, material = material };

        private const string ModelFile = "assets/helldiver/models/helldiver_prof.fbx";
        /// <summary>
        /// Static initializers run in textual order, so Off is still unset when the looks table is
        /// built above it. That works only because the unset value and default are the same empty
        /// part.
        /// </summary>
        private static readonly Part Off = default;

        private static readonly Dictionary<string, Mesh> meshes = new Dictionary<string, Mesh>();
        private static readonly Dictionary<string, Material> materials = new Dictionary<string, Material>();
        private static bool loaded;

        /// <summary>
        /// Fills the mesh and material caches for every look. It runs once; later calls, and calls
        /// with a null bundle, do nothing.
        /// </summary>
        internal static void Load(AssetBundle bundle) {
            // The flag is set before any loading, so if a lookup below throws, the caches stay
            // partly filled and a second call will not retry.
            if (loaded || bundle == null) return;
            loaded = true;

            // Every mesh in the model, loaded as sub-assets of the model file.
            var everyMesh = new Dictionary<string, Mesh>();
            foreach (var mesh in bundle.LoadAssetWithSubAssets<Mesh>(ModelFile))
                if (mesh != null) everyMesh[mesh.name] = mesh;

            // Materials are looked up in the bundle first; the model's embedded ones are the fallback.
            var everyMaterial = new Dictionary<string, Material>();
            foreach (var material in bundle.LoadAssetWithSubAssets<Material>(ModelFile))
                if (material != null) everyMaterial[material.name] = material;

            foreach (var look in looks) {
                foreach (var part in look.Value) {
                    if (!part.On) continue;
                    // This indexer throws KeyNotFoundException if the model file has no mesh with
                    // this name. A look that names a mesh the model lacks therefore breaks the
                    // whole load.
                    if (!meshes.ContainsKey(part.mesh)) meshes[part.mesh] = everyMesh[part.mesh];
                    // Several parts share one material, as with B01Mat_Armor, so it is loaded only
                    // the first time it appears.
                    if (materials.ContainsKey(part.material)) continue;
                    var material = bundle.LoadAsset<Material>(part.material);
                    // This throws if the material is neither a bundle asset nor embedded in the
                    // model.
                    if (material == null) material = everyMaterial[part.material];
                    materials[part.material] = material;
                }
            }
        }

        /// <summary>
        /// Throws KeyNotFoundException for a look name that is not in the table.
        /// </summary>
        internal static Part[] Look(string look) => looks[look];

        /// <summary>
        /// Returns null for a switched-off part, and for any part before Load has run.
        /// </summary>
        internal static Mesh MeshOf(Part part) => part.On && meshes.TryGetValue(part.mesh, out var mesh) ? mesh : null;
        internal static Material MaterialOf(Part part) => part.On && materials.TryGetValue(part.material, out var material) ? material : null;
        internal static IEnumerable<Material> Materials => materials.Values;

        /// <summary>Puts a look's pieces on a model: every slot gets the look's answer — a
        /// piece, swapped in, or nothing, switched off.</summary>
        internal static void Dress(GameObject model, string look) {
            if (model == null) return;
            var parts = Look(look);
            // Slot indices line up with each look's part array, so every look must list exactly
            // Slots.Length parts, in the order of Slots.
            for (var slot = 0; slot < Slots.Length; slot++) {
                var piece = model.transform.Find(Slots[slot]);
                // If the model has no child with this slot's name, the slot is skipped and left
                // untouched.
                if (piece == null) continue;
                // The active state is set before the renderer checks. An off slot is always
                // hidden, even if it has no renderer.
                piece.gameObject.SetActive(parts[slot].On);
                if (!parts[slot].On) continue;
                var renderer = piece.GetComponent<SkinnedMeshRenderer>();
                var mesh = MeshOf(parts[slot]);
                var material = MaterialOf(parts[slot]);
                // Without a renderer or a loaded mesh, the slot stays active and keeps whatever
                // mesh it had before.
                if (renderer == null || mesh == null) continue;
                renderer.sharedMesh = mesh;
                // Every swapped mesh gets the same fixed bounds, whatever the mesh's own size.
                renderer.localBounds = RigBounds;
                // A missing material leaves the renderer's previous material in place.
                if (material != null) renderer.sharedMaterial = material;
            }
        }
    }
}
