using RoR2;
using UnityEngine;

namespace HelldiversMod.Modules
{
    internal static class Skins
    {
        /// <summary>
        /// A skin for the model under rootObject. Its params hold the renderer infos and empty
        /// activation and mesh lists, which the caller fills.
        /// </summary>
        internal static SkinDef CreateSkinDef(string skinName, Sprite skinIcon, CharacterModel.RendererInfo[] defaultRendererInfos, GameObject rootObject)
        {
            SkinDefParams skinDefParams = ScriptableObject.CreateInstance<SkinDefParams>();
            skinDefParams.name = skinName + "Params";
            skinDefParams.rendererInfos = defaultRendererInfos;
            skinDefParams.gameObjectActivations = new SkinDefParams.GameObjectActivation[0];
            skinDefParams.meshReplacements = new SkinDefParams.MeshReplacement[0];

            SkinDef skinDef = ScriptableObject.CreateInstance<SkinDef>();
            skinDef.name = skinName;
            skinDef.nameToken = skinName;
            skinDef.icon = skinIcon;
            skinDef.rootObject = rootObject;
            skinDef.skinDefParams = skinDefParams;

            return skinDef;
        }
    }
}
