/*
 * Throws the armed stratagem's beacon. The state plays the toss. On the authority, 0.28 s in, it
 * finds the armed slot through the StratagemDialer, resolves the slot's profile and beacon
 * projectile, spends one stock, and fires the beacon from the right hand on a lobbed arc at a
 * fixed speed. Whether or not the throw goes out, it then ends the Uplink machine's armed state,
 * and the state returns to main at 0.65 s. Lob and ApplyLob are shared with the grenade states.
 */
using EntityStates;
using HelldiversMod.Survivors.Helldiver.Components;
using RoR2;
using RoR2.Projectile;
using UnityEngine;

namespace HelldiversMod.Survivors.Helldiver.SkillStates
{
    public class ThrowBeacon : BaseSkillState
    {
        public static float baseDuration = 0.65f;
        public static float releaseTime = 0.28f;
        public static float throwForce = 60f;
        public static float liftDegrees = 8f;

        private StratagemDialer dialer;
        private bool released;

        public override void OnEnter()
        {
            base.OnEnter();
            dialer = outer.GetComponent<StratagemDialer>();
            // Aim mode outlasts the throw by 0.5 s.
            base.StartAimMode(baseDuration + 0.5f, true);
            base.PlayAnimation("Gesture", "GrenadeToss", "Toss.playbackRate", baseDuration);
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            // Only the authority releases, so one client spends the stock and fires the
            // projectile.
            if (!base.isAuthority) return;

            // released limits the throw to a single call, even though FixedUpdate keeps running
            // past releaseTime.
            if (!released && fixedAge >= releaseTime)
            {
                released = true;
                Release();
            }
            if (fixedAge >= baseDuration) outer.SetNextStateToMain();
        }

        private void Release()
        {
            // With nothing armed there is no throw, and the armed state is left alone.
            if (dialer == null || !dialer.IsArmed) return;

            GenericSkill skill = dialer.Slot(dialer.ArmedSlot);
            StratagemProfile profile = StratagemCatalog.FromSkillDef(skill != null ? skill.skillDef : null);
            GameObject projectile = profile != null ? profile.Beacon() : null;
            // A missing profile, beacon or stock still clears the armed state, so it isn't left
            // waiting for a throw that never comes.
            if (projectile == null || skill == null || skill.stock <= 0)
            {
                EndArmed();
                return;
            }

            skill.DeductStock(1);
            HelldiverVoice.Request(characterBody, HelldiverVoice.CallinFor(profile.Family), 3f);

            Ray aim = GetAimRay();
            Vector3 origin = ThrowOrigin(aim.origin);
            // Damage is the full damageStat with zero force, and the speed override replaces the
            // prefab's own speed.
            ProjectileManager.instance.FireProjectile(new FireProjectileInfo
            {
                projectilePrefab = projectile,
                position = origin,
                rotation = Util.QuaternionSafeLookRotation(Lob(aim.direction)),
                owner = gameObject,
                damage = damageStat,
                force = 0f,
                crit = RollCrit(),
                damageColorIndex = DamageColorIndex.Item,
                target = null,
                speedOverride = throwForce
            });

            dialer.Threw = true;
            EndArmed();
        }

        public static Vector3 Lob(Vector3 dir)
        {
            Vector3 flat = new Vector3(dir.x, 0, dir.z);
            // Straight up or down has no horizontal heading, so the aim is returned unchanged.
            if (flat.sqrMagnitude <= 0.0001f) return dir;
            // Adds 8 degrees of pitch, capped at 89. A level aim becomes 8 degrees up, about 0.990
            // flat and 0.139 up; an 85 degree aim caps at 89. The result is unit length.
            float pitch = Mathf.Asin(Mathf.Clamp(dir.y, -1f, 1f)) + liftDegrees * Mathf.Deg2Rad;
            pitch = Mathf.Min(pitch, 89f * Mathf.Deg2Rad);
            return flat.normalized * Mathf.Cos(pitch) + Vector3.up * Mathf.Sin(pitch);
        }

        public static void ApplyLob(ref FireProjectileInfo info)
        {
            // Recovers the aim from the rotation's forward, lobs it, and forces the speed to
            // throwForce, whatever the caller had set.
            info.rotation = Util.QuaternionSafeLookRotation(Lob(info.rotation * Vector3.forward));
            info.speedOverride = throwForce;
        }

        private void EndArmed()
        {
            EntityStateMachine machine = EntityStateMachine.FindByCustomName(gameObject, "Uplink");
            // Leaves the Uplink machine only when it is in StratagemArmedState, so other states
            // there are untouched.
            if (machine != null && machine.state is StratagemArmedState) machine.SetNextStateToMain();
        }

        private Vector3 ThrowOrigin(Vector3 fallback)
        {
            HelldiversAnimatorDriver driver = characterBody ? characterBody.GetComponent<HelldiversAnimatorDriver>() : null;
            // Uses the right hand bone when the animator driver exposes one, otherwise the aim
            // origin.
            return driver != null && driver.HandR ? driver.HandR.position : fallback;
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.PrioritySkill;
        }
    }
}
