using EntityStates;
using RoR2;
using RoR2.EntityLogic;
using RoR2.Networking;
using RoR2.Orbs;
using RoR2.Projectile;
using RoR2.Skills;
using RoR2.UI;
using RoR2.Artifacts;
using RoR2.Mecanim;
using HelldiversMod.Modules;
using UnityEngine;

namespace HelldiversMod.Survivors.Helldiver.SkillStates
{
    // The answer to a request: turn toward whoever called and play Emote1 (salute) until the hold
    // runs out or the AI finds an enemy.
    public class SEAFSalute : BaseState
    {
        public float hold = 2.5f; // how long the salute lasts
        public Vector3 faceTo; // who called - for the turn

        private RoR2.CharacterAI.BaseAI ai;

        public override void OnEnter()
        {
            base.OnEnter();
            if (base.characterBody && base.characterBody.master) ai = base.characterBody.master.GetComponent<RoR2.CharacterAI.BaseAI>(); // the salute ends once the AI has an enemy
            // Only the flat direction counts; if the caller stands within 0.1 of here, the facing
            // is left as it is.
            Vector3 flat = faceTo - base.transform.position; // face whoever called
            flat.y = 0f;
            if (base.characterDirection && flat.sqrMagnitude > 0.01f) base.characterDirection.moveVector = flat.normalized;
            if (base.characterBody) base.characterBody.isSprinting = false; // no sprinting through a salute
            base.PlayCrossfade("FullBody", "Emote1", 0.15f);
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (!base.isAuthority) return;
            // Ends early once the AI has an enemy.
            bool spotted = ai != null && ai.currentEnemy.gameObject != null;
            if (base.fixedAge >= hold || spotted) outer.SetNextStateToMain();
        }

        public override void OnExit()
        {
            // Blend the salute layer back to empty on any exit.
            base.PlayCrossfade("FullBody", "Empty 0", 0.2f);
            base.OnExit();
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.Any;
        }
    }
}
