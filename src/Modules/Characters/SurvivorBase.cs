using RoR2;
using UnityEngine;

namespace HelldiversMod.Modules.Characters
{
    /// <summary>
    /// A character that is also a selectable survivor: adds the lobby display prefab and registers
    /// the survivor def.
    /// </summary>
    public abstract class SurvivorBase<T> : CharacterBase<T> where T : SurvivorBase<T>, new()
    {
        public abstract string masterName { get; }
        public abstract string displayPrefabName { get; }
        public abstract string survivorTokenPrefix { get; }

        public abstract UnlockableDef characterUnlockableDef { get; }

        public abstract GameObject displayPrefab { get; protected set; }

        public override void InitializeCharacter()
        {
            base.InitializeCharacter();
            InitializeDisplayPrefab();
            InitializeSurvivor();
        }

        /// <summary>
        /// The display is built from the model asset named displayPrefabName; it stays null when
        /// the bundle has no such model.
        /// </summary>
        protected virtual void InitializeDisplayPrefab()
        {
            displayPrefab = Prefabs.CreateDisplayPrefab(assetBundle, displayPrefabName, bodyPrefab);
        }

        private void InitializeSurvivor()
        {
            BodyInfo info = bodyInfo;
            Content.CreateSurvivor(bodyPrefab, displayPrefab, info.bodyColor, survivorTokenPrefix, characterUnlockableDef, info.sortPosition);
        }
    }
}
