// Stand-in for the game's EntityStates sub-namespaces (Commando, Engi, SurvivorPod, AI, Toolbot): plain data and behaviour so the plug-in's code runs. Not the game's code.
using RoR2;
using RoR2.CharacterAI;
using UnityEngine;

namespace EntityStates.Commando.CommandoWeapon
{
    public partial class FirePistol2 : BaseSkillState
    {
        public static GameObject muzzleEffectPrefab;
        public static GameObject hitEffectPrefab;
    }
}

namespace EntityStates.Engi.EngiBubbleShield
{
    public partial class Deployed : EntityState
    {
        public static string initialSoundString;
        public static string destroySoundString;
        public static string childLocatorString;
        public static float delayToDeploy;
    }
}

namespace EntityStates.SurvivorPod
{
    /// <summary>Base for the pod's states: reads the pod's seat and controller from the machine's GameObject.</summary>
    public partial class SurvivorPodBaseState : EntityState
    {
        protected VehicleSeat vehicleSeat => GetComponent<VehicleSeat>();

        protected SurvivorPodController survivorPodController => GetComponent<SurvivorPodController>();
    }

    /// <summary>The pod's fall: after <see cref="duration"/> seconds it has landed and moves on.</summary>
    public partial class Descent : SurvivorPodBaseState
    {
        public static float duration = 2f;

        public virtual void TransitionIntoNextState()
        {
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (fixedAge >= duration && outer.nextState == null)
            {
                TransitionIntoNextState();
            }
        }
    }

    public partial class ReleaseFinished : SurvivorPodBaseState
    {
    }
}

namespace EntityStates.AI
{
    /// <summary>AI state on a master: <see cref="ai"/> is the master's BaseAI, <see cref="bodyInputBank"/> its body's input bank.</summary>
    public partial class BaseAIState : EntityState
    {
        public BaseAI ai => GetComponent<BaseAI>();

        public InputBankTest bodyInputBank
        {
            get
            {
                CharacterMaster master = GetComponent<CharacterMaster>();
                CharacterBody body = master ? master.GetBody() : null;
                return body ? body.GetComponent<InputBankTest>() : null;
            }
        }

        protected void AimAt(ref BaseAI.BodyInputs dest, BaseAI.Target aimTarget)
        {
            global::On.EntityStates.AI.BaseAIState.Run_AimAt(AimAtBody, this, ref dest, aimTarget);
        }

        // Aims from the body's aim origin at the target's core (or its transform when it has no body).
        private static void AimAtBody(BaseAIState self, ref BaseAI.BodyInputs dest, BaseAI.Target aimTarget)
        {
            InputBankTest bank = self.bodyInputBank;
            if (aimTarget == null || !aimTarget.gameObject || !bank)
            {
                return;
            }
            CharacterBody body = aimTarget.characterBody;
            Vector3 at = body ? body.corePosition : aimTarget.gameObject.transform.position;
            Vector3 to = at - bank.aimOrigin;
            if (to != Vector3.zero)
            {
                dest.desiredAimDirection = to.normalized;
            }
        }
    }
}

namespace EntityStates.Toolbot
{
    // Only makes the namespace exist for the plug-in's `using EntityStates.Toolbot;`.
    public static partial class NamespaceAnchor
    {
    }
}
