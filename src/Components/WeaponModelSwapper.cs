/*
 * Holds a table of guns keyed by model child name, with the animator weaponIndex, muzzle height,
 * primary skill name, sound set, sprint-pose flag and reload clip for each. On Start the component
 * hooks the primary skill's change event and applies the current skill once. Each change activates
 * the matching model child, deactivates the other listed children, sets weaponIndex and moves the
 * shared MuzzleGun to that gun's tip, unless a power weapon is reported active. The static lookups
 * serve callers holding a skill, an index or a model name.
 */
using RoR2;
using RoR2.Skills;
using UnityEngine;

namespace HelldiversMod.Survivors.Helldiver.Components
{
    public class WeaponModelSwapper : MonoBehaviour
    {
        /// <summary>
        /// A gun without its own reload entry, such as the Lexington, falls back to the Liberator
        /// clip.
        /// </summary>
        public class Gun
        {
            public string model;         // also the child name the game activates
            public int index;            // the animator weaponIndex the reload clips key on
            public float muzzle;         // local MuzzleGun Y inside HandR/Weapon
            public string skill;         // the primary it arms: SkillDef.skillName
            public string sound;         // that gun's sound set
            public bool sprintPose;      // the gun has its own sprint pose
            public string reload = "Ovr-Reload-Liberator"; // the reload clip for this gun
        }

        /// <summary>
        /// Each gun's index equals its array position. Lexington, AutoCannon, Recoiless and
        /// StimPistol have no skill, so skill lookups never pick them.
        /// </summary>
        public static readonly Gun[] Guns = new[]
        {
            new Gun { model = "GunModel_Liberator",  index = 0, muzzle = .66f,   skill = "HelldiversLiberator",  sprintPose = true,  sound = "Liberator" },
            new Gun { model = "GunModel_Lexington",  index = 1, muzzle = 1.2f },
            new Gun { model = "GunModel_Coyote",     index = 2, muzzle = 1.07f,  skill = "HelldiversCoyote",     sprintPose = true,  reload = "Ovr-Reload-Cayote",     sound = "Coyote"     },
            new Gun { model = "GunModel_Breaker",    index = 3, muzzle = 1.1f,   skill = "HelldiversBreaker",    sprintPose = true,  reload = "Ovr-Reload-Breaker",    sound = "Breaker"    },
            new Gun { model = "GunModel_Dominator",  index = 4, muzzle = 1.05f,  skill = "HelldiversDominator",  sprintPose = true,  reload = "Ovr-Reload-Dominator",  sound = "Dominator"  },
            new Gun { model = "GunModel_AutoCannon", index = 5, muzzle = 1.61f },
            new Gun { model = "GunModel_Recoiless",  index = 6, muzzle = .91f },
            new Gun { model = "GunModel_DiligenceCS", index = 7, muzzle = 1.37f, skill = "HelldiversDiligenceCS", sprintPose = true, reload = "Ovr-Reload-Diligence", sound = "Diligence" },
            new Gun { model = "GunModel_Punisher",   index = 8, muzzle = .86f,   skill = "HelldiversPunisher",   sprintPose = true, reload = "Ovr-Reload-Punisher" },
            new Gun { model = "GunModel_StimPistol", index = 9, muzzle = .45f },
        };

        /// <summary>
        /// Unknown indices fall back to Guns[0]; for example, weaponIndex 12 yields the Liberator.
        /// </summary>
        public static Gun GunAt(int weaponIndex)
        {
            foreach (Gun g in Guns) if (g.index == weaponIndex) return g;
            return Guns[0];
        }

        /// <summary>
        /// Returns null when no gun arms this skill. The SkillDef itself must not be null, since
        /// its skillName is read directly.
        /// </summary>
        public static Gun GunFor(SkillDef skill)
        {
            foreach (Gun g in Guns) if (g.skill == skill.skillName) return g;
            return null;
        }

        private static Gun GunNamed(string model)
        {
            foreach (Gun g in Guns) if (g.model == model) return g;
            return null;
        }

        private GenericSkill primary;

        private void Start()
        {
            // Requires a SkillLocator with a primary slot. The immediate call shows the right gun
            // before any change event fires.
            primary = GetComponent<SkillLocator>().primary;
            primary.onSkillChanged += OnPrimaryChanged;
            OnPrimaryChanged(primary);
        }

        private void OnDestroy()
        {
            if (primary) primary.onSkillChanged -= OnPrimaryChanged;
        }

        private void OnPrimaryChanged(GenericSkill skill)
        {
            // Leave the gun model alone while a power weapon is out.
            HelldiversPowerWeaponSync sync = GetComponent<HelldiversPowerWeaponSync>();
            // While a power weapon is active, primary changes leave the model, weaponIndex and
            // muzzle untouched.
            if (sync != null && sync.IsPowerWeaponActive) return;
            string target = GunModelForSkill(skill.skillDef);
            // A skill with no listed gun gives null, and the current model stays as it is.
            if (target != null) ApplyGunModel(GetComponent<CharacterBody>(), target);
        }

        public static string GunModelForSkill(SkillDef skillDef)
        {
            if (skillDef == null) return null;
            foreach (var g in Guns) if (g.skill == skillDef.skillName) return g.model;
            return null;
        }

        public static void ApplyGunModel(CharacterBody body, string targetGun)
        {
            if (body == null || targetGun == null) return;
            ModelLocator modelLocator = body.modelLocator;
            if (modelLocator == null || modelLocator.modelTransform == null) return;
            ChildLocator cl = modelLocator.modelTransform.GetComponent<ChildLocator>();
            if (cl == null) return;

            // Children missing from the ChildLocator are skipped. A targetGun outside the table
            // deactivates every listed model; after that GunNamed returns null and neither
            // weaponIndex nor the muzzle changes.
            foreach (var g in Guns)
            {
                Transform t = cl.FindChild(g.model);
                if (t != null) t.gameObject.SetActive(g.model == targetGun);
            }

            // the animator keys the gun's clips on weaponIndex.
            Gun gun = GunNamed(targetGun);
            if (gun != null)
            {
                Animator animator = modelLocator.modelTransform.GetComponent<Animator>();
                if (animator) animator.SetInteger("weaponIndex", gun.index);
            }

            RepositionMuzzle(modelLocator.modelTransform, targetGun);
        }

        public static Transform WeaponBone(Transform model)
        {
            // Requires a ChildLocator with a HandR child that has a direct child named Weapon;
            // otherwise this throws.
            return model.GetComponent<ChildLocator>().FindChild("HandR").Find("Weapon");
        }

        // the muzzle is shared by all guns: move it to the active gun's tip
        public static void RepositionMuzzle(Transform model, string gunKey)
        {
            Gun gun = GunNamed(gunKey);
            if (gun == null) return;

            Transform weapon = WeaponBone(model);
            Transform muzzle = model.GetComponent<ChildLocator>().FindChild("MuzzleGun");
            // The muzzle is re-parented to the weapon bone on every swap. Its local values are
            // then overwritten; for the Coyote it sits at (0, 1.07, 0) with no rotation.
            muzzle.SetParent(weapon, false);
            muzzle.localPosition = new Vector3(0f, gun.muzzle, 0f);
            muzzle.localRotation = Quaternion.identity;
        }
    }
}
