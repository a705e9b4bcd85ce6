using RoR2;
using RoR2.Audio;
using UnityEngine;
using UnityEngine.Networking;

namespace HelldiversMod.Survivors.Helldiver.SkillStates {
    /// <summary>The deployed shield relay: after EngiBubbleShield.Deployed, with a
    /// lifetime and our own end effect.</summary>
    public class ShieldRelayDeployed : EntityStates.EntityState {
        /// <summary>
        /// This is the scale given to the end effect, and it is meant to match the shield's radius.
        /// </summary>
        private const float endEffectRadius = 20f;

        private bool deployed;

        public override void OnEnter() {
            base.OnEnter();
            RoR2.Util.PlaySound(EntityStates.Engi.EngiBubbleShield.Deployed.initialSoundString, base.gameObject);
        }

        public override void FixedUpdate() {
            base.FixedUpdate();
            // After 30 s the server destroys the relay, and that removal runs OnExit, which spawns
            // the end effect. Clients do not destroy the relay themselves.
            if (NetworkServer.active && fixedAge >= HelldiversStaticValues.shieldRelayDuration) {
                // Expired: the server removes the relay.
                Destroy(gameObject);
                return;
            }
            // The shield child is switched on once, after the same deploy delay the Engi bubble
            // shield uses.
            if (deployed || fixedAge < EntityStates.Engi.EngiBubbleShield.Deployed.delayToDeploy)
                return;
            var childLocator = GetComponent<ChildLocator>();
            if (childLocator == null) return;
            var shield = childLocator.FindChild(EntityStates.Engi.EngiBubbleShield.Deployed.childLocatorString);
            if (shield != null) shield.gameObject.SetActive(true);
            // This flag is set even when the child cannot be found, so the lookup is not retried
            // every tick.
            deployed = true;
        }

        public override void OnExit() {
            base.OnExit();
            // the object is going away, so the end effect is spawned on its own.
            EffectManager.SpawnEffect(HelldiversAssets.shieldRelayEndEffect, new EffectData {
                origin = transform.position,
                // oriented like the relay, sized to the shield radius
                rotation = transform.rotation,
                scale = endEffectRadius
            }, false);
            PointSoundManager.EmitSoundLocal(EntityStates.Engi.EngiBubbleShield.Deployed.destroySoundString, transform.position);
        }
    }
}
