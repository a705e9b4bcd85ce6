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
            // The drivers are the AISkillDriver components on the master, in order.
            skillDrivers = GetComponents<AISkillDriver>();
            AddStateMachine();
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
