using RoR2;
using System.Collections.Generic;
using UnityEngine;

namespace HelldiversMod.Modules
{
    /// <summary>
    /// Collects a character's item display rules into a new rule set on its character model.
    /// </summary>
    public abstract class ItemDisplaysBase
    {
        public void SetItemDisplays(CharacterModel targetCharacterModel)
        {
            // The key assets are looked up before the rules, which index them by name.
            ItemDisplays.PopulateDisplays();

            ItemDisplayRuleSet itemDisplayRuleSet = ScriptableObject.CreateInstance<ItemDisplayRuleSet>();
            itemDisplayRuleSet.name = "idrs" + targetCharacterModel.gameObject.name;

            List<ItemDisplayRuleSet.KeyAssetRuleGroup> itemDisplayRules = new List<ItemDisplayRuleSet.KeyAssetRuleGroup>();
            SetItemDisplayRules(itemDisplayRules);
            itemDisplayRuleSet.keyAssetRuleGroups = itemDisplayRules.ToArray();

            targetCharacterModel.itemDisplayRuleSet = itemDisplayRuleSet;
        }

        protected abstract void SetItemDisplayRules(List<ItemDisplayRuleSet.KeyAssetRuleGroup> itemDisplayRules);
    }
}
