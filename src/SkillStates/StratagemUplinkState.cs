/*
 * Opens the stratagem dialer for up to 8 seconds. On entry the server adds the uplink buff, the
 * authority opens the dialer, and a calldown gesture plays. On each authority frame the state
 * times out, cancels on special, jump or utility after a 0.15 second grace, or takes the slot the
 * dialer marked for firing. If CanArm allows that slot, the machine moves to StratagemArmedState
 * for it; otherwise the dialer is told it failed. On exit the buff is removed, the dialer is
 * closed, and the gesture is cleared unless a slot was armed.
 */
using EntityStates;
using HelldiversMod.Survivors.Helldiver;
using HelldiversMod.Survivors.Helldiver.Components;
using RoR2.HudOverlay;
using UnityEngine;
using UnityEngine.Networking;

namespace HelldiversMod.Survivors.Helldiver.SkillStates
{
    public class StratagemUplinkState : BaseSkillState
    {
        public static float maxUplinkDuration = 8f;

        private StratagemDialer dialer;
        /// <summary>
        /// Set when handing off to the armed state, so OnExit leaves the gesture layer to it.
        /// </summary>
        private bool armed;

        public override void OnEnter()
        {
            base.OnEnter();
            dialer = outer.GetComponent<StratagemDialer>();

            if (NetworkServer.active)
            {
                base.characterBody.AddBuff(HelldiversBuffs.stratagemUplinkBuff);
            }

            if (isAuthority && dialer != null)
            {
                dialer.Open();
            }

            PlayCrossfade("Gesture", "Calldown", 0.1f);
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();

            if (!isAuthority)
            {
                return;
            }

            if (fixedAge >= maxUplinkDuration)
            {
                outer.SetNextStateToMain();
                return;
            }
            // The 0.15 second grace keeps a press that is still registering in the first frames
            // from closing the uplink at once.
            if (fixedAge >= 0.15f && inputBank != null
                && (inputBank.skill4.justPressed || inputBank.jump.justPressed || inputBank.skill3.justPressed))
            {
                outer.SetNextStateToMain();
                return;
            }

            if (dialer != null && dialer.PendingFire >= 0)
            {
                int slotIndex = dialer.PendingFire;
                // Clearing to -1 first uses up the request, so it is handled once whether arming
                // succeeds or fails.
                dialer.PendingFire = -1;
                if (!TryArm(slotIndex))
                {
                    dialer.Fail();
                }
            }
        }

        private bool TryArm(int slotIndex)
        {
                if (!dialer.CanArm(slotIndex))
                {
                    return false;
                }
                armed = true;
                // SetNextState replaces this state, so this OnExit still runs and closes the
                // dialer before StratagemArmedState's OnEnter arms the slot.
                outer.SetNextState(new StratagemArmedState { slot = slotIndex });
                return true;
        }

        public override void OnExit()
        {
            // The buff is removed only on the server and only if it is present.
            if (NetworkServer.active && base.characterBody.HasBuff(HelldiversBuffs.stratagemUplinkBuff))
            {
                base.characterBody.RemoveBuff(HelldiversBuffs.stratagemUplinkBuff);
            }

            if (isAuthority && dialer != null)
            {
                dialer.Close();
            }

            if (!armed)
            {
                PlayCrossfade("Gesture", "Empty", 0.2f);
            }
            base.OnExit();
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.PrioritySkill;
        }
    }
}
