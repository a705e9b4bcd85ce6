/*
 * Keeps a server-side service record for players of the diver survivor by hooking game events
 * (deaths, damage, heals, burns, stuns, body start) and a few direct calls from other components.
 * Every handler first resolves a diver master through Diver, then reports deeds through Note,
 * which bumps the matching stat and raises onDeed. Running totals live on components added on
 * demand: RunLog on the diver's master for run-wide sums, and Tally on a single strike or sentry.
 * The static stunner field carries credit from a damage or StunsBy call into the SetStun hook, so
 * those two must nest.
 */
using System;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace HelldiversMod.Survivors.Helldiver.Components
{
    // Server-side record of what the diver does during a run. Each deed is pushed into the
    // diver's PlayerStatsComponent through HelldiversStats and raised on onDeed.
    public static class ServiceRecord
    {
        // The reach of the two at-range deeds, in metres.
        public const float closeRange = 6f;
        public const float longRange = 100f;

        #region Who gets counted
        /// <summary>
        /// Listeners get the diver's master, the deed, and a value: 1 by default, or a running
        /// total or ratio where the caller passes one.
        /// </summary>
        public static event Action<CharacterMaster, Deed, float> onDeed;

        // The diver whose hit is being handled while a stun may be applied.
        private static CharacterMaster stunner;

        /// <summary>
        /// Call once: each call adds every handler and hook again, so each deed would then be
        /// counted once per call.
        /// </summary>
        public static void Init()
        {
            GlobalEventManager.onCharacterDeathServer += OnDeath;
            GlobalEventManager.onServerDamageDealt += OnDamage;
            HealthComponent.onCharacterHealServer += OnHeal;
            DotController.onDotInflictedServerGlobal += OnDot;
            CharacterBody.onBodyStartGlobal += OnBodyStart;

            // Records the diver behind this hit for the duration of the original call; finally
            // clears it even if the call throws, so no later stun is credited to a stale diver.
            On.RoR2.SetStateOnHurt.OnTakeDamageServer += (orig, self, report) =>
            {
                stunner = Diver(report.attackerMaster);
                try { orig(self, report); }
                finally { stunner = null; }
            };

            On.RoR2.SetStateOnHurt.SetStun += (orig, self, duration) =>
            {
                var who = stunner;
                // Decided before the original runs so that only a change into a stun counts; a
                // target already stunned gives apply false and re-stunning it is not recorded.
                bool apply = who != null && NetworkServer.active && !IsStunned(self);

                orig(self, duration);

                // Counts only if the stun took hold and the target is not on the diver's team. A
                // diver stunning an enemy that was standing counts once; a friendly target does
                // not count.
                if (apply && IsStunned(self) && TeamComponent.GetObjectTeam(self.gameObject) != who.teamIndex)
                    Note(who, Deed.Stunned);
            };
        }

        static bool IsStunned(SetStateOnHurt target)
        {
            var state = target.targetStateMachine;
            // Checks the queued state too, since a stun set this frame may still be waiting as
            // nextState.
            return state != null && (state.state is EntityStates.StunState || state.nextState is EntityStates.StunState);
        }

        // the master, if it is a player playing the diver
        static CharacterMaster Diver(CharacterMaster master)
        {
            if (master == null || master.playerCharacterMasterController == null) return null;
            // Only a player master whose body prefab is the diver's counts; AI masters and other
            // survivors give null.
            if (master.bodyPrefab != HelldiversSurvivor.instance.bodyPrefab) return null;
            return master;
        }

        // the master of the body on a game object, if any
        static CharacterMaster MasterOf(GameObject bodyObject)
        {
            var body = bodyObject != null ? bodyObject.GetComponent<CharacterBody>() : null;
            return body != null ? body.master : null;
        }

        // One write, in one place.
        static void Note(CharacterMaster diver, Deed deed, float value = 1)
        {
            // The stat always moves by one; the value argument reaches only onDeed listeners. A
            // deed without a stat, or a master without stats, still raises onDeed.
            var stat = HelldiversStats.For(deed);
            if (stat != null && diver.playerStatsComponent != null)
                diver.playerStatsComponent.currentStats.PushStatValue(stat, 1UL);

            onDeed?.Invoke(diver, deed, value);
        }
        #endregion

        #region What a death is worth
        static void OnDeath(DamageReport report)
        {
            if (report.victimBody == null) return;

            var inflictor = report.damageInfo.inflictor;
            var beacon = inflictor != null ? inflictor.GetComponent<StratagemOnImpact>() : null;
            var laser = inflictor != null ? inflictor.GetComponent<OrbitalLaserController>() : null;

            // Credit goes to a diver who attacked directly, or else to a diver who owns the
            // attacking minion; the two are exclusive.
            var diver = Diver(report.attackerMaster);
            var minionOwner = diver == null ? Diver(report.attackerOwnerMaster) : null;
            var credited = diver != null ? diver : minionOwner;

            // A strike may have no attacker master, so its owner is found through the beacon or
            // through the laser's owner body, and the kill is that diver's own.
            if (credited == null && (beacon != null || laser != null))
                credited = diver = Diver(beacon != null ? MasterOf(beacon.Owner) : laser.ownerBody != null ? laser.ownerBody.master : null);

            if (credited == null) return;

            // Team is compared against the credited diver, so a minion's kill of a teammate is an
            // ally kill for its owner.
            bool ally = report.victimTeamIndex == credited.teamIndex;

            if (ally)
            {
                var victim = report.victimMaster;
                // The victim must be neither the diver nor the attacking master, so self-kills and
                // a minion killing itself are left out.
                if (victim != null && victim != credited && victim != report.attackerMaster)
                    Note(credited, Deed.AllyKill);
            }
            else if (diver != null)
                OwnKill(diver, report, inflictor, beacon, laser);
            else if (minionOwner != null)
                MinionKill(minionOwner, report.attackerMaster);
        }

        static void OwnKill(CharacterMaster diver, DamageReport report, GameObject inflictor, StratagemOnImpact beacon, OrbitalLaserController laser)
        {
            var body = diver.GetBody();
            // -1 marks no body; CloseKill is only checked when the body exists, so -1 never counts
            // as close.
            float distance = body != null ? Vector3.Distance(body.corePosition, report.victimBody.corePosition) : -1f;

            if (beacon != null || laser != null)
            {
                var profile = beacon != null ? StratagemCatalog.Get(beacon.stratagemType) : null;
                // A laser with no beacon leaves the family at its default, so it earns
                // StratagemKill but not PodKill.
                var family = profile != null ? profile.Family : default(StratagemFamily);

                Note(diver, Deed.StratagemKill);

                if (family != default(StratagemFamily) && family != StratagemFamily.Eagle)
                    Note(diver, Deed.PodKill);

                if (family != StratagemFamily.Sentry)
                {
                    // kills made by this one strike
                    var tally = Tally.Of(inflictor);
                    // The tally sits on the strike object, so the value is that strike's kill
                    // count: its third kill reports 3.
                    tally.kills++;
                    Note(diver, Deed.StrikeKills, tally.kills);
                }

                if (beacon != null && beacon.stratagemType == StratagemType.EagleAirstrike
                    && TeleporterBoss(report))
                    Note(diver, Deed.AirstrikeBossKill);
            }
            else if (body != null)
            {
                // The primary itself, not a skill that replaces it in the primary slot.
                var primary = body.skillLocator != null ? body.skillLocator.primary : null;
                // The damage must also carry the Primary damage-source flag, so other damage from
                // the diver during the same skill is not taken as a primary kill.
                if (primary != null && primary.skillDef == primary.baseSkill
                    && (report.damageInfo.damageType.damageSource & DamageSource.Primary) != 0)
                {
                    if (primary.skillDef == HelldiversSurvivor.punisherSkillDef)
                        Note(diver, Deed.PunisherKill);
                    if (distance > longRange)
                        Note(diver, Deed.LongShot);
                }

                if (IsRecoillessRocket(inflictor) && TeleporterBoss(report))
                    Note(diver, Deed.RecoillessBossKill);
            }

            if (body != null)
            {
                if (distance <= closeRange) Note(diver, Deed.CloseKill);

                var health = body.healthComponent;
                // The diver must still be alive and below half combined health; at 0.4 it counts,
                // at exactly 0.5 it does not.
                if (health != null && health.alive && health.combinedHealthFraction < 0.5f)
                    Note(diver, Deed.WoundedKill);
            }

            // Either bleed buff counts, regardless of who applied it.
            if (report.victimBody.HasBuff(RoR2Content.Buffs.Bleeding) || report.victimBody.HasBuff(RoR2Content.Buffs.SuperBleed))
                Note(diver, Deed.BleedingKill);
        }

        static bool IsSentry(CharacterMaster master)
        {
            // The minion's master prefab is looked up by its catalog index and compared with the
            // four turret prefabs.
            var prefab = MasterCatalog.GetMasterPrefab(master.masterIndex);
            return prefab == HelldiversAssets.mgTurretMasterPrefab
                || prefab == HelldiversAssets.acTurretMasterPrefab
                || prefab == HelldiversAssets.mortarTurretMasterPrefab
                || prefab == HelldiversAssets.flameTurretMasterPrefab;
        }

        static void MinionKill(CharacterMaster diver, CharacterMaster minion)
        {
            if (minion == null) return;

            // A sentry kill feeds three deeds: the generic stratagem kill, the run-wide sentry
            // total on the diver's RunLog, and this one turret's own count on its Tally.
            if (IsSentry(minion))
            {
                Note(diver, Deed.StratagemKill);

                var log = RunLog.Of(diver);
                log.sentryKills++;
                Note(diver, Deed.SentryKills, log.sentryKills);

                var tally = Tally.Of(minion.gameObject);
                tally.kills++;
                Note(diver, Deed.OneSentryKills, tally.kills);
            }
            else if (minion.GetComponent<SEAFSquadMember>() != null)
                Note(diver, Deed.StratagemKill);
        }

        // Only a boss of the teleporter's own combat squad counts.
        static bool TeleporterBoss(DamageReport report)
        {
            var tp = TeleporterInteraction.instance;

            // Being a boss is not enough; the victim must also belong to the active teleporter's
            // boss combat squad.
            if (!report.victimIsBoss || report.victimMaster == null || tp == null)
                return false;

            var bossGroup = tp.bossGroup;
            return bossGroup != null && bossGroup.combatSquad != null
                && bossGroup.combatSquad.ContainsMember(report.victimMaster);
        }

        static bool IsRecoillessRocket(GameObject inflictor)
        {
            var projectile = inflictor != null ? inflictor.GetComponent<RoR2.Projectile.ProjectileController>() : null;
            // Matched by projectile catalog index, so any instance of the recoilless projectile
            // prefab qualifies.
            return projectile != null && HelldiversAssets.recoillessProjectilePrefab != null
                && projectile.catalogIndex == ProjectileCatalog.GetProjectileIndex(HelldiversAssets.recoillessProjectilePrefab);
        }
        #endregion

        #region What a hit is worth
        static void OnDamage(DamageReport report)
        {
            if (report.victimBody == null) return;

            // Fall damage is credited to the diver who fell, if it did damage, and nothing else on
            // that hit is counted.
            if (report.isFallDamage)
            {
                var diver = Diver(report.victimMaster);
                if (diver != null && report.damageDealt > 0f) Note(diver, Deed.Fall);
                return;
            }

            var attacker = Diver(report.attackerMaster);
            // Only hits by a diver on a body of another team go further.
            if (attacker == null || report.victimTeamIndex == attacker.teamIndex)
                return;

            var inflictor = report.damageInfo.inflictor;

            if (report.victimIsBoss && inflictor != null && IsOrbital(inflictor))
            {
                var tally = Tally.Of(inflictor);
                // A strike counts once per strike however many times it hits a boss; the run total
                // then grows by one, for example the third strike to reach a boss reports 3.
                if (!tally.struckBoss)
                {
                    tally.struckBoss = true;

                    var log = RunLog.Of(attacker);
                    log.orbitalsOnBoss++;
                    Note(attacker, Deed.OrbitalsOnBoss, log.orbitalsOnBoss);
                }
            }

            // an enemy carrying at least four debuffs and damage-over-time effects
            if (Debuffs(report.victimBody) >= 4)
                Note(attacker, Deed.FourDebuffs);
        }

        static bool IsOrbital(GameObject inflictor)
        {
            if (inflictor.GetComponent<OrbitalLaserController>() != null)
                return true;

            var beacon = inflictor.GetComponent<StratagemOnImpact>();
            var profile = beacon != null ? StratagemCatalog.Get(beacon.stratagemType) : null;
            // A laser always counts as orbital; a beacon counts only if its catalog family is
            // Orbital.
            return profile != null && profile.Family == StratagemFamily.Orbital;
        }

        // debuffs plus active damage-over-time effects, skipped when the body has no buffs at all
        static int Debuffs(CharacterBody victim)
        {
            // A body with no buffs returns 0 before any damage-over-time effects are read.
            if (victim.activeBuffsListCount == 0) return 0;

            int count = 0;

            var buffs = BuffCatalog.debuffBuffIndices;
            for (int i = 0; i < buffs.Length; i++)
                if (victim.HasBuff(buffs[i])) count++;

            var dots = DotController.FindDotController(victim.gameObject);
            if (dots != null)
                for (var d = DotController.DotIndex.Bleed; d < DotController.DotIndex.Count; d++)
                    if (dots.HasDotActive(d)) count++;

            return count;
        }
        #endregion

        #region What is kept between deaths
        static void OnHeal(HealthComponent health, float amount, RoR2.ProcChainMask procChainMask)
        {
            var diver = health.body != null ? Diver(health.body.master) : null;
            // A full health of zero or below is skipped, which keeps the ratio below from dividing
            // by zero.
            if (diver == null || health.fullHealth <= 0f) return;

            var log = RunLog.Of(diver);
            log.healed += amount;
            // The value is the run's total healing over current full health: 250 healed in all
            // with 500 full health reports 0.5.
            Note(diver, Deed.Healed, log.healed / health.fullHealth);
        }

        // Burns set by the diver on an enemy.
        static void OnDot(DotController dots, ref InflictDotInfo info)
        {
            // Only the two burn types are considered.
            if (info.dotIndex != DotController.DotIndex.Burn && info.dotIndex != DotController.DotIndex.StrongerBurn) return;

            var diver = Diver(MasterOf(info.attackerObject));
            if (diver == null || info.victimObject == null) return;

            var body = info.victimObject.GetComponent<CharacterBody>();
            // A burn on a body of the diver's own team is ignored.
            if (body == null || TeamComponent.GetObjectTeam(info.victimObject) == diver.teamIndex)
                return;

            // counted when this is the only burn on the body
            if (body.GetBuffCount(RoR2Content.Buffs.OnFire) + body.GetBuffCount(DLC1Content.Buffs.StrongerBurn) == 1)
                Note(diver, Deed.Ignited);
        }
        #endregion

        #region The rest
        // runs stuns with the given body's diver credited for them
        public static void StunsBy(GameObject bodyObject, Action stuns)
        {
            // Same credit mechanism as the damage hook, for stuns started outside it; stuns must
            // run synchronously inside the action to be credited.
            stunner = Diver(MasterOf(bodyObject));
            try { stuns(); }
            finally { stunner = null; }
        }

        static void OnBodyStart(CharacterBody body)
        {
            // Server only, and only for diver bodies; each such body gets its own skill listener
            // and ShieldWatch.
            if (!NetworkServer.active || Diver(body.master) == null) return;

            body.onSkillActivatedServer += skill => OnSkill(body, skill);
            body.gameObject.AddComponent<ShieldWatch>();
        }

        // The secondary is the grenade; the primary counts only while it is the base skill.
        static void OnSkill(CharacterBody body, GenericSkill skill)
        {
            if (skill == null || body.skillLocator == null) return;

            var diver = Diver(body.master);
            if (diver == null) return;

            // The secondary is checked first and returns, so a secondary activation is never also
            // taken as a round fired.
            if (skill == body.skillLocator.secondary)
            {
                Note(diver, Deed.GrenadeThrown);
                return;
            }

            if (skill == body.skillLocator.primary && skill.skillDef == skill.baseSkill)
                Note(diver, Deed.RoundFired);
        }

        public static void CalledIn(StratagemOnImpact beacon)
        {
            var diver = Diver(MasterOf(beacon.Owner));
            if (diver == null) return;

            var profile = StratagemCatalog.Get(beacon.stratagemType);
            // Only Eagle-family stratagems count when called in.
            if (profile != null && profile.Family == StratagemFamily.Eagle)
                Note(diver, Deed.EagleCalled);
        }

        public static void SentryDeployed(GameObject ownerBody)
        {
            var diver = Diver(MasterOf(ownerBody));
            if (diver == null) return;

            var log = RunLog.Of(diver);
            log.sentries++;
            // The run-wide sentry count rides on the master's RunLog; the value is the new total.
            Note(diver, Deed.SentriesDeployed, log.sentries);
        }

        public static void WeaponEmptied(GameObject bodyObject)
        {
            var diver = Diver(MasterOf(bodyObject));
            if (diver != null) Note(diver, Deed.WeaponEmptied);
        }

        // Fed by the ShieldWatch on the diver's own body; the total is kept for the run.
        internal static void ShieldLost(CharacterMaster master, float amount)
        {
            var diver = Diver(master);
            if (diver == null) return;

            var log = RunLog.Of(diver);
            log.shieldLost += amount;
            // The value is the run's total shield lost so far.
            Note(diver, Deed.ShieldLost, log.shieldLost);
        }
        #endregion

        #region State, kept out of the way
        // Running totals kept on the diver's master.
        class RunLog : MonoBehaviour
        {
            public float healed, shieldLost;
            public int sentryKills, sentries, orbitalsOnBoss;

            /// <summary>
            /// Created on first use on the master, so its totals outlast any one body.
            /// </summary>
            public static RunLog Of(CharacterMaster master)
            {
                var log = master.GetComponent<RunLog>();
                return log != null ? log : master.gameObject.AddComponent<RunLog>();
            }
        }

        // counts kept on one thing - one sentry, one strike
        class Tally : MonoBehaviour
        {
            public int kills;
            public bool struckBoss;

            /// <summary>
            /// Lives on the strike or sentry object itself, so its counts go with that object.
            /// </summary>
            public static Tally Of(GameObject thing)
            {
                var tally = thing.GetComponent<Tally>();
                return tally != null ? tally : thing.AddComponent<Tally>();
            }
        }

        // Measures the shield before each incoming hit and reports how much of it was lost.
        class ShieldWatch : MonoBehaviour, IOnIncomingDamageServerReceiver, IOnTakeDamageServerReceiver
        {
            HealthComponent health;
            float before;

            /// <summary>
            /// Without a HealthComponent no receivers are added and the watch stays inert.
            /// </summary>
            void Start()
            {
                health = GetComponent<HealthComponent>();
                if (health == null) return;

                health.AddOnIncomingDamageServerReceiver(this);
                health.AddOnTakeDamageServerReceiver(this);
            }

            public void OnIncomingDamageServer(DamageInfo damageInfo)
            {
                // Captured before the hit lands, so the following report can compare.
                before = health.shield;
            }

            public void OnTakeDamageServer(DamageReport damageReport)
            {
                // Shield before minus after: 80 shield falling to 30 reports 50. A hit that leaves
                // the shield untouched or raised reports nothing.
                float lost = before - health.shield;
                before = health.shield;

                if (lost > 0f) ServiceRecord.ShieldLost(damageReport.victimMaster, lost);
            }
        }
        #endregion
    }
}
