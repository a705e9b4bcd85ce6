using RoR2;
using UnityEngine;

namespace HelldiversMod.Modules.Characters
{
    /// <summary>
    /// Builds a character body from the model in the character's asset bundle: the body prefab,
    /// its character model and the item displays. Derived classes add state machines, skills,
    /// skins and the master themselves.
    /// </summary>
    public abstract class CharacterBase<T> where T : CharacterBase<T>, new()
    {
        public static T instance { get; private set; }

        public abstract string assetBundleName { get; }
        public abstract string bodyName { get; }
        public abstract string modelPrefabName { get; }

        public abstract BodyInfo bodyInfo { get; }

        public virtual CustomRendererInfo[] customRendererInfos { get; }
        public virtual ItemDisplaysBase itemDisplays { get; }

        public abstract AssetBundle assetBundle { get; protected set; }

        public abstract GameObject bodyPrefab { get; protected set; }
        public abstract CharacterBody prefabCharacterBody { get; protected set; }
        public abstract GameObject characterModelObject { get; protected set; }
        public abstract CharacterModel prefabCharacterModel { get; protected set; }

        public abstract void InitializeEntityStateMachines();
        public abstract void InitializeSkills();
        public abstract void InitializeSkins();
        public abstract void InitializeCharacterMaster();

        /// <summary>
        /// The instance is set first, so everything reached from InitializeCharacter can already
        /// read it.
        /// </summary>
        public virtual void Initialize()
        {
            instance = this as T;
            assetBundle = Asset.LoadAssetBundle(assetBundleName);
            InitializeCharacter();
        }

        /// <summary>
        /// Builds the body and the model only. The state machines, skills, skins and master are
        /// left to the derived class, which calls them in its own order.
        /// </summary>
        public virtual void InitializeCharacter()
        {
            // bodyInfo may build a new object on every read, so the body is built from one read.
            BodyInfo info = bodyInfo;

            GameObject model = Prefabs.LoadCharacterModel(assetBundle, modelPrefabName);
            bodyPrefab = Prefabs.CreateBodyPrefab(model, info);
            prefabCharacterBody = bodyPrefab.GetComponent<CharacterBody>();
            prefabCharacterModel = Prefabs.SetupCharacterModel(bodyPrefab, customRendererInfos);
            characterModelObject = prefabCharacterModel.gameObject;

            ItemDisplaysBase displays = itemDisplays;
            if (displays != null)
            {
                displays.SetItemDisplays(prefabCharacterModel);
            }
        }
    }
}
