/*
 * Speeds up holdout zone charging for each living player who is emoting inside the zone's charging
 * radius. Init hooks the Awake method of every HoldoutZoneController to attach a charge-rate
 * modifier, and that modifier only takes effect on the server.
 */
using HelldiversMod.Survivors.Helldiver.SkillStates;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace HelldiversMod.Survivors.Helldiver.Components
{
    public static class EmoteSync
    {
        /// <summary>
        /// Calling this more than once would subscribe the hook again, and the boost would then be
        /// applied once per subscription.
        /// </summary>
        public static void Init()
        {
            On.RoR2.HoldoutZoneController.Awake += (orig, self) =>
            {
                orig(self);
                self.calcChargeRate += (ref float rate) => ApplySaluteBoost(self, ref rate);
            };
        }

        private static void ApplySaluteBoost(HoldoutZoneController zone, ref float rate)
        {
            if (!NetworkServer.active || zone == null) return;

            float mult = HelldiversStaticValues.saluteTeleporterBoost;
            if (mult <= 0f) return;

            int count = 0;
            foreach (PlayerCharacterMasterController pcmc in PlayerCharacterMasterController.instances)
            {
                CharacterBody body = pcmc != null && pcmc.master != null ? pcmc.master.GetBody() : null;
                if (body == null) continue;
                if (body.healthComponent == null || !body.healthComponent.alive) continue;
                if (!zone.IsBodyInChargingRadius(body)) continue;

                EntityStateMachine machine = EntityStateMachine.FindByCustomName(body.gameObject, "Body");
                if (machine != null && machine.state is EmoteState) count++;
            }
            // Each emoting player adds mult to the factor. For example, with mult 0.25 and two
            // players emoting, the rate is multiplied by 1.5.
            if (count > 0) rate *= 1f + mult * count;
        }
    }
}
