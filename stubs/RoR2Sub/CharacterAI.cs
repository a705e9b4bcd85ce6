// Stand-in for the game's RoR2.CharacterAI API (BaseAI, AISkillDriver): plain data so the plug-in's code runs. Not the game's code.
using RoR2;
using UnityEngine;

namespace RoR2.CharacterAI
{
    public partial class BaseAI : MonoBehaviour
    {
        public float aimVectorDampTime;
        public float aimVectorMaxSpeed;
        public bool fullVision;
        public bool xrayVision;
        public bool neverRetaliateFriendlies;
        public float enemyAttentionDuration;
        public bool copyLeaderTarget;
        public AISkillDriver[] skillDrivers = new AISkillDriver[0];

        public Target currentEnemy = new Target();
        public Target leader = new Target();
        public Target customTarget = new Target();

        private void Awake()
        {
            // A clone gets its own targets (starting on the same objects) instead of sharing the prefab's.
            currentEnemy = new Target { gameObject = currentEnemy != null ? currentEnemy.gameObject : null };
            leader = new Target { gameObject = leader != null ? leader.gameObject : null };
            customTarget = new Target { gameObject = customTarget != null ? customTarget.gameObject : null };
            skillDrivers = GetComponents<AISkillDriver>();
        }

        /// <summary>
        /// On the server, each tick: keep (or find, nearest first) a living enemy of another team,
        /// take the first skill driver, in order, whose conditions hold (skill slot present and,
        /// if asked, ready; distance; own health), and play the body's inputs by it: the slot's
        /// button, aim, movement and sprint. There is no line-of-sight test (no physics): every
        /// target is in sight. With no driver, the inputs are let go.
        /// </summary>
        protected virtual void FixedUpdate()
        {
            CharacterMaster self = GetComponent<CharacterMaster>();
            CharacterBody body = self ? self.GetBody() : null;
            if (!UnityEngine.Networking.NetworkServer.active || !body || !body.inputBank || (body.healthComponent && !body.healthComponent.alive))
            {
                return;
            }
            CharacterBody enemy = currentEnemy.characterBody;
            if (!enemy || (enemy.healthComponent && !enemy.healthComponent.alive))
            {
                enemy = NearestEnemy(body);
                currentEnemy.gameObject = enemy ? enemy.gameObject : null;
            }
            float distance = enemy ? (enemy.corePosition - body.corePosition).magnitude : float.PositiveInfinity;

            AISkillDriver chosen = null;
            foreach (AISkillDriver driver in skillDrivers)
            {
                if (driver && driver.enabled && Holds(driver, body, enemy, distance))
                {
                    chosen = driver;
                    break;
                }
            }
            Drive(body, chosen, enemy);
        }

        private static CharacterBody NearestEnemy(CharacterBody body)
        {
            TeamIndex team = body.teamComponent ? body.teamComponent.teamIndex : TeamIndex.None;
            CharacterBody best = null;
            float bestDistance = float.PositiveInfinity;
            foreach (CharacterBody other in CharacterBody.readOnlyInstancesList)
            {
                if (!other || other == body || !other.teamComponent || other.teamComponent.teamIndex == team) continue;
                if (other.healthComponent && !other.healthComponent.alive) continue;
                float d = (other.corePosition - body.corePosition).sqrMagnitude;
                if (d < bestDistance)
                {
                    bestDistance = d;
                    best = other;
                }
            }
            return best;
        }

        private static GenericSkill SkillIn(CharacterBody body, SkillSlot slot)
        {
            SkillLocator locator = body.skillLocator;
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

        private static bool Holds(AISkillDriver driver, CharacterBody body, CharacterBody enemy, float distance)
        {
            if (driver.skillSlot != SkillSlot.None)
            {
                GenericSkill skill = SkillIn(body, driver.skillSlot);
                if (!skill || !skill.skillDef) return false;
                if (driver.requireSkillReady && !skill.skillDef.IsReady(skill)) return false;
            }
            if (driver.moveTargetType == AISkillDriver.TargetType.CurrentEnemy && !enemy) return false;
            if (enemy && (distance < driver.minDistance || distance > driver.maxDistance)) return false;
            float health = body.healthComponent ? body.healthComponent.combinedHealthFraction : 1f;
            return health >= driver.minUserHealthFraction && health <= driver.maxUserHealthFraction;
        }

        private static void Drive(CharacterBody body, AISkillDriver driver, CharacterBody enemy)
        {
            InputBankTest bank = body.inputBank;
            SkillSlot slot = driver ? driver.skillSlot : SkillSlot.None;
            // A skill that needs a fresh press (or a tapping driver) gets its button pressed and let go in turn.
            GenericSkill skill = SkillIn(body, slot);
            bool tap = driver && (driver.buttonPressType == AISkillDriver.ButtonPressType.TapContinuous || (skill && skill.skillDef && skill.skillDef.mustKeyPress));
            bank.skill1.down = slot == SkillSlot.Primary && !(tap && bank.skill1.down);
            bank.skill2.down = slot == SkillSlot.Secondary && !(tap && bank.skill2.down);
            bank.skill3.down = slot == SkillSlot.Utility && !(tap && bank.skill3.down);
            bank.skill4.down = slot == SkillSlot.Special && !(tap && bank.skill4.down);
            bank.sprint.down = driver && driver.shouldSprint;
            bank.moveVector = Vector3.zero;
            if (!driver || !enemy) return;

            Vector3 toTarget = enemy.corePosition - body.corePosition;
            Vector3 flat = new Vector3(toTarget.x, 0f, toTarget.z).normalized;
            if (driver.movementType == AISkillDriver.MovementType.ChaseMoveTarget) bank.moveVector = flat * driver.moveInputScale;
            else if (driver.movementType == AISkillDriver.MovementType.StrafeMovetarget) bank.moveVector = Vector3.Cross(Vector3.up, flat) * driver.moveInputScale;

            if (driver.aimType == AISkillDriver.AimType.AtCurrentEnemy || driver.aimType == AISkillDriver.AimType.AtMoveTarget)
            {
                Vector3 aim = enemy.corePosition - bank.aimOrigin;
                if (aim != Vector3.zero) bank.aimDirection = aim.normalized;
            }
            else if (driver.aimType == AISkillDriver.AimType.MoveDirection && bank.moveVector != Vector3.zero)
            {
                bank.aimDirection = bank.moveVector.normalized;
            }
        }

        /// <summary>Something the AI tracks: an object and the body on it.</summary>
        public partial class Target
        {
            public GameObject gameObject;

            public CharacterBody characterBody => gameObject ? gameObject.GetComponent<CharacterBody>() : null;
        }

        public partial struct BodyInputs
        {
            public Vector3 desiredAimDirection;
        }
    }

    public partial class AISkillDriver : MonoBehaviour
    {
        public string customName;
        public SkillSlot skillSlot = SkillSlot.None;
        public bool requireSkillReady;
        public TargetType moveTargetType;
        public MovementType movementType;
        public AimType aimType;
        public ButtonPressType buttonPressType;
        public bool activationRequiresAimConfirmation;
        public bool activationRequiresTargetLoS;
        public bool selectionRequiresTargetLoS;
        public float minDistance;
        public float maxDistance = float.PositiveInfinity;
        public float moveInputScale = 1f;
        public bool shouldSprint;
        public float minUserHealthFraction = float.NegativeInfinity;
        public float maxUserHealthFraction = float.PositiveInfinity;
        public bool ignoreNodeGraph;
        public bool noRepeat;
        public float driverUpdateTimerOverride = -1f;
        public bool resetCurrentEnemyOnNextDriverSelection;

        public enum TargetType
        {
            CurrentEnemy,
            NearestFriendlyInSkillRange,
            CurrentLeader,
            Custom,
        }

        public enum MovementType
        {
            Stop,
            ChaseMoveTarget,
            StrafeMovetarget,
        }

        public enum AimType
        {
            None,
            AtMoveTarget,
            AtCurrentEnemy,
            MoveDirection,
        }

        public enum ButtonPressType
        {
            Hold,
            TapContinuous,
        }
    }
}
