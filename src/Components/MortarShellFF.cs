/*
 * Turns a mortar shell's impact into one 12 m sweet-spot blast, using the projectile's own damage
 * and team, through TrueDemocracy.AllyBlast.
 */
using EntityStates;
using RoR2;
using RoR2.Projectile;
using RoR2.Skills;
using UnityEngine;
using UnityEngine.Networking;

namespace HelldiversMod.Survivors.Helldiver.Components
{
    // Mortar impact: a blast that can also reach allies, through TrueDemocracy's ally blast.
    public class MortarShellFF : MonoBehaviour, IProjectileImpactBehavior
    {
        public float radius = 12f;
        private bool fired;

        public void OnProjectileImpact(ProjectileImpactInfo impactInfo)
        {
            // Runs on the server only, and once per shell even if several impacts are reported.
            if (fired || !NetworkServer.active) return;
            fired = true;

            var damage = GetComponent<ProjectileDamage>().damage;
            var team = GetComponent<TeamFilter>().teamIndex;
            TrueDemocracy.AllyBlast(gameObject, team, impactInfo.estimatedPointOfImpact, radius, damage,
                BlastAttack.FalloffModel.SweetSpot, 800f, Vector3.zero, DamageTypeCombo.GenericSecondary, DamageColorIndex.Bleed);
        }
    }
}
