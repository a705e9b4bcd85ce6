/*
 * Holds a chosen stratagem slot ready to throw. On entry it arms that slot on the dialer and plays
 * a held throw pose on the gesture layer, replaying it whenever the layer falls back to Empty. The
 * authority leaves when special is pressed again after a short grace or when the dialer is no
 * longer armed. On exit a still-armed dialer is disarmed and, unless a throw happened, the pose is
 * cleared. The slot goes over the network as one byte so other instances arm the same slot.
 */
using EntityStates;
using HelldiversMod.Survivors.Helldiver.Components;
using UnityEngine;
using UnityEngine.Networking;

namespace HelldiversMod.Survivors.Helldiver.SkillStates
{
    public class StratagemArmedState : BaseState
    {
        /// <summary>
        /// Set before entry; it is sent as a single byte, so it must stay within 0 to 255.
        /// </summary>
        public int slot;

        private StratagemDialer dialer;
        private Animator animator;
        /// <summary>
        /// Stays -1 when there is no animator or no Gesture layer, and the re-hold check is then
        /// skipped.
        /// </summary>
        private int gestureLayer = -1;

        public override void OnEnter()
        {
            base.OnEnter();
            dialer = outer.GetComponent<StratagemDialer>();
            if (dialer != null)
            {
                dialer.Arm(slot);
            }
            animator = GetModelAnimator();
            if (animator != null)
            {
                gestureLayer = animator.GetLayerIndex("Gesture");
            }
            Hold();
        }

        private void Hold()
        {
            // A duration of 1000 sets the playback-rate parameter so the toss clip takes 1000
            // seconds, keeping the pose nearly still; 0.25 is the crossfade time.
            PlayCrossfade("Gesture", "GrenadeToss", "Toss.playbackRate", 1000f, 0.25f);
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();

            // Re-enter the hold pose once the gesture layer has settled back to Empty.
            if (animator != null && gestureLayer >= 0 && !animator.IsInTransition(gestureLayer)
                && animator.GetCurrentAnimatorStateInfo(gestureLayer).IsName("Empty"))
            {
                Hold();
            }

            if (!isAuthority)
            {
                return;
            }

            // A second special press puts the Stratagem away; the grace covers the button still being down.
            if (fixedAge >= 0.15f && inputBank != null && inputBank.skill4.justPressed)
            {
                outer.SetNextStateToMain();
                return;
            }

            // Once the dialer is no longer armed there is nothing left to hold, so the state ends.
            if (dialer != null && !dialer.IsArmed)
            {
                outer.SetNextStateToMain();
            }
        }

        public override void OnExit()
        {
            if (dialer != null && dialer.IsArmed)
            {
                // Threw is read before Disarm runs; the gesture is crossfaded to Empty only when
                // nothing was thrown.
                bool threw = dialer.Threw;
                dialer.Disarm();
                if (!threw)
                {
                    PlayCrossfade("Gesture", "Empty", 0.2f);
                }
            }
            base.OnExit();
        }

        public override void OnSerialize(NetworkWriter writer)
        {
            base.OnSerialize(writer);
            writer.Write((byte)slot);
        }

        public override void OnDeserialize(NetworkReader reader)
        {
            base.OnDeserialize(reader);
            // Reads the byte back into the int, giving a value from 0 to 255.
            slot = reader.ReadByte();
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.PrioritySkill;
        }
    }
}
