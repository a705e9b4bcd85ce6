/*
 * Runs the pod's release state: on entry it opens the door, throws the lid off as loose debris,
 * raises the music and lets a saluting passenger finish the salute. Each physics tick it then
 * lifts the seat from its rest height to its end height. On the server only, it ejects the
 * passenger at 2.9 s and moves to ReleaseFinished once the seat is empty. The HelldiverPodMarker
 * on the same object supplies the seat heights, lid, hatch material and seat placement, so it must
 * be present.
 */
using EntityStates;
using EntityStates.SurvivorPod;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace HelldiversMod.Survivors.Helldiver.Components {
    public class HellpodRelease : SurvivorPodBaseState {
        private static readonly int IdleToReleaseStateHash = Animator.StringToHash("IdleToRelease");

        private HelldiverPodMarker marker;
        private float startY;
        private float endY;
        private bool ejected;

        public override void OnEnter() {
            base.OnEnter();

            marker = outer.GetComponent<HelldiverPodMarker>();

            PlayAnimation("Base", IdleToReleaseStateHash);
            Util.PlaySound("Play_UI_podBlastDoorOpen", gameObject);

            startY = marker.SeatRest;
            endY = marker.SeatEnd;
            // Sets the seat to its rest height at once so the first frame matches the start of the
            // lift in FixedUpdate.
            marker.PlaceSeat(startY);

            PopHatch();
            // The music driver sits on the pod model, a child object, so it is searched for in
            // children.
            HellpodMusic.PodMusicDriver music = outer.GetComponentInChildren<HellpodMusic.PodMusicDriver>();
            if (music != null) music.Open();

            CharacterBody passenger = vehicleSeat != null ? vehicleSeat.currentPassengerBody : null;
            EntityStateMachine bodyMachine = passenger != null ? EntityStateMachine.FindByCustomName(passenger.gameObject, "Body") : null;
            // Salute is only triggered if the passenger's Body machine is still in HellpodSalute.
            if (bodyMachine != null && bodyMachine.state is SkillStates.HellpodSalute salute) {
                salute.Salute();
            }
        }

        private void PopHatch() {
            if (marker.lid == null) return;

            SkinnedMeshRenderer lid = marker.lid;

            // The skinned lid is baked into a plain mesh so a separate physics object can fly off
            // while the real lid is hidden.
            GameObject hatch = new GameObject("HellpodHatch") {
                layer = LayerIndex.debris.intVal,
                transform = { position = lid.transform.position, rotation = lid.transform.rotation, localScale = lid.transform.lossyScale }
            };
            Mesh mesh = new Mesh();
            lid.BakeMesh(mesh);
            hatch.AddComponent<MeshFilter>().sharedMesh = mesh;
            hatch.AddComponent<MeshRenderer>().sharedMaterial = marker.hatchMat;
            // The box is fitted to the baked mesh's local bounds.
            BoxCollider collider = hatch.AddComponent<BoxCollider>();
            collider.center = mesh.bounds.center;
            collider.size = mesh.bounds.size;
            Rigidbody rb = hatch.AddComponent<Rigidbody>();
            rb.mass = 20f;

            NetworkIdentity net = outer.GetComponent<NetworkIdentity>();
            // Seeding from the network id means every client with the same pod computes the same
            // throw angle; with no NetworkIdentity the seed falls back to 1.
            ulong seed = net != null ? net.netId.Value : 1UL;
            float a = new Xoroshiro128Plus(seed).nextNormalizedFloat * Mathf.PI * 2f;
            Vector3 outward = new Vector3(Mathf.Cos(a), 0f, Mathf.Sin(a));
            // The direction leans mostly upward (1.2 up against 0.6 sideways) and is normalized
            // before scaling, so launch speed is always 16.
            rb.velocity = (Vector3.up * 1.2f + outward * 0.6f).normalized * 16f;
            rb.angularVelocity = (outward + Vector3.up * 0.3f).normalized * 8f;

            lid.enabled = false;
            // The debris copy and its baked mesh clean themselves up after 8 seconds.
            Object.Destroy(hatch, 8f);
            Object.Destroy(mesh, 8f);
        }

        private const float ejectTime = 2.9f;

        public override void FixedUpdate() {
            base.FixedUpdate();

            // The seat finishes rising 0.5 s before ejection (over 2.4 s), and smoothstep eases
            // both ends: at 1.2 s t is 0.5 and the seat is halfway. The 0.05 floor keeps the
            // divisor positive if ejectTime is lowered.
            float t = Mathf.Clamp01(fixedAge / Mathf.Max(0.05f, ejectTime - 0.5f));
            t = t * t * (3f - 2f * t);
            marker.PlaceSeat(Mathf.Lerp(startY, endY, t));

            // The seat animation above runs on every client; ejection and the state change are for
            // the server only.
            if (!NetworkServer.active || vehicleSeat == null) return;

            if (!ejected && fixedAge >= ejectTime) {
                ejected = true;
                if (vehicleSeat.currentPassengerBody != null) vehicleSeat.EjectPassenger(vehicleSeat.currentPassengerBody.gameObject);
            }

            // The state only advances once the seat actually reports no passenger, which may be
            // later than the eject call.
            if (ejected && vehicleSeat.currentPassengerBody == null) {
                outer.SetNextState(new ReleaseFinished());
            }
        }
    }
}
