using System.Collections.Generic;
using RoR2;
using UnityEngine;

namespace HelldiversMod.Survivors.Helldiver.Components
{
    // An over-the-shoulder camera for the diver, with a narrower field of view and a
    // shorter fade distance on the rig that follows them.
    public class ShoulderCamera : MonoBehaviour
    {
        public static Vector3 offset = new Vector3(1.73f, -1.43f, -4.14f);

        public const float fovAdd = -12.7f;
        public const float pivotRise = -0.05f;
        public const float blend = 0.25f;

        // The fade distances set on the camera rig while the shoulder view is on.
        public const float fadeStart = 0.5f;
        public const float fadeEnd = 1.4f;

        static bool wanted;
        static bool listening;

        /// <summary>
        /// The camera-target handler is added on the first call only. A repeated call with the same
        /// value changes nothing.
        /// </summary>
        public static void Set(bool on)
        {
            if (!listening)
            {
                listening = true;
                CameraRigController.onCameraTargetChanged += OnCameraTarget;
            }

            if (wanted == on) return;

            wanted = on;
            // Walks backwards so that entries leaving the list during Refresh are not skipped.
            for (int i = live.Count - 1; i >= 0; i--)
                live[i].Refresh();
        }

        CameraTargetParams ctp;
        CameraTargetParams.CameraParamsOverrideHandle handle;
        /// <summary>
        /// Prevents the override from being added twice, or removed when it was never added.
        /// </summary>
        bool applied;   // what has actually been handed to the camera, against what is wanted

        // The rig whose fade distances were changed, and what they were before.
        CameraRigController fadedRig;
        float rigStart, rigEnd;

        void Awake()
        {
            ctp = GetComponent<CameraTargetParams>();
        }

        void Start()
        {
            // Runs after Awake has found ctp, so a diver that spawns later picks up the current
            // wanted state.
            live.Add(this);
            Refresh();
        }

        void OnDestroy()
        {
            live.Remove(this);

            // only taken off if it was put on
            if (applied && ctp != null) Remove();
        }

        // Put on or taken off to match what is wanted.
        void Refresh()
        {
            if (ctp == null) return;

            if (wanted && !applied) Apply();
            else if (!wanted && applied) Remove();
        }

        void Apply()
        {
            ctp.CalcParams(out var cp);

            float fov = cp.fov.value;
            float pivot = cp.pivotVerticalOffset.value;

            // A field of view below 1 degree is treated as unresolved.
            if (fov < 1f) fov = 60f; // nothing resolved, so take the game's own default

            var o = new CharacterCameraParamsData
            {
                idealLocalCameraPos = offset,
                fov = fov + fovAdd,
                pivotVerticalOffset = pivot + pivotRise,
            };

            // For example, a 60 degree view becomes 47.3 degrees.
            handle = ctp.AddParamsOverride(new CameraTargetParams.CameraParamsOverrideRequest
            {
                cameraParamsData = o,
                priority = -1f, // under anything else already overriding this body
            }, blend);

            applied = true;

            // The fade is applied now only to a rig already following this body. Other rigs get it
            // through OnCameraTarget.
            foreach (var rig in CameraRigController.readOnlyInstancesList)
                if (rig.target == gameObject)
                {
                    Tighten(rig);
                    return;
                }
        }

        void Remove()
        {
            handle = ctp.RemoveParamsOverride(handle, blend);
            applied = false;

            // The fade is restored at once, while the override blends out over blend seconds.
            Loosen();
        }

        // When a rig changes target, the old target's fade is restored and the new one's applied.
        static void OnCameraTarget(CameraRigController rig, GameObject target)
        {
            // Walks backwards, as in Set.
            for (int i = live.Count - 1; i >= 0; i--)
                if (live[i].fadedRig == rig && live[i].gameObject != target)
                    live[i].Loosen();

            var next = target != null ? target.GetComponent<ShoulderCamera>() : null;

            // Only a body with the override on gets the tighter fade.
            if (next != null && next.applied) next.Tighten(rig);
        }

        void Tighten(CameraRigController rig)
        {
            // Tightening the same rig again would store the tightened values as the originals.
            if (rig == fadedRig) return;

            // Any rig changed earlier is restored first, so each body alters at most one rig.
            Loosen();

            fadedRig = rig;
            rigStart = rig.fadeStartDistance;
            rigEnd = rig.fadeEndDistance;

            rig.fadeStartDistance = fadeStart;
            rig.fadeEndDistance = fadeEnd;
        }

        void Loosen()
        {
            if (fadedRig != null)
            {
                fadedRig.fadeStartDistance = rigStart;
                fadedRig.fadeEndDistance = rigEnd;
            }

            // Cleared so that a second Loosen does nothing.
            fadedRig = null;
        }

        static readonly List<ShoulderCamera> live = new List<ShoulderCamera>();
    }
}
