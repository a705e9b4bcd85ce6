// Stand-in for RoR2BepInExPack's game asset path constants: only the constants src uses; each value is the Addressables path its name spells. Not the pack's code.
namespace RoR2BepInExPack
{
    public static partial class GameAssetPathsBetter
    {
        public static partial class RoR2_Base_Common
        {
            public const string bdCloak_asset = "RoR2/Base/Common/bdCloak.asset";
            public const string bdSlow80_asset = "RoR2/Base/Common/bdSlow80.asset";
        }

        public static partial class RoR2_Base_Common_VFX
        {
            public const string matTracer_mat = "RoR2/Base/Common/VFX/matTracer.mat";
        }

        public static partial class RoR2_Base_Engi
        {
            public const string BubbleShieldEndEffect_prefab = "RoR2/Base/Engi/BubbleShieldEndEffect.prefab";
            public const string EngiBubbleShield_prefab = "RoR2/Base/Engi/EngiBubbleShield.prefab";
        }

        public static partial class RoR2_Base_UI
        {
            public const string NakedButton_prefab = "RoR2/Base/UI/NakedButton.prefab";
            public const string texUIPopupRect_png_texUIPopupRect_ = "RoR2/Base/UI/texUIPopupRect.png[texUIPopupRect]";
        }

        public static partial class RoR2_Base_WardOnLevel
        {
            public const string matWarbannerSphereIndicator2_mat = "RoR2/Base/WardOnLevel/matWarbannerSphereIndicator2.mat";
        }

        public static partial class RoR2_DLC1_MajorAndMinorConstruct
        {
            public const string LaserMajorConstruct_prefab = "RoR2/DLC1/MajorAndMinorConstruct/LaserMajorConstruct.prefab";
            public const string matConstructBeamInitial_mat = "RoR2/DLC1/MajorAndMinorConstruct/matConstructBeamInitial.mat";
        }
    }
}
