using EntityStates;
using HelldiversMod.Survivors.Helldiver.Components;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace HelldiversMod.Survivors.Helldiver.SkillStates {
    /// <summary>(SEAF) Give Stim — aim at a teammate to inject them with a stim dart.
    /// The stim pistol is held for the shot, then the previous gun comes back. The
    /// patient is healed and given the stim buff.</summary>
    public class SEAFStimAlly : BaseState {
        /// <summary>
        /// The trigger pull happens 0.4 s into the 1 s state; the heal follows later, once the
        /// dart's travel time has passed.
        /// </summary>
        public static float fireAt = 0.4f;
        // Heal lands when the dart does, not on the trigger pull.
        public static float duration = 1f;
        public static float dartSpeed = 90f;

        /// <summary>
        /// This is set by whoever starts the state and sent to other machines through OnSerialize.
        /// Null is allowed: the dart then flies 10 units along the aim ray and nothing is healed.
        /// </summary>
        public CharacterBody patient;

        private string restoreGun;
        private bool fired;
        private bool healed;
        private float healAt;
        private SEAFFireDiscipline discipline;

        public override void OnEnter() {
            base.OnEnter();
            discipline = GetComponent<SEAFFireDiscipline>();
            if (discipline) discipline.HoldFire = true;
            // Hold the pistol model for the shot; the primary's gun is what gets
            // handed back at the end.
            restoreGun = characterBody && characterBody.skillLocator && characterBody.skillLocator.primary
                ? WeaponModelSwapper.GunModelForSkill(characterBody.skillLocator.primary.skillDef)
                : null;
            // This is the fallback when no primary skill, or no gun mapped to it, is found, so
            // OnExit always has a model to restore.
            if (restoreGun == null) restoreGun = "GunModel_Liberator";
            WeaponModelSwapper.ApplyGunModel(characterBody, "GunModel_StimPistol");
            // Don't keep sprinting through the injection.
            if (characterBody) characterBody.isSprinting = false;
            Face();
        }

        public override void FixedUpdate() {
            base.FixedUpdate();
            Face();
            // The fired flag makes each step run only once per state, and the heal can only follow
            // the shot, because healAt is set inside Fire.
            if (!fired && fixedAge >= fireAt) Fire();
            if (fired && !healed && fixedAge >= healAt) Heal();
            // Only the authority ends the state. If duration were shorter than fireAt plus the
            // dart time, the heal would be skipped.
            if (isAuthority && fixedAge >= duration) outer.SetNextStateToMain();
        }

        private void Face() {
            if (patient == null || !characterDirection) return;
            var toward = patient.corePosition - transform.position;
            toward.y = 0f;
            // A patient that is almost straight above or below leaves a near-zero flat vector, so
            // the facing is left as it was rather than normalizing noise.
            if (toward.sqrMagnitude > 0.01f)
                characterDirection.moveVector = toward.normalized;
        }

        // Effects for the shot. Happens at fireAt.
        private void Fire() {
            fired = true;
            Vector3 origin = characterBody ? characterBody.aimOrigin : transform.position;
            var muzzle = FindModelChild("MuzzleGun");
            if (muzzle) origin = muzzle.position;
            Vector3 end = patient != null ? patient.corePosition
                : origin + GetAimRay().direction * 10f;
            PlayAnimation("Impact", "Fire", "Fire.playbackRate", 0.3f);
            EffectManager.SimpleMuzzleFlash(
                EntityStates.Commando.CommandoWeapon.FirePistol2.muzzleEffectPrefab,
                gameObject, "MuzzleGun", false);
            EffectManager.SpawnEffect(HelldiversAssets.bulletTracerPrefab, new EffectData {
                origin = end, start = origin
            }, false);
            // heal when the dart reaches the patient — they should feel it
            float dartTime = Mathf.Clamp((end - origin).magnitude / dartSpeed, 0.05f, 0.45f);
            // Travel time is distance over 90 units per second, clamped to between 0.05 and 0.45
            // s. For example, 27 units gives 0.3 s, and 60 units gives 0.67 s, which is cut to
            // 0.45 s. With fireAt at 0.4 s, the heal lands no later than 0.85 s, which is before
            // the 1 s duration ends.
            healAt = fixedAge + dartTime;
        }

        private void Heal() {
            healed = true;
            if (patient != null)
                Util.PlaySound("Play_Stim_Inject", patient.gameObject);
            if (!NetworkServer.active || patient == null || !patient.healthComponent || !patient.healthComponent.alive) return;
            patient.AddTimedBuff(HelldiversBuffs.stimBuff, StimPack.buffDuration);
            patient.healthComponent.Heal(patient.maxHealth * StimPack.healFraction, default, true);
        }

        public override void OnExit() {
            // This puts back the gun saved in OnEnter, even when the state is interrupted before
            // it fires.
            WeaponModelSwapper.ApplyGunModel(characterBody, restoreGun);
            if (discipline) discipline.HoldFire = false;
            base.OnExit();
        }

        public override void OnSerialize(NetworkWriter writer) {
            base.OnSerialize(writer);
            // The GameObject is sent rather than the body, and the receiver looks the body up
            // again. A missing object is read back as a null patient.
            writer.Write(patient ? patient.gameObject : null);
        }

        public override void OnDeserialize(NetworkReader reader) {
            base.OnDeserialize(reader);
            var go = reader.ReadGameObject();
            patient = go ? go.GetComponent<CharacterBody>() : null;
        }

        public override InterruptPriority GetMinimumInterruptPriority() {
            return InterruptPriority.PrioritySkill;
        }
    }
}
