// Stand-in for the game's AI driving (BaseAI with its "AI" state machine running EntityStates.AI.Walker.Combat):
// plain rules so AI masters press their skill drivers' buttons. Not the game's code.
using RoR2;
using RoR2.CharacterAI;
using UnityEngine;

namespace RoR2.CharacterAI
{
    public partial class BaseAI
    {
        internal EntityStateMachine stateMachine;
        internal AISkillDriver skillDriverEvaluation;

        public CharacterMaster master => GetComponent<CharacterMaster>();

        public CharacterBody body => master ? master.GetBody() : null;

        // The AI runs on the master's "AI" state machine (added if the master has none). It is made
        // as the master wakes, before its body, so the AI's inputs of a step come before the body reads them.
        private void AddStateMachine()
        {
            stateMachine = EntityStateMachine.FindByCustomName(gameObject, "AI");
            if (!stateMachine)
            {
                stateMachine = gameObject.AddComponent<EntityStateMachine>();
                stateMachine.customName = "AI";
                stateMachine.initialStateType = new EntityStates.SerializableEntityStateType(typeof(EntityStates.AI.Walker.Combat));
                stateMachine.mainStateType = stateMachine.initialStateType;
            }
        }

        // The nearest living body of another team, or none.
        internal GameObject NearestEnemy(CharacterBody self)
        {
            GameObject best = null;
            float bestSq = float.PositiveInfinity;
            TeamIndex own = self.teamComponent ? self.teamComponent.teamIndex : TeamIndex.None;
            for (TeamIndex team = TeamIndex.Neutral; team < TeamIndex.Count; team++)
            {
                if (team == own) continue;
                foreach (TeamComponent member in TeamComponent.GetTeamMembers(team))
                {
                    CharacterBody other = member ? member.body : null;
                    if (!other || !other.healthComponent || !other.healthComponent.alive) continue;
                    float sq = (other.corePosition - self.corePosition).sqrMagnitude;
                    if (sq < bestSq)
                    {
                        bestSq = sq;
                        best = other.gameObject;
                    }
                }
            }
            return best;
        }

        // The nearest living ally (not itself) within range, or none.
        internal GameObject NearestFriend(CharacterBody self, float range)
        {
            GameObject best = null;
            float bestSq = range * range;
            TeamIndex own = self.teamComponent ? self.teamComponent.teamIndex : TeamIndex.None;
            foreach (TeamComponent member in TeamComponent.GetTeamMembers(own))
            {
                CharacterBody other = member ? member.body : null;
                if (!other || other == self || !other.healthComponent || !other.healthComponent.alive) continue;
                float sq = (other.corePosition - self.corePosition).sqrMagnitude;
                if (sq <= bestSq)
                {
                    bestSq = sq;
                    best = other.gameObject;
                }
            }
            return best;
        }

        internal static bool Alive(Target target)
        {
            if (target == null || !target.gameObject) return false;
            CharacterBody b = target.characterBody;
            return !b || !b.healthComponent || b.healthComponent.alive;
        }
    }
}

namespace EntityStates.AI.Walker
{
    /// <summary>
    /// Each fixed step: keeps a living enemy (the nearest; picked again after a driver that resets it)
    /// and the owner's body as leader, takes the first enabled driver whose skill, target, distance
    /// and health conditions hold, aims as it says (through AimAt) and presses its skill's button.
    /// </summary>
    public partial class Combat : BaseAIState
    {
        /// <summary>
        /// The driver is chosen again on every fixed step here, whereas the game's BaseAI keeps a
        /// chosen driver until its driver-update timer runs out. Movement is a straight flat vector
        /// towards the target, not a path over the game's node graphs.
        /// </summary>
        public override void FixedUpdate()
        {
            base.FixedUpdate();
            BaseAI baseAI = ai;
            CharacterMaster master = GetComponent<CharacterMaster>();
            CharacterBody body = master ? master.GetBody() : null;
            InputBankTest bank = bodyInputBank;
            if (!baseAI || !body || !bank || !body.healthComponent || !body.healthComponent.alive) return;

            if (!baseAI.leader.gameObject && master.minionOwnership && master.minionOwnership.ownerMaster)
            {
                baseAI.leader.gameObject = master.minionOwnership.ownerMaster.GetBodyObject();
            }
            if (!BaseAI.Alive(baseAI.currentEnemy) || (baseAI.skillDriverEvaluation && baseAI.skillDriverEvaluation.resetCurrentEnemyOnNextDriverSelection))
            {
                baseAI.currentEnemy.gameObject = baseAI.NearestEnemy(body);
            }

            AISkillDriver chosen = null;
            BaseAI.Target moveTarget = null;
            foreach (AISkillDriver driver in baseAI.skillDrivers)
            {
                if (!driver || !driver.enabled) continue;
                BaseAI.Target target = TargetOf(baseAI, driver, body);
                if (Fits(driver, body, target))
                {
                    chosen = driver;
                    moveTarget = target;
                    break;
                }
            }
            baseAI.skillDriverEvaluation = chosen;

            BaseAI.BodyInputs inputs = new BaseAI.BodyInputs { desiredAimDirection = bank.aimDirection };
            Vector3 move = Vector3.zero;
            if (chosen)
            {
                if (moveTarget != null && moveTarget.gameObject && chosen.movementType != AISkillDriver.MovementType.Stop)
                {
                    move = moveTarget.gameObject.transform.position - body.transform.position;
                    move.y = 0f;
                    move = move.normalized * chosen.moveInputScale;
                    // Strafing circles the target: sideways to the line towards it.
                    if (chosen.movementType == AISkillDriver.MovementType.StrafeMovetarget) move = Vector3.Cross(Vector3.up, move);
                }
                if (chosen.aimType == AISkillDriver.AimType.AtCurrentEnemy) AimAt(ref inputs, baseAI.currentEnemy);
                else if (chosen.aimType == AISkillDriver.AimType.AtMoveTarget) AimAt(ref inputs, moveTarget);
                else if (chosen.aimType == AISkillDriver.AimType.MoveDirection && move != Vector3.zero) inputs.desiredAimDirection = move.normalized;
            }
            bank.aimDirection = inputs.desiredAimDirection;
            bank.moveVector = move;

            bool press = chosen && chosen.skillSlot != SkillSlot.None;
            if (press && chosen.activationRequiresAimConfirmation && moveTarget != null && moveTarget.gameObject)
            {
                Vector3 to = AimPoint(moveTarget) - bank.aimOrigin;
                press = to == Vector3.zero || Vector3.Dot(to.normalized, bank.aimDirection) > 0.95f;
            }
            // A skill that needs a fresh press (or a tapping driver) gets its button pressed and let go in turn.
            GenericSkill pressed = chosen ? SkillIn(body, chosen.skillSlot) : null;
            bool tap = chosen && (chosen.buttonPressType == AISkillDriver.ButtonPressType.TapContinuous || (pressed && pressed.skillDef && pressed.skillDef.mustKeyPress));
            bank.skill1.down = press && chosen.skillSlot == SkillSlot.Primary && !(tap && bank.skill1.down);
            bank.skill2.down = press && chosen.skillSlot == SkillSlot.Secondary && !(tap && bank.skill2.down);
            bank.skill3.down = press && chosen.skillSlot == SkillSlot.Utility && !(tap && bank.skill3.down);
            bank.skill4.down = press && chosen.skillSlot == SkillSlot.Special && !(tap && bank.skill4.down);
            bank.sprint.down = chosen && chosen.shouldSprint;
        }

        private static BaseAI.Target TargetOf(BaseAI baseAI, AISkillDriver driver, CharacterBody body)
        {
            switch (driver.moveTargetType)
            {
                case AISkillDriver.TargetType.CurrentEnemy: return baseAI.currentEnemy;
                case AISkillDriver.TargetType.CurrentLeader: return baseAI.leader;
                case AISkillDriver.TargetType.Custom: return baseAI.customTarget;
                default: return new BaseAI.Target { gameObject = baseAI.NearestFriend(body, driver.maxDistance) };
            }
        }

        private static Vector3 AimPoint(BaseAI.Target target)
        {
            CharacterBody b = target.characterBody;
            return b ? b.corePosition : target.gameObject.transform.position;
        }

        /// <summary>
        /// Only the skill, readiness, health-fraction and distance tests are made here. The game's
        /// AISkillDriver also has line-of-sight, on-ground, equipment and times-selected
        /// conditions, which this stub never checks.
        /// </summary>
        private static bool Fits(AISkillDriver driver, CharacterBody body, BaseAI.Target target)
        {
            GenericSkill skill = SkillIn(body, driver.skillSlot);
            if (driver.skillSlot != SkillSlot.None && !skill) return false;
            if (driver.requireSkillReady && (!skill || !skill.skillDef || !skill.skillDef.IsReady(skill))) return false;
            float fraction = body.healthComponent.combinedHealthFraction;
            if (fraction < driver.minUserHealthFraction || fraction > driver.maxUserHealthFraction) return false;
            if (driver.moveTargetType == AISkillDriver.TargetType.NearestFriendlyInSkillRange) return true;
            if (!BaseAI.Alive(target)) return false;
            float distance = (AimPoint(target) - body.corePosition).magnitude;
            return distance >= driver.minDistance && distance <= driver.maxDistance;
        }

        private static GenericSkill SkillIn(CharacterBody body, SkillSlot slot)
        {
            SkillLocator locator = body.GetComponent<SkillLocator>();
            if (!locator) return null;
            switch (slot)
            {
                case SkillSlot.Primary: return locator.primary;
                case SkillSlot.Secondary: return locator.secondary;
                case SkillSlot.Utility: return locator.utility;
                case SkillSlot.Special: return locator.special;
                default: return null;
            }
        }
    }
}
