/*
 * Builds the Helldiver's AI master from the body prefab and gives it four skill drivers: a utility
 * dive within 8 m, a secondary grenade at 10 to 35 m with line of sight, primary fire up to 50 m,
 * and a chase that uses no skill at any distance. Because the first driver whose conditions hold
 * is the one used, an enemy 5 m away while the utility recharges skips the dive and the grenade
 * (below 10 m) and gets shot, and an enemy 60 m away falls through to the chase.
 */
using HelldiversMod.Modules;
using RoR2;
using RoR2.CharacterAI;
using UnityEngine;

namespace HelldiversMod.Survivors.Helldiver
{
    /// <summary>
    /// The master that lets the game spawn the Helldiver as an AI (e.g. as a monster or through
    /// items that copy survivors). Drivers are tried in the order added.
    /// </summary>
    public static class HelldiversAI
    {
        public static void Init(GameObject bodyPrefab, string masterName)
        {
            GameObject master = Prefabs.CreateBlankMasterPrefab(bodyPrefab, masterName);

            // Dive away from enemies that get too close.
            AISkillDriver dive = master.AddComponent<AISkillDriver>();
            dive.customName = "DiveAway";
            dive.skillSlot = SkillSlot.Utility;
            // While the utility is recharging this driver is passed over, so a close enemy falls
            // to the drivers below.
            dive.requireSkillReady = true;
            dive.minDistance = 0f;
            dive.maxDistance = 8f;
            // No line of sight is needed, so the dive can start against an enemy behind cover.
            dive.selectionRequiresTargetLoS = false;
            dive.activationRequiresTargetLoS = false;
            dive.activationRequiresAimConfirmation = false;
            dive.movementType = AISkillDriver.MovementType.StrafeMovetarget;
            dive.moveTargetType = AISkillDriver.TargetType.CurrentEnemy;
            dive.aimType = AISkillDriver.AimType.MoveDirection;
            dive.shouldSprint = true;

            // Grenades at mid range.
            AISkillDriver grenade = master.AddComponent<AISkillDriver>();
            grenade.customName = "ThrowGrenade";
            grenade.skillSlot = SkillSlot.Secondary;
            grenade.requireSkillReady = true;
            // Between 8 and 10 m neither the dive nor the grenade applies, so the primary takes
            // over there.
            grenade.minDistance = 10f;
            grenade.maxDistance = 35f;
            grenade.selectionRequiresTargetLoS = true;
            grenade.activationRequiresTargetLoS = true;
            grenade.activationRequiresAimConfirmation = true;
            grenade.movementType = AISkillDriver.MovementType.StrafeMovetarget;
            grenade.moveTargetType = AISkillDriver.TargetType.CurrentEnemy;
            grenade.aimType = AISkillDriver.AimType.AtCurrentEnemy;

            // Shoot while strafing in range.
            AISkillDriver shoot = master.AddComponent<AISkillDriver>();
            shoot.customName = "Shoot";
            shoot.skillSlot = SkillSlot.Primary;
            // Chosen whether or not the primary is ready, so an enemy within 50 m and in sight
            // gets this driver rather than the chase.
            shoot.requireSkillReady = false;
            shoot.minDistance = 0f;
            shoot.maxDistance = 50f;
            shoot.selectionRequiresTargetLoS = true;
            shoot.activationRequiresTargetLoS = true;
            shoot.activationRequiresAimConfirmation = true;
            shoot.movementType = AISkillDriver.MovementType.StrafeMovetarget;
            shoot.moveTargetType = AISkillDriver.TargetType.CurrentEnemy;
            shoot.aimType = AISkillDriver.AimType.AtCurrentEnemy;

            // Otherwise close in.
            AISkillDriver chase = master.AddComponent<AISkillDriver>();
            chase.customName = "Chase";
            // No skill slot: this driver only moves.
            chase.skillSlot = SkillSlot.None;
            chase.requireSkillReady = false;
            chase.minDistance = 0f;
            // An infinite range matches every distance, catching each case the drivers above
            // reject.
            chase.maxDistance = float.PositiveInfinity;
            chase.selectionRequiresTargetLoS = false;
            chase.activationRequiresTargetLoS = false;
            chase.activationRequiresAimConfirmation = false;
            chase.movementType = AISkillDriver.MovementType.ChaseMoveTarget;
            chase.moveTargetType = AISkillDriver.TargetType.CurrentEnemy;
            chase.aimType = AISkillDriver.AimType.AtMoveTarget;
            chase.shouldSprint = true;
        }
    }
}
