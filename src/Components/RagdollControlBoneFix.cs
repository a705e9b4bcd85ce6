using RoR2;
using UnityEngine;

namespace HelldiversMod.Survivors.Helldiver.Components
{
    // When the ragdoll starts, each foot (and its toe control) is reparented
    // onto its calf, so it follows the ragdolled leg instead of the IK bones
    public static class RagdollControlBoneFix
    {
        private struct Leg
        {
            public Transform foot;
            public Transform calf;
            public Transform toes;
        }

        public static void Init()
        {
            On.RoR2.RagdollController.BeginRagdoll += (orig, self, force) =>
            {
                var armature = self.transform.Find("HelldiverArmature");
                if (armature == null)
                {
                    // Bodies without this armature run the unmodified ragdoll.
                    orig(self, force);
                    return;
                }

                // The bones are looked up before orig runs, while the hierarchy is still in its
                // animated layout.
                var left = Find(armature, "L");
                var right = Find(armature, "R");

                // Reparenting happens only after the ragdoll begins, so the original ragdoll setup
                // sees the usual hierarchy.
                orig(self, force);

                Attach(left, "L");
                Attach(right, "R");

                // Bone-driven bounds can leave the mesh when the legs flail, so it is set to keep
                // updating offscreen instead of being culled.
                foreach (var smr in self.GetComponentsInChildren<SkinnedMeshRenderer>(true))
                    smr.updateWhenOffscreen = true;
            };
        }

        private static Leg Find(Transform armature, string side)
        {
            return new Leg
            {
                foot = armature.Find($"Root/Core/ToeControl.{side}/ToePivot.{side}/IKLeg.{side}/Foot.{side}"),
                calf = armature.Find($"Root/hip/Pelvis/Pelvis.{side}/Thigh.{side}/Calf.{side}"),
                toes = armature.Find($"Root/Core/ToeControl.{side}")
            };
        }

        private static void Attach(Leg leg, string side)
        {
            // Missing bones skip that leg entirely; missing toes alone still move the foot.
            if (leg.foot == null || leg.calf == null) return;

            // keep world positions on the relink
            leg.foot.SetParent(leg.calf, true);
            if (leg.toes != null) leg.toes.SetParent(leg.foot, true);

            // then seat the foot on the end of the calf
            var end = leg.calf.Find($"Calf.{side}_end");
            // Without an end bone, the foot keeps the world position it had when it was relinked.
            if (end != null) leg.foot.localPosition = end.localPosition;
        }
    }
}
