// Stand-in for the game's RoR2 API (a character model showing the displays of the items its body holds, and the game's own item defs under their resource paths): plain behaviour so the plug-in's code runs. Not the game's code.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace RoR2
{
    public partial class CharacterModel
    {
        // The display objects made for each held key asset.
        private readonly Dictionary<UnityEngine.Object, List<GameObject>> shownDisplays = new Dictionary<UnityEngine.Object, List<GameObject>>();

        // Each frame: for every rule group of the rule set, an item the body holds gets its parented
        // displays (the follower prefab under the model's child, at the rule's local position,
        // angles and scale); an item no longer held loses them.
        protected virtual void Update()
        {
            Inventory inventory = body ? body.inventory : null;
            if (!inventory || !itemDisplayRuleSet)
            {
                return;
            }
            ChildLocator locator = GetComponent<ChildLocator>();
            foreach (ItemDisplayRuleSet.KeyAssetRuleGroup group in itemDisplayRuleSet.keyAssetRuleGroups)
            {
                ItemDef item = group.keyAsset as ItemDef;
                if (!item)
                {
                    continue;
                }
                bool held = inventory.GetItemCountEffective(item) > 0;
                bool shown = shownDisplays.TryGetValue(item, out List<GameObject> made);
                if (held && !shown)
                {
                    made = new List<GameObject>();
                    foreach (ItemDisplayRule rule in group.displayRuleGroup.rules ?? new ItemDisplayRule[0])
                    {
                        Transform parent = locator ? locator.FindChild(rule.childName) : null;
                        if (rule.ruleType != ItemDisplayRuleType.ParentedPrefab || !rule.followerPrefab || !parent)
                        {
                            continue;
                        }
                        GameObject display = UnityEngine.Object.Instantiate(rule.followerPrefab, parent);
                        display.transform.localPosition = rule.localPos;
                        display.transform.localRotation = Quaternion.Euler(rule.localAngles);
                        display.transform.localScale = rule.localScale;
                        made.Add(display);
                    }
                    shownDisplays[item] = made;
                }
                else if (!held && shown)
                {
                    foreach (GameObject display in made)
                    {
                        if (display)
                        {
                            UnityEngine.Object.Destroy(display);
                        }
                    }
                    shownDisplays.Remove(item);
                }
            }
        }
    }

    public static partial class LegacyResourcesAPI
    {
        // "ItemDefs/<name>" and "EquipmentDefs/<name>" are the game's own defs of that name (the
        // static content fields), when the stand-in has them.
        private static UnityEngine.Object GameContentDef(string path, Type type)
        {
            int slash = path != null ? path.IndexOf('/') : -1;
            if (slash < 0 || (path.Substring(0, slash) != "ItemDefs" && path.Substring(0, slash) != "EquipmentDefs"))
            {
                return null;
            }
            string name = path.Substring(slash + 1);
            foreach (Type holder in new[] { typeof(RoR2Content), typeof(DLC1Content) })
            {
                foreach (Type nested in holder.GetNestedTypes())
                {
                    foreach (FieldInfo field in nested.GetFields(BindingFlags.Public | BindingFlags.Static))
                    {
                        if (type.IsAssignableFrom(field.FieldType) && field.GetValue(null) is UnityEngine.Object def && def && def.name == name)
                        {
                            return def;
                        }
                    }
                }
            }
            return null;
        }
    }
}
