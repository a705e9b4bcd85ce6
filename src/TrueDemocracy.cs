/*
 * Tracks whether the democracy artifact is enabled for the current run and applies that flag in
 * two ways. Init routes artifact enable and disable events and run start and destroy events
 * through Set, which raises onChanged only when the flag flips. While the flag is on,
 * friendly-fire hooks let player-team hits land on player-team victims. While it is off, AllyBlast
 * applies reduced blast damage to teammates on the server. The handlers compare against
 * artifactDef when they fire, so CreateArtifact has to have run by then.
 */
using System.Collections.Generic;
using R2API;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace HelldiversMod.Survivors.Helldiver {
    /// <summary>Artifact that lets player attacks fully hit other players; while it is off, stratagem blasts
    /// deal reduced damage to allies through AllyBlast</summary>
    public static class TrueDemocracy {
        public static ArtifactDef artifactDef;
        public const float AllyDamageFraction = .5f;

        public static bool Active { get; private set; }
        public static event System.Action onChanged;

        public static void Init() {
            RunArtifactManager.onArtifactEnabledGlobal += delegate(RunArtifactManager mgr, ArtifactDef def) {
                if (def == artifactDef) Set(true);
            };
            RunArtifactManager.onArtifactDisabledGlobal += delegate(RunArtifactManager mgr, ArtifactDef def) {
                if (def == artifactDef) Set(false);
            };
            Run.onRunStartGlobal += delegate(Run run) {
                // Reads the state straight from the manager at run start instead of waiting for an
                // enable event; the flag is false when no manager instance exists.
                Set(RunArtifactManager.instance && RunArtifactManager.instance.IsArtifactEnabled(artifactDef));
            };
            Run.onRunDestroyGlobal += delegate(Run run) { Set(false); };

            On.RoR2.FriendlyFireManager.ShouldDirectHitProceed += delegate(On.RoR2.FriendlyFireManager.orig_ShouldDirectHitProceed orig, HealthComponent victim, TeamIndex team) {
                // The original check runs only when AllyHit returns false, so the game's own rule
                // still decides every other hit.
                return AllyHit(victim, team) || orig(victim, team);
            };
            On.RoR2.FriendlyFireManager.ShouldSplashHitProceed += delegate(On.RoR2.FriendlyFireManager.orig_ShouldSplashHitProceed orig, HealthComponent victim, TeamIndex team) {
                return AllyHit(victim, team) || orig(victim, team);
            };
        }

        /// <summary>while the artifact is active, player-team hits on player-team victims proceed</summary>
        private static bool AllyHit(HealthComponent victim, TeamIndex attackerTeam) {
            // Returns false when the flag is off, the attacker is not on the player team, or the
            // victim has no body.
            if (!Active || attackerTeam != TeamIndex.Player || victim == null || victim.body == null) return false;
            return victim.body.teamComponent != null && victim.body.teamComponent.teamIndex == TeamIndex.Player;
        }

        /// <summary>true when stratagem blasts add reduced ally damage: artifact off and friendly fire not disabled in the settings</summary>
        public static bool StratagemAllyPass => !Active && !HelldiversStaticValues.friendlyFireDisabled;

        /// <summary>
        /// Scratch list that AllyBlast fills with a copy of the team's members and empties again
        /// when it finishes.
        /// </summary>
        private static readonly List<TeamComponent> allies = new List<TeamComponent>();
        /// <summary>deals a fraction of the blast damage to living team members within the radius; sweet-spot falloff reduces it further at the edge</summary>
        public static void AllyBlast(GameObject inflictor, TeamIndex team, Vector3 position, float radius, float damage, BlastAttack.FalloffModel falloff, float force, Vector3 bonusForce, DamageTypeCombo damageType, DamageColorIndex color) {
            // Only the server applies this damage, and only when the artifact is off and the
            // setting allows friendly fire.
            if (!NetworkServer.active || !StratagemAllyPass) return;
            allies.Clear(); allies.AddRange(TeamComponent.GetTeamMembers(team));
            for (int i = 0; i < allies.Count; i++) {
                CharacterBody body = allies[i] != null ? allies[i].body : null;
                HealthComponent health = body != null ? body.healthComponent : null;
                if (health == null || !health.alive) continue;
                Vector3 d = body.corePosition - position; float dist = d.magnitude;
                if (dist > radius) continue;
                float falloffMult = 1f;
                // With radius 10 and damage 100, a body at distance 4 takes 100 × 0.5 = 50, but a
                // body at distance 6 (past half the radius) takes 50 × 0.25 = 12.5.
                if (falloff == BlastAttack.FalloffModel.SweetSpot && dist > radius * .5f) falloffMult *= .25f;
                // Force pushes away from the blast center, and straight up when the body is within
                // 0.01 of it, which avoids dividing by a near-zero distance. These hits never
                // crit, and their proc coefficient is zero.
                health.TakeDamage(new DamageInfo {
                    attacker = inflictor, inflictor = inflictor, damage = damage * AllyDamageFraction * falloffMult,
                    position = body.corePosition, force = (dist > .01f ? d / dist : Vector3.up) * force + bonusForce,
                    crit = false, procCoefficient = 0f, damageColorIndex = color, damageType = damageType
                });
            }
            allies.Clear();
        }

        /// <summary>
        /// Builds the artifact's definition with its name and description tokens and its two icons
        /// from the bundle, then registers it as content.
        /// </summary>
        public static void CreateArtifact(AssetBundle bundle) {
            artifactDef = ScriptableObject.CreateInstance<ArtifactDef>();
            artifactDef.cachedName = "HelldiversArtifactDemocracy";
            artifactDef.nameToken = "CALDAREX_HELLDIVER_ARTIFACT_DEMOCRACY_NAME";
            artifactDef.descriptionToken = "CALDAREX_HELLDIVER_ARTIFACT_DEMOCRACY_DESCRIPTION";
            artifactDef.smallIconSelectedSprite = bundle.LoadAsset<Sprite>("ArtifactDemocracyOn");
            artifactDef.smallIconDeselectedSprite = bundle.LoadAsset<Sprite>("ArtifactDemocracyOff");
            Modules.Content.AddArtifactDef(artifactDef);
        }

        private static void Set(bool value) {
            // Because onChanged fires only on a real change, a run-destroy Set(false) after a
            // disable event raises nothing.
            bool dirty = value != Active;
            Active = value;
            if (dirty) onChanged?.Invoke();
        }
    }
}
