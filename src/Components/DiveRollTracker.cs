/*
 * Limits the dive roll to one use per airborne stretch while TrueDemocracy is active. The tracker
 * clears its flag whenever the motor reports landing on the authority. The skill def caches the
 * tracker from the slot's object when the skill is assigned, and gates both CanExecute and IsReady
 * on it.
 */
using RoR2;
using RoR2.Skills;
using UnityEngine;

namespace HelldiversMod.Survivors.Helldiver.Components
{
    //one dive per airborne stretch, touching down clears it
    public class DiveRollTracker : MonoBehaviour
    {
        public bool airDiveUsed;

        private CharacterMotor motor;

        private void Awake()
        {
            motor = GetComponent<CharacterMotor>();
        }

        private void OnEnable()
        {
            // Awake has cached the motor before this runs. Subscribing here and unsubscribing in
            // OnDisable keeps a disabled tracker unhooked.
            if (motor) motor.onHitGroundAuthority += OnLanded;
        }

        private void OnDisable()
        {
            if (motor) motor.onHitGroundAuthority -= OnLanded;
        }

        private void OnLanded(ref CharacterMotor.HitGroundInfo info)
        {
            airDiveUsed = false;
        }

        public bool CanDive()
        {
            // Allowed with no motor, while grounded, or while the air dive is still unspent.
            return motor == null || motor.isGrounded || !airDiveUsed;
        }
    }

    //the dive limit only applies while TrueDemocracy is active
    public class DiveRollSkillDef : SkillDef
    {
        private class InstanceData : BaseSkillInstanceData
        {
            public DiveRollTracker tracker;
        }

        public override BaseSkillInstanceData OnAssigned(GenericSkill skillSlot)
        {
            return new InstanceData { tracker = skillSlot.GetComponent<DiveRollTracker>() };
        }

        private static bool Allowed(GenericSkill slot)
        {
            if (!TrueDemocracy.Active) return true;
            DiveRollTracker tracker = (slot.skillInstanceData as InstanceData)?.tracker;
            // A slot without a tracker is never limited.
            return tracker == null || tracker.CanDive();
        }

        public override bool CanExecute(GenericSkill skillSlot)
        {
            return Allowed(skillSlot) && base.CanExecute(skillSlot);
        }

        public override bool IsReady(GenericSkill skillSlot)
        {
            // Gating IsReady as well makes the skill show as not ready, not just refuse to fire.
            return Allowed(skillSlot) && base.IsReady(skillSlot);
        }
    }
}
