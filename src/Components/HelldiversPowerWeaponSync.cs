/*
 * Networks a temporary "power weapon" that overrides the primary skill. On the server, Activate
 * sets the type, seeds a shot counter and bumps a generation byte. ServerCountShot and FixedUpdate
 * call RunDry when counted shots or skill stock run out, which reports ServiceRecord.WeaponEmptied
 * and then deactivates. The type and generation are serialized as two bytes. Clients compare them
 * with their old values to apply or remove the Contextual override and swap the gun model, and
 * RemoveOverride needs the same SkillDef and source that ApplyOverride used.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections;
using RoR2;
using RoR2.Skills;
using HelldiversMod.Modules;

namespace HelldiversMod.Survivors.Helldiver.Components
{
    public class HelldiversPowerWeaponSync : NetworkBehaviour
    {
        private PowerWeaponType activeWeapon;
        private GenericSkill primarySkill;
        // Server-side counter of primary shots remaining
        private int serverShotsRemaining;
        /// <summary>
        /// Bumped on every Activate, wrapping from 255 to 0; it only needs to differ from the
        /// previous value for clients to notice a re-pickup of the same weapon.
        /// </summary>
        private byte generation;

        public bool IsPowerWeaponActive => activeWeapon != PowerWeaponType.None;
        public PowerWeaponType ActiveWeapon => activeWeapon;

        public bool HasFullAmmo
        {
            get
            {
                if (activeWeapon == PowerWeaponType.None) return false;
                var skillDef = SkillDefFor(activeWeapon);
                if (skillDef == null) return false;
                // serverShotsRemaining is only written on the server, so this comparison reflects
                // real ammo there.
                return serverShotsRemaining >= skillDef.baseMaxStock;
            }
        }

        private static SkillDef SkillDefFor(PowerWeaponType type)
        {
            switch (type)
            {
                case PowerWeaponType.Recoilless: return HelldiversAssets.recoillessSkillDef;
                case PowerWeaponType.Autocannon: return HelldiversAssets.autocannonSkillDef;
                case PowerWeaponType.Lexington: return HelldiversAssets.lexingtonSkillDef;
                default: return null;
            }
        }

        private static string GunModelFor(PowerWeaponType type)
        {
            switch (type)
            {
                case PowerWeaponType.Recoilless: return "GunModel_Recoiless";
                case PowerWeaponType.Autocannon: return "GunModel_AutoCannon";
                case PowerWeaponType.Lexington: return "GunModel_Lexington";
                default: return null;
            }
        }

        private void Awake()
        {
            CachePrimarySkill();
        }

        private void CachePrimarySkill()
        {
            if (primarySkill != null) return;
            var body = GetComponent<CharacterBody>();
            if (body && body.skillLocator)
            {
                primarySkill = body.skillLocator.primary;
            }
        }

        private void FixedUpdate()
        {
            if (!NetworkServer.active) return;
            if (activeWeapon == PowerWeaponType.None) return;

            CachePrimarySkill();
            if (primarySkill == null) { Deactivate(); return; }

            // The dry check runs only while the power weapon's own SkillDef is the primary's
            // current def.
            if (primarySkill.skillDef == SkillDefFor(activeWeapon) && primarySkill.stock <= 0)
                RunDry();
        }

        private void RunDry()
        {
            ServiceRecord.WeaponEmptied(gameObject);
            Deactivate();
        }

        public void ServerCountShot()
        {
            if (!NetworkServer.active) return;
            if (activeWeapon == PowerWeaponType.None) return;

            // For example, Activate with 3 rounds runs dry on the third counted shot.
            serverShotsRemaining--;
            if (serverShotsRemaining <= 0)
                RunDry();
        }

        public void Activate(PowerWeaponType type)
        {
            // Passing -1 means no cap, so the SkillDef's baseMaxStock is used.
            Activate(type, -1);
        }

        public void Activate(PowerWeaponType type, int rounds)
        {
            if (!NetworkServer.active) return;
            if (type == PowerWeaponType.None) return;

            // Drop any current override; supplied rounds cap the SkillDef's
            // configured magazine.
            if (activeWeapon != PowerWeaponType.None)
                RemoveOverride(activeWeapon);

            var skillDef = SkillDefFor(type);
            serverShotsRemaining = skillDef != null ? skillDef.baseMaxStock : 0;
            // For example, with a baseMaxStock of 6: 4 rounds give 4, 10 rounds give 6, and 0 or
            // -1 give 6.
            if (rounds > 0 && rounds < serverShotsRemaining) serverShotsRemaining = rounds;
            activeWeapon = type;
            // The generation is bumped even for the same weapon, so clients re-run the override
            // and refill.
            generation++;
            SetDirtyBit(1u);
            // ApplyOverride fills stock to maxStock; the next step lowers the stock to a smaller
            // supplied round count, keeping it in line with the shot counter.
            ApplyOverride(type);

            // Sync GenericSkill stock to our round count
            if (rounds > 0 && primarySkill != null && rounds < primarySkill.stock)
                primarySkill.stock = rounds;
        }

        public void Deactivate()
        {
            if (!NetworkServer.active) return;
            PowerWeaponType previous = activeWeapon;
            activeWeapon = PowerWeaponType.None;
            // The state is marked dirty even if it was already None, so the change is sent again.
            SetDirtyBit(1u);
            if (previous != PowerWeaponType.None)
                RemoveOverride(previous);
        }

        public override bool OnSerialize(NetworkWriter writer, bool initialState)
        {
            // Both bytes are always written, whatever initialState is, and OnDeserialize reads
            // them in the same order.
            writer.Write((byte)activeWeapon);
            writer.Write(generation);
            return true;
        }

        public override void OnDeserialize(NetworkReader reader, bool initialState)
        {
            PowerWeaponType newWeapon = (PowerWeaponType)reader.ReadByte();
            byte newGeneration = reader.ReadByte();
            PowerWeaponType previousWeapon = activeWeapon;
            // The old values are captured before being overwritten, so the change can be detected.
            bool generationBumped = newGeneration != generation;

            activeWeapon = newWeapon;
            generation = newGeneration;

            // On the server, the authoritative path already set the override at Activate;
            // skip client-side processing.
            if (NetworkServer.active) return;

            if (initialState)
            {
                // On first sync the body may not be ready, so the override waits one frame and
                // then uses whatever activeWeapon is at that point.
                if (newWeapon != PowerWeaponType.None) StartCoroutine(ApplyAfterBodyReady());
                return;
            }

            // A re-pickup of the same weapon bumps the generation; unset and
            // reapply the override so the client refills as well.
            bool sameWeaponRefill = newWeapon == previousWeapon && generationBumped;
            // The same weapon with the same generation means nothing changed; a changed weapon, or
            // a bumped generation, removes the old override and applies the new one.
            if (newWeapon == previousWeapon && !sameWeaponRefill) return;

            if (previousWeapon != PowerWeaponType.None)
                RemoveOverride(previousWeapon);
            if (newWeapon != PowerWeaponType.None)
                ApplyOverride(newWeapon);
        }

        private IEnumerator ApplyAfterBodyReady()
        {
            yield return null;
            if (activeWeapon != PowerWeaponType.None) ApplyOverride(activeWeapon);
        }

        private void ApplyOverride(PowerWeaponType type)
        {
            CachePrimarySkill();
            var skillDef = SkillDefFor(type);
            if (primarySkill == null || skillDef == null) return;
            primarySkill.SetSkillOverride(this, skillDef, GenericSkill.SkillOverridePriority.Contextual);
            // After the override, stock fills to the new maxStock and recharge restarts from zero.
            primarySkill.stock = primarySkill.maxStock;
            primarySkill.rechargeStopwatch = 0f;
            WeaponModelSwapper.ApplyGunModel(GetComponent<CharacterBody>(), GunModelFor(type));
        }

        private void RemoveOverride(PowerWeaponType type)
        {
            CachePrimarySkill();
            var skillDef = SkillDefFor(type);
            if (primarySkill == null || skillDef == null) return;
            primarySkill.UnsetSkillOverride(this, skillDef, GenericSkill.SkillOverridePriority.Contextual);
            // Restore the gun model of whichever primary is now active.
            var body = GetComponent<CharacterBody>();
            // The model follows whatever def is active after the unset; a null result leaves the
            // current model in place.
            string standard = WeaponModelSwapper.GunModelForSkill(primarySkill.skillDef);
            if (standard != null) WeaponModelSwapper.ApplyGunModel(body, standard);
        }

        private void OnDestroy()
        {
            // Clears the override on both server and client, so no override outlives this
            // component.
            if (activeWeapon != PowerWeaponType.None)
                RemoveOverride(activeWeapon);
        }
    }
}
