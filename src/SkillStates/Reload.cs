/*
 * Reload state for the primary gun. It starts the animator's reload at the gun's speed, plays the
 * gun's reload sound, and watches the skill's stock. The first stock that arrives through normal
 * recharge fills the magazine and returns to the main state. Switching to another skill def ends
 * it early.
 */
using EntityStates;
using HelldiversMod.Survivors.Helldiver.Components;
using RoR2;
using RoR2.Artifacts;
using RoR2.Audio;
using RoR2.Skills;
using RoR2.UI;
using UnityEngine;

namespace HelldiversMod.Survivors.Helldiver.SkillStates
{
    public class Reload : BaseState
    {
        private GenericSkill skill;
        private SkillDef gun;
        private int startStock;
        private string sound;
        private bool cut;

        public override void OnEnter()
        {
            base.OnEnter();
            skill = base.skillLocator.primary;
            gun = skill.skillDef;
            // Baseline for spotting the first recharged stock.
            startStock = skill.stock;
            // Reloading restarts the passive clock.
            skill.rechargeStopwatch = 0f;

            var driver = base.GetComponent<HelldiversAnimatorDriver>();
            // The primary's skill def must be a GunSkillDef, or this cast throws.
            driver.PlayReload(((GunSkillDef)gun).ReloadSpeed(skill));

            sound = WeaponModelSwapper.GunFor(gun).sound; // one source of truth for the loop key
            Util.PlaySound("Play_" + sound + "_Reload", base.gameObject);

            if (base.isAuthority && Random.value < 0.5f) HelldiverVoice.Request(base.characterBody, "Play_VO_Reload", 12f);
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (!base.isAuthority) return;

            // Swapped away from this gun.
            if (skill.skillDef != gun)
            {
                outer.SetNextStateToMain();
                return;
            }

            // A stock arriving completes the whole reload.
            if (skill.stock > startStock)
            {
                // Example: with startStock 0 and maxStock 30, the first recharge brings stock to
                // 1, and this sets it to 30.
                skill.stock = skill.maxStock;
                outer.SetNextStateToMain();
            }
        }

        public override void ModifyNextState(EntityState nextState)
        {
            // cut is true when any state other than the main one takes over, which means the
            // reload was interrupted.
            cut = nextState.GetType() != outer.mainStateType.stateType;
        }

        public override void OnExit()
        {
            Util.PlaySound("Stop_" + sound + "_Reload", base.gameObject);
            if (cut)
                GetComponent<HelldiversAnimatorDriver>().StopReload();
            // Zeroing the stopwatch again means recharge after the reload is measured from this
            // moment.
            skill.rechargeStopwatch = 0f;
            base.OnExit();
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.Any;
        }
    }
}
