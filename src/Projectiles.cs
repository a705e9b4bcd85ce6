/*
 * Builds projectile prefabs from a fresh GameObject. New adds a collider, a rigidbody, networking
 * and RoR2 projectile components set up according to Flight, then clones the object into a
 * networked prefab and destroys the template. Lobbed projectiles share one cached physics material
 * and fly under gravity with a random spin; straight ones ignore gravity. GrenadeGhost lazily
 * loads a stock visual for reuse.
 */
using RoR2;
using RoR2.EntityLogic;
using RoR2.Networking;
using RoR2.Projectile;
using System;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Networking;

namespace HelldiversMod.Survivors.Helldiver
{
    internal static class Projectiles
    {
        public enum Flight { Lobbed, Straight }

        public static GameObject GrenadeGhost
        {
            get
            {
                // WaitForCompletion blocks until the asset has loaded. The result is cached, so
                // only the first access pays for the load.
                if (grenadeGhost == null) grenadeGhost = Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Commando/CommandoGrenadeGhost.prefab").WaitForCompletion();
                return grenadeGhost;
            }
        }

        public static GameObject New(string name, GameObject ghost, Flight flight, float speed, float lifetime, float radius = 0.3f)
        {
            var go = new GameObject(name);
            go.layer = LayerIndex.projectile.intVal;

            var col = go.AddComponent<SphereCollider>();
            col.radius = radius;
            if (flight == Flight.Lobbed) col.sharedMaterial = LobbedMaterial();

            var rb = go.AddComponent<Rigidbody>();
            rb.mass = 1f;
            rb.drag = 0f;
            rb.angularDrag = 0.05f;
            rb.useGravity = flight == Flight.Lobbed;
            rb.interpolation = RigidbodyInterpolation.Interpolate;
            rb.collisionDetectionMode = flight == Flight.Lobbed ? CollisionDetectionMode.Continuous : CollisionDetectionMode.ContinuousSpeculative;

            var ni = go.AddComponent<NetworkIdentity>();
            ni.localPlayerAuthority = true;

            var pc = go.AddComponent<ProjectileController>();
            pc.ghostPrefab = ghost;
            pc.procCoefficient = 1f;
            pc.allowPrediction = false;

            var pnt = go.AddComponent<ProjectileNetworkTransform>();
            // Sends the position 30 times per second, about every 0.033 seconds.
            pnt.positionTransmitInterval = 1f / 30f;
            pnt.interpolationFactor = 1f;

            go.AddComponent<TeamFilter>();
            go.AddComponent<ProjectileDamage>();

            var simple = go.AddComponent<ProjectileSimple>();
            simple.desiredForwardSpeed = speed;
            simple.lifetime = lifetime;

            if (flight == Flight.Lobbed)
            {
                var spin = go.AddComponent<ApplyTorqueOnStart>();
                spin.localTorque = new Vector3(300f, 300f, 300f);
                spin.randomize = true;
            }

            // Passing true registers the clone for networking. The scene template is destroyed so
            // that only the prefab remains.
            var prefab = R2API.PrefabAPI.InstantiateClone(go, name, true);
            UnityEngine.Object.Destroy(go);
            return prefab;
        }

        private static PhysicMaterial LobbedMaterial()
        {
            // Created once and shared by every lobbed projectile. Friction and bounce are averaged
            // with the surface hit, so against a floor with zero bounciness the effective
            // bounciness is 0.25.
            if (lobbedMaterial == null) lobbedMaterial = new PhysicMaterial("HelldiversLobbed")
            {
                dynamicFriction = 100f, staticFriction = 100f, bounciness = 0.5f,
                frictionCombine = PhysicMaterialCombine.Average, bounceCombine = PhysicMaterialCombine.Average,
            };
            return lobbedMaterial;
        }

        private static PhysicMaterial lobbedMaterial;
        private static GameObject grenadeGhost;
    }
}
