/*
 * Holds the grenade primed while the skill key stays down, then hands over to ThrowBomb with how
 * long it was held. The authority alone decides when to throw, and does so on release or once the
 * cook cap is reached.
 */
using EntityStates;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace HelldiversMod.Survivors.Helldiver.SkillStates
{
    // Hold the grenade key and the pin is out; letting go (or the cook timer running out) throws it.
    public class CookGrenade : BaseSkillState
    {
        public static float maxCookTime = 2.5f;

        public override void OnEnter()
        {
            base.OnEnter();
            Util.PlaySound("Play_Grenade_Prime", base.gameObject);
            base.PlayCrossfade("Gesture", "GrenadeHold", 0.1f);
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            // Only the authority checks input and moves the state machine on.
            if (!base.isAuthority) return;

            if (!base.IsKeyDownAuthority() || base.fixedAge >= maxCookTime)
            {
                ThrowBomb state = new ThrowBomb();
                // The tick that crosses the cap can land slightly past it, such as at 2.52 s, so
                // Min stores 2.5 for ThrowBomb.
                state.cookedSeconds = Mathf.Min(base.fixedAge, maxCookTime);
                outer.SetNextState(state);
            }
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.Skill;
        }
    }
}
