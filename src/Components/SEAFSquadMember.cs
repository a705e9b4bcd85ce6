/*
 * Drives one SEAF squad AI master on the server. It keeps the AI's leader set to the owning
 * player's body, resets per-body state whenever the master gets a new body, and on each physics
 * tick runs a salute check plus the routine for its kit. Machine gunners and anti-tank members are
 * handed a power weapon through the body's HelldiversPowerWeaponSync, which is reissued after a
 * delay. Anti-tank members also aim a "PriorityTarget" skill driver at the nearest elite, boss or
 * champion, and medics send a "Medic" driver to the most hurt nearby ally and enter a stim state.
 * A static set of registered AIs lets one global AimAt hook make these troopers look at the
 * leader's eyes.
 */
using EntityStates;
using RoR2;
using RoR2.CharacterAI;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using Random = UnityEngine.Random;
using Object = UnityEngine.Object;

namespace HelldiversMod.Survivors.Helldiver.Components
{
    public class SEAFSquadMember : MonoBehaviour
    {
        public SEAFKit kit;

        /// <summary>
        /// Rounds loaded per issue of each kit's weapon, and the seconds of inactivity before the
        /// weapon is issued again.
        /// </summary>
        public const int lexingtonBelt = 100;
        public const int recoillessRounds = 2;
        public const float reissueDelay = 90f;

        /// <summary>
        /// Medic tuning: the cooldown after a stim, the range a stim may start from, the radius
        /// searched for patients (doubled as the give-up distance), and the health fraction below
        /// which an ally qualifies.
        /// </summary>
        public const float medicCooldown = 12f;
        public const float medicRange = 18f;
        public const float medicSearch = 28f;
        public const float medicThreshold = 0.7f;
        public const float priorityRange = 45f;

        private CharacterMaster master;
        private BaseAI ai;
        private CharacterBody body;
        private EntityStateMachine bodyMachine;
        private GameObject leaderSeen;
        private EntityStateMachine leaderMachine;
        private HelldiversPowerWeaponSync sync;
        private AISkillDriver priorityDriver;
        private AISkillDriver medicDriver;
        /// <summary>
        /// Counts only ticks where the weapon has been issued but is inactive; it is not cleared
        /// while the weapon is active.
        /// </summary>
        private float reissueTimer;
        private bool issued;
        private float scanTimer;
        private float medicTimer;
        /// <summary>
        /// Stim handshake: above 0 is the window spent waiting for the stim state to begin, below 0
        /// means the stim was seen and is running, and 0 means no attempt is pending.
        /// </summary>
        private float stimWait;
        private float saluteTimer;
        private bool saluted;
        public const float saluteRange = 22f;

        public CharacterBody Patient { get; private set; }

        /// <summary>
        /// AIs of live squad members; the AimAt hook changes aim only for AIs in this set. Entries
        /// are added in Awake and removed in OnDestroy.
        /// </summary>
        private static readonly HashSet<BaseAI> troopers = new HashSet<BaseAI>();
        private static bool gazeHooked;

        public static void InitGaze()
        {
            // Guarded so repeated calls add the hook only once.
            if (gazeHooked)
            {
                return;
            }
            gazeHooked = true;
            On.EntityStates.AI.BaseAIState.AimAt += AimAtLeadersEyes;
        }

        private static void AimAtLeadersEyes(On.EntityStates.AI.BaseAIState.orig_AimAt orig,
            EntityStates.AI.BaseAIState self, ref BaseAI.BodyInputs dest, BaseAI.Target aimTarget)
        {
            BaseAI baseAI = self.ai;
            // Only when aiming at its own leader does a trooper aim from its aim origin to the
            // leader's aim origin. Any other target, or a zero direction that can't be normalized,
            // falls back to the normal aim.
            if (aimTarget != null && baseAI != null && aimTarget == baseAI.leader && troopers.Contains(baseAI))
            {
                CharacterBody leader = aimTarget.characterBody;
                if (leader != null && self.bodyInputBank != null)
                {
                    Vector3 toEyes = leader.aimOrigin - self.bodyInputBank.aimOrigin;
                    if (toEyes != Vector3.zero)
                    {
                        dest.desiredAimDirection = toEyes.normalized;
                        return;
                    }
                }
            }
            orig(self, ref dest, aimTarget);
        }

        private void OnDestroy()
        {
            if (ai != null)
            {
                troopers.Remove(ai);
            }
        }

        private void Awake()
        {
            master = GetComponent<CharacterMaster>();
            ai = GetComponent<BaseAI>();
            if (ai != null)
            {
                troopers.Add(ai);
            }
            // If several drivers share a name, the last one found is used.
            foreach (AISkillDriver driver in GetComponents<AISkillDriver>())
            {
                if (driver.customName == "PriorityTarget")
                {
                    priorityDriver = driver;
                }
                if (driver.customName == "Medic")
                {
                    medicDriver = driver;
                }
            }
        }

        private void FixedUpdate()
        {
            if (!NetworkServer.active || ai == null || master == null)
            {
                return;
            }

            // The leader is refilled from the minion owner's body on every tick it is missing.
            if (ai.leader.gameObject == null)
            {
                CharacterMaster owner = master.minionOwnership ? master.minionOwnership.ownerMaster : null;
                GameObject leaderBody = owner ? owner.GetBodyObject() : null;
                if (leaderBody != null)
                {
                    ai.leader.gameObject = leaderBody;
                }
            }

            CharacterBody newBody = master.GetBody();
            // A new body, or a drop to null on death, copies the owner's items onto the master and
            // clears the weapon, patient and stim state, so each kit routine starts fresh with
            // that body.
            if (newBody != body)
            {
                body = newBody;
                if (newBody != null && master.minionOwnership != null)
                {
                    SEAFTrooper.CopyItems(master, master.minionOwnership.ownerMaster);
                }
                sync = newBody ? newBody.GetComponent<HelldiversPowerWeaponSync>() : null;
                bodyMachine = newBody ? EntityStateMachine.FindByCustomName(newBody.gameObject, "Body") : null;
                issued = false;
                reissueTimer = 0f;
                Patient = null;
                if (medicDriver != null) medicDriver.enabled = false;
                stimWait = 0f;
            }
            // Without a body, nothing below can act.
            if (body == null)
            {
                return;
            }

            TickSalute();

            switch (kit)
            {
                case SEAFKit.MachineGunner:
                    TickWeapon(PowerWeaponType.Lexington, lexingtonBelt);
                    break;
                case SEAFKit.AntiTank:
                    TickWeapon(PowerWeaponType.Recoilless, recoillessRounds);
                    TickPriority();
                    break;
                case SEAFKit.Medic:
                    TickMedic();
                    break;
            }
        }

        private void TickWeapon(PowerWeaponType type, int rounds)
        {
            if (sync == null)
            {
                return;
            }
            // While a weapon is held, issued stays true, so the first activation is never repeated
            // on top of an active weapon.
            if (sync.IsPowerWeaponActive)
            {
                issued = true;
                return;
            }
            if (!issued)
            {
                sync.Activate(type, rounds);
                issued = true;
                return;
            }

            // Once the weapon has ended, 90 s of accumulated inactive time reissues it.
            reissueTimer += Time.fixedDeltaTime;
            if (reissueTimer >= reissueDelay)
            {
                reissueTimer = 0f;
                sync.Activate(type, rounds);
            }
        }

        private void TickSalute()
        {
            GameObject leader = ai.leader.gameObject;
            if (leader == null)
            {
                saluted = false;
                return;
            }
            if (leader != leaderSeen)
            {
                leaderSeen = leader;
                leaderMachine = EntityStateMachine.FindByCustomName(leader, "Body");
            }
            // Saluting follows the leader's EmoteState. When the leader isn't emoting, the flag
            // and delay reset, so the next emote gets a fresh salute.
            if (!(leaderMachine != null && leaderMachine.state is SkillStates.EmoteState))
            {
                saluted = false;
                saluteTimer = 0f;
                return;
            }
            if (saluted)
            {
                return;
            }
            if (saluteTimer <= 0f)
            {
                // they do not come to attention as one
                saluteTimer = Random.Range(0.3f, 1.4f);
            }
            saluteTimer -= Time.fixedDeltaTime;
            if (saluteTimer > 0f)
            {
                return;
            }
            // saluted is set before the checks below, so a trooper that is fighting, beyond 22 m,
            // airborne or busy when its delay runs out skips this emote entirely rather than
            // retrying.
            saluted = true;
            if (ai.currentEnemy.gameObject != null)
            {
                return;
            }
            if ((leader.transform.position - body.transform.position).sqrMagnitude > saluteRange * saluteRange)
            {
                return;
            }
            if (body.characterMotor && !body.characterMotor.isGrounded)
            {
                return;
            }
            EntityStateMachine machine = bodyMachine;
            if (machine == null || !(machine.state is GenericCharacterMain))
            {
                return;
            }
            // Holds the salute for 2–3.5 s, facing where the leader stands at this moment.
            machine.SetNextState(new SkillStates.SEAFSalute
            {
                hold = Random.Range(2f, 3.5f),
                faceTo = leader.transform.position,
            });
        }

        /// <summary>
        /// True only while the synced active weapon is the Recoilless.
        /// </summary>
        public bool RocketLoaded => sync != null && sync.ActiveWeapon == PowerWeaponType.Recoilless;

        private void TickPriority()
        {
            if (priorityDriver == null)
            {
                return;
            }

            // The priority driver runs only while a rocket is loaded.
            if (!RocketLoaded)
            {
                priorityDriver.enabled = false;
                return;
            }

            scanTimer -= Time.fixedDeltaTime;
            if (scanTimer > 0f)
            {
                return;
            }
            // Rescans every 0.5 s. Squared distances are compared, starting at 45², so anything
            // farther is ignored and the nearest qualifying monster wins; with none in range, the
            // driver is disabled.
            scanTimer = 0.5f;

            CharacterBody target = null;
            float best = priorityRange * priorityRange;
            Vector3 origin = body.corePosition;
            foreach (TeamComponent component in TeamComponent.GetTeamMembers(TeamIndex.Monster))
            {
                CharacterBody candidate = component.body;
                if (!candidate || !candidate.healthComponent || !candidate.healthComponent.alive)
                {
                    continue;
                }
                if (!candidate.isElite && !candidate.isBoss && !candidate.isChampion)
                {
                    continue;
                }
                float dist = (candidate.corePosition - origin).sqrMagnitude;
                if (dist < best)
                {
                    best = dist;
                    target = candidate;
                }
            }

            if (target != null)
            {
                this.ai.customTarget.gameObject = target.gameObject;
                priorityDriver.enabled = true;
            }
            else
            {
                priorityDriver.enabled = false;
            }
        }

        private void TickMedic()
        {
            if (medicDriver == null)
            {
                return;
            }

            // The cooldown counts down on every tick, including while a patient is being handled.
            medicTimer -= Time.fixedDeltaTime;

            if (this.Patient != null)
            {
                EntityStateMachine machine = bodyMachine;
                bool stimming = machine != null && machine.state is SkillStates.SEAFStimAlly;
                // Within the 0.5 s window after SetNextState, seeing the stim state switches
                // stimWait to -1. If the window lapses, the attempt is retried below when
                // conditions allow.
                if (stimWait > 0f)
                {
                    if (stimming)
                    {
                        stimWait = -1f;
                        return;
                    }
                    stimWait -= Time.fixedDeltaTime;
                    if (stimWait > 0f)
                    {
                        return;
                    }
                    // The wait ran out with no stim; the countdown may end just below zero.
                    stimWait = 0f;
                }
                // Stim running: wait for the machine to leave the stim state, then release the
                // patient and start the 12 s cooldown, even if the patient is still hurt.
                if (stimWait < 0f)
                {
                    if (stimming)
                    {
                        return;
                    }
                    stimWait = 0f;
                    Patient = null;
                    medicDriver.enabled = false;
                    medicTimer = medicCooldown;
                    return;
                }
                // The patient is dropped without a cooldown if dead, at 95% health or more, or
                // more than 56 m away (twice medicSearch).
                if (!Patient.healthComponent || !Patient.healthComponent.alive || Patient.healthComponent.combinedHealthFraction >= 0.95f
                    || (Patient.corePosition - body.corePosition).sqrMagnitude > (medicSearch * 2f) * (medicSearch * 2f))
                {
                    Patient = null;
                    medicDriver.enabled = false;
                    return;
                }
                // A stim starts only from the main state, on the ground, within 18 m, and with no
                // world geometry between the medic's aim origin and the patient.
                if (machine == null || !(machine.state is GenericCharacterMain))
                {
                    return;
                }
                if (body.characterMotor && !body.characterMotor.isGrounded)
                {
                    return;
                }
                if ((Patient.corePosition - body.corePosition).sqrMagnitude > medicRange * medicRange)
                {
                    return;
                }
                Vector3 aimEye = body.inputBank ? body.inputBank.aimOrigin : body.corePosition;
                if (Physics.Linecast(aimEye, Patient.corePosition, LayerIndex.world.mask, QueryTriggerInteraction.Ignore))
                {
                    return;
                }
                machine.SetNextState(new SkillStates.SEAFStimAlly { patient = Patient });
                stimWait = 0.5f;
                return;
            }

            // Searching waits out the cooldown, then runs every 0.5 s.
            if (medicTimer > 0f)
            {
                return;
            }

            scanTimer -= Time.fixedDeltaTime;
            if (scanTimer > 0f)
            {
                return;
            }
            scanTimer = 0.5f;

            CharacterBody target = null;
            // Starting at 0.7 keeps only allies below that fraction, and the lowest wins. Example:
            // allies at 0.6 and 0.4 within 28 m yield the one at 0.4, while an ally at 0.75 never
            // qualifies.
            float worst = medicThreshold;
            Vector3 origin = body.corePosition;
            foreach (TeamComponent component in TeamComponent.GetTeamMembers(body.teamComponent.teamIndex))
            {
                CharacterBody candidate = component.body;
                if (!candidate || candidate == body || !candidate.healthComponent || !candidate.healthComponent.alive)
                {
                    continue;
                }
                if ((candidate.corePosition - origin).sqrMagnitude > medicSearch * medicSearch)
                {
                    continue;
                }
                float fraction = candidate.healthComponent.combinedHealthFraction;
                if (fraction < worst)
                {
                    worst = fraction;
                    target = candidate;
                }
            }

            // Setting Patient here moves the medic into the stim flow on the next tick.
            if (target != null)
            {
                Patient = target;
                this.ai.customTarget.gameObject = target.gameObject;
                medicDriver.enabled = true;
            }
        }
    }
}
