/*
 * Uses a stim in a single frame: the server adds the stim buff for 8 seconds and heals 30% of max
 * health, every instance plays the inject sound and the stim gesture, and the state hands straight
 * back to main.
 */
using EntityStates;
using HelldiversMod.Survivors.Helldiver;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace HelldiversMod.Survivors.Helldiver.SkillStates
{
    public class StimPack : BaseSkillState
    {
        public static float buffDuration = 8f;
        public static float healFraction = 0.3f;

        public override void OnEnter()
        {
            base.OnEnter();
            if (NetworkServer.active)
            {
                base.characterBody.AddTimedBuff(HelldiversBuffs.stimBuff, buffDuration);
                // E.g. 300 max health heals 90.
                float amount = base.characterBody.maxHealth * healFraction;
                // The final true flags the heal as non-regen.
                base.characterBody.healthComponent.Heal(amount, default(ProcChainMask), true);
            }
            Util.PlaySound("Play_Stim_Inject", base.gameObject);
            base.PlayCrossfade("Gesture", "Stim", 0.05f);
            // The state leaves inside OnEnter, so its FixedUpdate never runs; the gesture has
            // already been started on the animator.
            this.outer.SetNextStateToMain();
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.PrioritySkill;
        }
    }
}
