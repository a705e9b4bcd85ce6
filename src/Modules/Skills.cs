/*
 * Sets up the skill slots of a body prefab: it can strip its GenericSkill components, give it new
 * ones that each own a fresh SkillFamily, and build SkillDefs from a SkillDefInfo.
 * AddPrimarySkills and its siblings find the family through the SkillLocator slot, so
 * CreateGenericSkillWithSkillFamily must already have run for that slot. The defs they append come
 * from CreateSkillDef. Families and defs are handed to Content as soon as they are made. A family
 * is a shared object, so variants appended after that are seen through the same reference.
 */
using EntityStates;
using RoR2;
using RoR2.Skills;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace HelldiversMod.Modules
{
    /// <summary>
    /// Generic skills with their families on a body, and skill defs built from a SkillDefInfo.
    /// Every family and def made here is registered in the content pack.
    /// </summary>
    internal static class Skills
    {
        /// <summary>Destroys every generic skill on the prefab.</summary>
        public static void ClearGenericSkills(GameObject targetPrefab)
        {
            // Covers the prefab itself and its descendants; with this overload, components on
            // inactive children are not found.
            foreach (GenericSkill obj in targetPrefab.GetComponentsInChildren<GenericSkill>())
            {
                // DestroyImmediate removes the component at once instead of at the end of the
                // frame, so skills added right after see none of the old ones; SkillLocator slots
                // that pointed at them are not cleared here.
                UnityEngine.Object.DestroyImmediate(obj);
            }
        }

        /// <summary>
        /// A generic skill with an empty family, put in the skill locator's slot.
        /// </summary>
        public static GenericSkill CreateGenericSkillWithSkillFamily(GameObject targetPrefab, SkillSlot skillSlot, bool hidden = false)
        {
            // The prefab must carry a SkillLocator, since each case stores the new skill in one of
            // its slot fields.
            SkillLocator skillLocator = targetPrefab.GetComponent<SkillLocator>();
            switch (skillSlot)
            {
                case SkillSlot.Primary:
                    // The slot name is both the skill's skillName and the family suffix, so a
                    // prefab named Foo gets family FooPrimaryFamily; the assignment's value, the
                    // new skill, is what is returned.
                    return skillLocator.primary = CreateGenericSkillWithSkillFamily(targetPrefab, "Primary", "Primary", hidden);
                case SkillSlot.Secondary:
                    return skillLocator.secondary = CreateGenericSkillWithSkillFamily(targetPrefab, "Secondary", "Secondary", hidden);
                case SkillSlot.Utility:
                    return skillLocator.utility = CreateGenericSkillWithSkillFamily(targetPrefab, "Utility", "Utility", hidden);
                case SkillSlot.Special:
                    return skillLocator.special = CreateGenericSkillWithSkillFamily(targetPrefab, "Special", "Special", hidden);
                // Any other SkillSlot value adds nothing and yields null, so a caller that uses
                // the result must check it.
                default:
                    Log.Error("Tried to create a generic skill for slot " + skillSlot + ", which has no place in the skill locator");
                    return null;
            }
        }

        /// <summary>
        /// A generic skill that no skill locator slot points to. The family is named after the
        /// body and familyName, so two bodies never share a family name.
        /// </summary>
        public static GenericSkill CreateGenericSkillWithSkillFamily(GameObject targetPrefab, string genericSkillName, string familyName, bool hidden = false)
        {
            // Added to the prefab root beside any earlier generic skills, so each call adds
            // another component rather than replacing one.
            GenericSkill skill = targetPrefab.AddComponent<GenericSkill>();
            skill.skillName = genericSkillName;
            skill.hideInLoadoutSelect = hidden;

            SkillFamily newFamily = ScriptableObject.CreateInstance<SkillFamily>();
            newFamily.name = targetPrefab.name + familyName + "Family";
            // An empty array, not null, so AddSkillsToFamily can build its list from it; new List
            // from a null array throws.
            newFamily.variants = new SkillFamily.Variant[0];

            skill.skillFamily = newFamily;

            Content.AddSkillFamily(newFamily);
            return skill;
        }

        /// <summary>Appends the defs to the family in order; the first variant is the default.</summary>
        public static void AddSkillsToFamily(SkillFamily skillFamily, params SkillDef[] skillDefs)
        {
            // Repeated calls accumulate: a family holding [A] given B and C ends as [A, B, C] in a
            // new array; with no defs passed the contents stay the same.
            var variants = new List<SkillFamily.Variant>(skillFamily.variants);
            foreach (SkillDef skillDef in skillDefs)
            {
                variants.Add(new SkillFamily.Variant
                {
                    skillDef = skillDef
                });
            }
            skillFamily.variants = variants.ToArray();
        }

        /// <summary>
        /// These four helpers differ only in the locator slot they read; each throws if that slot
        /// holds no generic skill yet.
        /// </summary>
        public static void AddPrimarySkills(GameObject targetPrefab, params SkillDef[] skillDefs)
        {
            AddSkillsToFamily(targetPrefab.GetComponent<SkillLocator>().primary.skillFamily, skillDefs);
        }

        public static void AddSecondarySkills(GameObject targetPrefab, params SkillDef[] skillDefs)
        {
            AddSkillsToFamily(targetPrefab.GetComponent<SkillLocator>().secondary.skillFamily, skillDefs);
        }

        public static void AddUtilitySkills(GameObject targetPrefab, params SkillDef[] skillDefs)
        {
            AddSkillsToFamily(targetPrefab.GetComponent<SkillLocator>().utility.skillFamily, skillDefs);
        }

        public static void AddSpecialSkills(GameObject targetPrefab, params SkillDef[] skillDefs)
        {
            AddSkillsToFamily(targetPrefab.GetComponent<SkillLocator>().special.skillFamily, skillDefs);
        }

        public static SkillDef CreateSkillDef(SkillDefInfo skillDefInfo)
        {
            return CreateSkillDef<SkillDef>(skillDefInfo);
        }

        /// <summary>Copies every field of the info onto a new def and registers it.</summary>
        public static T CreateSkillDef<T>(SkillDefInfo skillDefInfo) where T : SkillDef
        {
            // CreateInstance<T> lets T be any SkillDef subclass; fields the subclass adds are not
            // copied and keep their defaults.
            T skillDef = ScriptableObject.CreateInstance<T>();

            skillDef.skillName = skillDefInfo.skillName;
            skillDef.name = skillDefInfo.skillName;
            skillDef.skillNameToken = skillDefInfo.skillNameToken;
            skillDef.skillDescriptionToken = skillDefInfo.skillDescriptionToken;
            skillDef.icon = skillDefInfo.skillIcon;
            // The def gets the info's array itself, not a copy, so later changes to one array show
            // in the other.
            skillDef.keywordTokens = skillDefInfo.keywordTokens;

            skillDef.activationState = skillDefInfo.activationState;
            skillDef.activationStateMachineName = skillDefInfo.activationStateMachineName;
            skillDef.interruptPriority = skillDefInfo.interruptPriority;

            // With the info's defaults the def holds one stock, needs one to activate, spends one
            // per use and regains one per recharge; baseRechargeInterval is 0 unless set.
            skillDef.baseMaxStock = skillDefInfo.baseMaxStock;
            skillDef.baseRechargeInterval = skillDefInfo.baseRechargeInterval;
            skillDef.rechargeStock = skillDefInfo.rechargeStock;
            skillDef.requiredStock = skillDefInfo.requiredStock;
            skillDef.stockToConsume = skillDefInfo.stockToConsume;

            skillDef.resetCooldownTimerOnUse = skillDefInfo.resetCooldownTimerOnUse;
            skillDef.fullRestockOnAssign = skillDefInfo.fullRestockOnAssign;
            skillDef.dontAllowPastMaxStocks = skillDefInfo.dontAllowPastMaxStocks;
            skillDef.beginSkillCooldownOnSkillEnd = skillDefInfo.beginSkillCooldownOnSkillEnd;
            skillDef.mustKeyPress = skillDefInfo.mustKeyPress;

            skillDef.isCombatSkill = skillDefInfo.isCombatSkill;
            skillDef.canceledFromSprinting = skillDefInfo.canceledFromSprinting;
            skillDef.cancelSprintingOnActivation = skillDefInfo.cancelSprintingOnActivation;
            skillDef.forceSprintDuringState = skillDefInfo.forceSprintDuringState;

            Content.AddSkillDef(skillDef);
            return skillDef;
        }
    }

    /// <summary>
    /// The fields of a skill def. The defaults suit a plain one-stock skill that is pressed to
    /// use, restocks fully when assigned and is cancelled by nothing.
    /// </summary>
    internal class SkillDefInfo
    {
        public string skillName;
        public string skillNameToken;
        public string skillDescriptionToken;
        /// <summary>
        /// Empty rather than null, so a def built without keywords gets an empty keyword list.
        /// </summary>
        public string[] keywordTokens = new string[0];
        public Sprite skillIcon;

        public SerializableEntityStateType activationState;
        public string activationStateMachineName;
        public InterruptPriority interruptPriority = InterruptPriority.Any;

        public int baseMaxStock = 1;
        public float baseRechargeInterval;
        public int rechargeStock = 1;
        public int requiredStock = 1;
        public int stockToConsume = 1;

        public bool resetCooldownTimerOnUse = false;
        public bool fullRestockOnAssign = true;
        public bool dontAllowPastMaxStocks = false;
        public bool beginSkillCooldownOnSkillEnd = false;
        public bool mustKeyPress = false;

        public bool isCombatSkill = true;
        public bool canceledFromSprinting = false;
        public bool cancelSprintingOnActivation = true;
        public bool forceSprintDuringState = false;
    }
}
