/*
 * Builds a replacement survivor drop pod and runs its landing. GetPrefab clones the game's
 * survivor pod once, hides its meshes, removes its spawn behaviours and puts the bundled hellpod
 * model under the armature base. It also adds a landing collider, a black disc platform at the
 * seat, and a disabled HelldiverPodMarker. The pod's Main state machine starts in HellpodDescent
 * and moves to HellpodLanded, which switches to HellpodRelease on an exit request. HellpodImpact
 * starts levelling the model when the ground-impact animation event fires, and HellpodLanded ends
 * it.
 */
using EntityStates;
using HelldiversMod.Modules;
using HelldiversMod.Survivors.Helldiver.SkillStates;
using R2API;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace HelldiversMod.Survivors.Helldiver.Components
{
    public static class HellpodDrop
    {
        private const string PrefabPath = "assets/helldiverassets/helldiverbundle/props/hellpod.prefab";

        private static GameObject prefab;

        /// <summary>
        /// The first call builds and caches the prefab, and later calls return that same object.
        /// Every Find and GetComponent below needs the named child or component to exist.
        /// </summary>
        public static GameObject GetPrefab()
        {
            if (prefab) return prefab;

            GameObject vanilla = RoR2.LegacyResourcesAPI.Load<GameObject>("Prefabs/NetworkedObjects/SurvivorPod");
            GameObject pod = Asset.LoadAssetBundle("helldiverbundle").LoadAsset<GameObject>(PrefabPath);

            // The true argument registers the clone as a networked prefab.
            prefab = PrefabAPI.InstantiateClone(vanilla, "HelldiverPod", true);

            Transform podBase = prefab.transform.Find("Base/mdlEscapePod/EscapePodArmature/Base");

            podBase.Find("EscapePodMesh").gameObject.SetActive(false);
            podBase.Find("Door/EscapePodDoorMesh").gameObject.SetActive(false);
            podBase.Find("ReleaseExhaustFX/Door,Physics").gameObject.SetActive(false);

            VehicleSeat seat = prefab.GetComponent<VehicleSeat>();
            Transform anchor = seat.seatPosition;

            // Passing true also reaches inactive children, so every such behaviour is removed.
            foreach (InstantiatePrefabBehavior each in prefab.GetComponentsInChildren<InstantiatePrefabBehavior>(true))
            {
                Object.DestroyImmediate(each);
            }

            // The original hull collider is turned off, and the BoxCollider added below takes its
            // place.
            Collider hull = podBase.GetComponent<Collider>();
            if (hull) hull.enabled = false;

            // As a child of podBase, the model follows the armature's animation.
            GameObject model = Object.Instantiate(pod, podBase);
            model.name = "HellpodModel";
            model.transform.localPosition = podOffset;
            model.transform.localRotation = Quaternion.Euler(podEuler);
            model.transform.localScale = Vector3.one * podScale;

            ChildLocator podLocator = model.GetComponent<ChildLocator>();
            SkinnedMeshRenderer lidRenderer = podLocator.FindChildComponent<SkinnedMeshRenderer>("Lid");
            SkinnedMeshRenderer hullRenderer = podLocator.FindChildComponent<SkinnedMeshRenderer>("Hull");

            foreach (SkinnedMeshRenderer renderer in model.GetComponentsInChildren<SkinnedMeshRenderer>(true))
            {
                // sharedMaterials returns a copy of the array, so the edited array is assigned
                // back afterward.
                Material[] materials = renderer.sharedMaterials;
                for (int i = 0; i < materials.Length; i++)
                {
                    if (!materials[i]) continue;

                    materials[i] = Materials.SetHopooMaterial(materials[i]);
                    materials[i].SetColor("_Color", Color.white);
                    materials[i].SetFloat("_SpecularStrength", 0.1f);
                    materials[i].SetFloat("_SpecularExponent", 8f);
                }
                renderer.sharedMaterials = materials;
            }

            // The box is sized from the hull mesh's local bounds and put on the world layer.
            BoxCollider landing = hullRenderer.rootBone.gameObject.AddComponent<BoxCollider>();
            Bounds bounds = hullRenderer.localBounds;
            landing.center = bounds.center;
            landing.size = bounds.size;
            hullRenderer.rootBone.gameObject.layer = LayerIndex.world.intVal;

            // The primitive's collider is removed so the platform is only visible. Its diameter is
            // 2 × 0.3 × 2.63 ≈ 1.58.
            GameObject platform = GameObject.CreatePrimitive(PrimitiveType.Cylinder);
            platform.name = "HellpodPlatform";
            Object.DestroyImmediate(platform.GetComponent<Collider>());
            platform.transform.SetParent(anchor, false);
            platform.transform.localPosition = new Vector3(0f, -1f, 0f);
            platform.transform.localScale = new Vector3(2f * platformRadius * podScale, 0.02f, 2f * platformRadius * podScale);

            Material mat = new Material(hullRenderer.sharedMaterial);
            mat.SetTexture("_MainTex", null);
            mat.SetTexture("_NormalTex", null);
            mat.SetColor("_Color", Color.black);
            mat.SetFloat("_SpecularStrength", 0f);
            platform.GetComponent<Renderer>().sharedMaterial = mat;

            // Kept disabled so that LateUpdate does not level the model until BeginLevel.
            HelldiverPodMarker marker = prefab.AddComponent<HelldiverPodMarker>();
            marker.enabled = false;
            marker.model = model.transform;
            marker.seat = anchor;
            marker.platform = platform.transform;
            marker.lid = lidRenderer;
            marker.hatchMat = new Material(lidRenderer.sharedMaterial);
            // In Unity's CullMode, 0 is Off.
            marker.hatchMat.SetInt("_Cull", 0);

            // The passenger stays visible, enters HellpodSalute, and exits at the seat anchor
            // rather than being dropped to the ground.
            seat.hidePassenger = false;
            seat.passengerState = new SerializableEntityStateType(typeof(HellpodSalute));
            seat.exitPosition = anchor;
            seat.ejectPassengerToGround = false;

            // At build time the state machine is not in HellpodRelease, so the seat is placed at
            // SeatRest.
            marker.ApplyLayout();

            EntityStateMachine main = EntityStateMachine.FindByCustomName(prefab, "Main");
            main.initialStateType = new SerializableEntityStateType(typeof(HellpodDescent));

            Transform landed = prefab.transform.Find("Base/mdlEscapePod");
            // This component receives the CreatePrefab animation events on the landed model
            // object.
            landed.gameObject.AddComponent<HellpodImpact>().marker = marker;

            return prefab;
        }

        public static readonly Vector3 podOffset = new Vector3(0f, -2.33f, 0f);
        public static readonly Vector3 podEuler = new Vector3(0f, 0f, 0f);

        /// <summary>
        /// Used both when building the prefab and in ApplyLayout, so the two stay in step.
        /// </summary>
        public const float podScale = 2.63f;

        // Table top up to the lip.
        public const float lipHeight = 0.9f;

        /// <summary>
        /// SeatRest is 3.267 − 2.2 = 1.067 along the model's up axis.
        /// </summary>
        public const float liftHeight = 2.2f;
        public const float liftTime = 2.4f;
        public const float holdTime = 0.5f;

        public const float hatchKick = 16f;

        public const float hatchSpin = 8f;

        public const float platformRadius = 0.3f;
        public const float platformDrop = 0.9f;
        public const float platformSink = 0.1f;
    }

    public class HelldiverPodMarker : MonoBehaviour
    {
        public Transform model;
        public Transform seat;
        public Transform platform;
        public SkinnedMeshRenderer lid;
        public Material hatchMat;

        /// <summary>
        /// The local rotation saved by EndLevel, which ApplyLayout reuses in place of podEuler
        /// after landing.
        /// </summary>
        private Quaternion levelLocal;
        private bool levelled;

        /// <summary>
        /// Heights are measured from the model origin along model.up.
        /// </summary>
        public float SeatEnd => 3.267f;
        public float SeatRest => SeatEnd - HellpodDrop.liftHeight;

        internal void ApplyLayout()
        {
            if (model)
            {
                model.localPosition = HellpodDrop.podOffset;
                model.localRotation = levelled ? levelLocal : Quaternion.Euler(HellpodDrop.podEuler);
                model.localScale = Vector3.one * HellpodDrop.podScale;
            }

            EntityStateMachine self = GetComponent<EntityStateMachine>();
            // While the pod is in HellpodRelease, the seat height is left where it is.
            if (!self || !(self.state is HellpodRelease))
            {
                PlaceSeat(SeatRest);
            }

            if (platform)
            {
                platform.localScale = new Vector3(2f * HellpodDrop.platformRadius * HellpodDrop.podScale, 0.02f, 2f * HellpodDrop.platformRadius * HellpodDrop.podScale);
                platform.localPosition = new Vector3(0f, -1f, 0f);
            }
        }

        public void PlaceSeat(float height)
        {
            if (!seat || !model) return;

            // Uses model.up so the seat follows any tilt of the model.
            seat.position = model.position + model.up * height;
            seat.rotation = model.rotation;
        }

        /// <summary>
        /// Keeps the model's heading but removes pitch and roll; a nearly vertical forward vector
        /// falls back to world forward.
        /// </summary>
        private void Level()
        {
            Vector3 facing = Vector3.ProjectOnPlane(model.forward, Vector3.up);
            if (facing.sqrMagnitude < 0.001f) facing = Vector3.forward;
            model.rotation = Quaternion.LookRotation(facing, Vector3.up);
        }

        public void BeginLevel()
        {
            if (!model) return;

            Level();
            // Enabling the marker lets LateUpdate level the model every frame, after animation.
            enabled = true;
        }

        /// <summary>
        /// Saves the levelled pose, stops the per-frame levelling and puts the seat back at rest
        /// height.
        /// </summary>
        public void EndLevel()
        {
            if (!model) return;

            Level();
            levelLocal = model.localRotation;
            levelled = true;

            enabled = false;
            PlaceSeat(SeatRest);
        }

        private void LateUpdate()
        {
            if (!model) return;

            Level();
        }
    }

    public class HellpodImpact : MonoBehaviour
    {
        public HelldiverPodMarker marker;

        public void CreatePrefab(AnimationEvent animationEvent)
        {
            Object obj = animationEvent.objectReferenceParameter;
            // Only the PodGroundImpact event object starts levelling, and marker must be set.
            if (obj != null && obj.name == "PodGroundImpact") marker.BeginLevel();
        }
    }

    public class HellpodDescent : EntityStates.SurvivorPod.Descent
    {
        public override void OnEnter()
        {
            base.OnEnter();
            HellpodMusic.Begin(outer.GetComponent<HelldiverPodMarker>());
        }

        /// <summary>
        /// Goes to HellpodLanded instead of the base pod's next state.
        /// </summary>
        public override void TransitionIntoNextState() => outer.SetNextState(new HellpodLanded());
    }

    public class HellpodLanded : EntityStates.SurvivorPod.SurvivorPodBaseState
    {
        private static readonly int IdleStateHash = Animator.StringToHash("Idle");

        public override void OnEnter()
        {
            base.OnEnter();
            PlayAnimation("Base", IdleStateHash);

            Util.PlaySound("Play_UI_podSteamLoop", gameObject);
            // The server exit request goes to this state until OnExit removes the callback.
            vehicleSeat.handleVehicleExitRequestServer.AddCallback(HandleVehicleExitRequest);

            outer.GetComponent<HelldiverPodMarker>().EndLevel();
        }

        public override void FixedUpdate()
        {
            // fixedAge is still 0 on the first tick because base.FixedUpdate advances it
            // afterward, so exit is allowed only from the second tick.
            if (fixedAge > 0f) survivorPodController.exitAllowed = true;
            base.FixedUpdate();
        }

        private void HandleVehicleExitRequest(GameObject passenger, ref bool? result)
        {
            // Blocks further exits, moves to HellpodRelease and accepts this request by setting
            // result to true.
            survivorPodController.exitAllowed = false;
            outer.SetNextState(new HellpodRelease());
            result = true;
        }

        public override void OnExit()
        {
            vehicleSeat.handleVehicleExitRequestServer.RemoveCallback(HandleVehicleExitRequest);
            survivorPodController.exitAllowed = false;
            Util.PlaySound("Stop_UI_podSteamLoop", gameObject);
            base.OnExit();
        }
    }
}
