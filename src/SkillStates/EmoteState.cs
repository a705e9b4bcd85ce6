using EntityStates;
using HelldiversMod.Modules;
using HelldiversMod.Survivors.Helldiver.Components;
using R2API;
using RoR2;
using RoR2.Audio;
using RoR2.EntityLogic;
using RoR2.Navigation;
using RoR2.Networking;
using RoR2.Orbs;
using RoR2.Projectile;
using RoR2.Skills;
using RoR2.UI;
using RoR2.ExpansionManagement;
using RoR2.Mecanim;
using System;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Networking;
using UnityEngine.Rendering;
using static RoR2.CameraTargetParams;

namespace HelldiversMod.Survivors.Helldiver.SkillStates
{
    // A looping emote played as its own state, so any input ends it.
    //
    // The flourish is an ambient pulse: now and then, at random, a short twist plays.
    public class EmoteState : BaseState
    {
        public static float flourishCheckInterval = 1f;
        public static float flourishChance = 0.02f;

        private float nextRoll;
        private float flourishBusyUntil;
        private bool keyPressed;

        public override void OnEnter()
        {
            base.OnEnter();
            base.PlayCrossfade("FullBody", "Emote1", 0.15f);
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (!base.isAuthority || inputBank == null) return;

            // Any movement, jump, ability, the emote key (unless typing) - or leaving the ground - ends the emote.
            if (inputBank.moveVector.sqrMagnitude > 0.01f
                || inputBank.jump.justPressed
                || inputBank.skill1.justPressed
                || inputBank.skill2.justPressed
                || inputBank.skill3.justPressed
                || inputBank.skill4.justPressed
                || (keyPressed && !Config.Typing())
                || !characterMotor.isGrounded)
            {
                outer.SetNextStateToMain();
                return;
            }

            // No flourish in the first second, none while one is still playing, and at most one
            // roll per interval.
            if (base.fixedAge > 1f && base.fixedAge > flourishBusyUntil && base.fixedAge > nextRoll)
            {
                nextRoll = base.fixedAge + flourishCheckInterval;
                // At 2% per one-second roll, a flourish comes about once every 50 s on average.
                if (UnityEngine.Random.value < flourishChance)
                {
                    base.PlayCrossfade("FullBody", "Emote1Flourish", 0.2f);
                    flourishBusyUntil = base.fixedAge + 2.9f; // the clip's length
                }
            }
        }

        public override void Update()
        {
            base.Update();
            // The key-down lasts one frame, which a physics tick may skip, so it is kept for the
            // next tick.
            if (Input.GetKeyDown(KeyCode.Alpha5)) keyPressed = true;
        }

        public override void OnExit()
        {
            // Blend the full-body layer back to empty so the emote does not linger.
            base.PlayCrossfade("FullBody", "Empty 0", 0.2f);
            base.OnExit();
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.Any;
        }
    }
}
