/*
 * Thrown stun projectile. On the server, its first touch with world or default-layer geometry
 * settles it and announces the landing; clients settle when OnLandedFromServer is called. Settling
 * freezes the rigidbody and turns on the BuffWard and the smoke effect. The server then stuns once
 * every CharacterBody of another team within radius. The landed flag stops either path from
 * running twice.
 */
using System.Collections.ObjectModel;
using RoR2;
using RoR2.Projectile;
using UnityEngine;
using UnityEngine.Networking;

namespace HelldiversMod.Survivors.Helldiver.Components
{
    public class StunZone : MonoBehaviour, IProjectileLanded
    {
        public float radius = 18f;
        public float stunDuration = 4f;

        private TeamFilter teamFilter;
        private Rigidbody rigidbody;
        private bool landed;
        private ElectricSmokeFX fx;

        private void Awake()
        {
            teamFilter = GetComponent<TeamFilter>();
            rigidbody = GetComponent<Rigidbody>();
            fx = gameObject.AddComponent<ElectricSmokeFX>();
            // The smoke radius is 80% of radius as it stands during Awake; a later change to
            // radius does not resize it.
            fx.radius = radius * 0.8f;
        }

        private void OnCollisionEnter(Collision collision)
        {
            if (landed) return;
            if (!NetworkServer.active) return;
            int layer = collision.gameObject.layer;
            // Only world or default-layer contacts count, so hitting bodies or other colliders
            // does not land it.
            if (layer != LayerIndex.world.intVal && layer != LayerIndex.defaultLayer.intVal)
                return;
            Settle();

            ProjectileLandedNet.Announce(gameObject);
            EffectManager.SimpleSoundEffect(
                HelldiversAssets.stunBurstSound.index, transform.position, true);

            ProjectileController pc = GetComponent<ProjectileController>();
            // The stun is applied once, at landing, with the projectile's owner (or null) passed
            // to StunsBy.
            ServiceRecord.StunsBy(pc != null ? pc.owner : null, () => ForEachEnemy(
                body => SetStateOnHurt.SetStunOnObject(body.gameObject, stunDuration)));
        }

        public void OnLandedFromServer(Vector3 position, Quaternion rotation)
        {
            if (landed) return;
            transform.position = position;
            Settle();
        }

        private void Settle()
        {
            landed = true;
            if (rigidbody != null)
            {
                rigidbody.velocity = Vector3.zero;
                rigidbody.angularVelocity = Vector3.zero;
                rigidbody.isKinematic = true;
            }

            // The BuffWard is switched on only here, so it has no effect while the projectile is
            // in flight.
            GetComponent<BuffWard>().enabled = true;
            if (fx != null) fx.Begin();
        }

        private void ForEachEnemy(System.Action<CharacterBody> act)
        {
            TeamIndex owner = teamFilter != null ? teamFilter.teamIndex : TeamIndex.None;
            // Scans team indices 0-5 except the zone's own. With no TeamFilter, owner is None and
            // every scanned team is affected.
            for (int t = 0; t < 6; t++)
            {
                TeamIndex team = (TeamIndex)t;
                if (team == owner) continue;
                ReadOnlyCollection<TeamComponent> members = TeamComponent.GetTeamMembers(team);
                foreach (TeamComponent comp in members)
                {
                    if (comp == null) continue;
                    // Distance is measured in 3D, so the check covers a sphere, not a flat circle.
                    if (Vector3.Distance(comp.transform.position, transform.position) > radius)
                        continue;
                    CharacterBody body = comp.GetComponent<CharacterBody>();
                    if (body == null) continue;
                    act(body);
                }
            }
        }
    }
}
