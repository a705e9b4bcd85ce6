/*
 * Sends a projectile's resting pose from the server to clients. Init must register the Landed
 * message before Announce is used. Announce packs the net id, position and rotation. Each client
 * looks the object up by that id and passes the pose to every IProjectileLanded component on it.
 */
using R2API.Networking;
using R2API.Networking.Interfaces;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace HelldiversMod.Survivors.Helldiver.Components
{
    // A projectile that has come to rest, sent from the server at the rest
    // POSITION and ROTATION rather than a new velocity, so it lands in one
    // place for every player
    public static class ProjectileLandedNet
    {
        public static void Init()
        {
            NetworkingAPI.RegisterMessageType<Landed>();
        }

        public static Quaternion RestRotation(GameObject projectile)
        {
            var rb = projectile.GetComponent<Rigidbody>();
            // Prefers the Rigidbody's rotation and falls back to the transform when there is no
            // body.
            return rb ? rb.rotation : projectile.transform.rotation;
        }

        public static void Announce(GameObject projectile)
        {
            // Only the server announces, and a projectile without a NetworkIdentity has no id
            // clients could look up.
            if (!NetworkServer.active || !projectile) return;
            var identity = projectile.GetComponent<NetworkIdentity>();
            if (!identity) return;

            new Landed
            {
                netId = identity.netId.Value,
                position = projectile.transform.position,
                rotation = RestRotation(projectile)
            }.Send(R2API.Networking.NetworkDestination.Clients);
        }

        public class Landed : INetMessage
        {
            public uint netId;
            public Vector3 position;
            public Quaternion rotation;

            public void Serialize(NetworkWriter w) { w.Write(netId); w.Write(position); w.Write(rotation); }
            /// <summary>
            /// The read order must match Serialize exactly: id, position, rotation.
            /// </summary>
            public void Deserialize(NetworkReader r) { netId = r.ReadUInt32(); position = r.ReadVector3(); rotation = r.ReadQuaternion(); }

            public void OnReceived()
            {
                // The pose comes from the server's own object, so a host skips its copy.
                if (NetworkServer.active) return;

                GameObject projectile = Util.FindNetworkObject(new NetworkInstanceId(netId));
                // The object may already be destroyed or not yet spawned here, in which case the
                // message is dropped.
                if (!projectile) return;

                foreach (var component in projectile.GetComponents<IProjectileLanded>())
                    component.OnLandedFromServer(position, rotation);
            }
        }
    }
}
