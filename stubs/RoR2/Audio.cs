// Stand-in for the game's RoR2.Audio API (EntitySoundManager, PointSoundManager): plain so the plug-in's code runs. Not the game's code.
using RoR2;
using UnityEngine;

namespace RoR2.Audio
{
    public static partial class EntitySoundManager
    {
        // Every peer plays the catalog's event on the object (here: this machine).
        public static void EmitSoundServer(NetworkSoundEventIndex soundEventIndex, GameObject gameObject)
        {
            NetworkSoundEventDef def = NetworkSoundEventCatalog.GetNetworkSoundEventDef(soundEventIndex);
            if (def)
            {
                AkSoundEngine.PostEvent(def.eventName, gameObject);
            }
        }
    }

    public static partial class PointSoundManager
    {
        public static void EmitSoundLocal(string soundEvent, Vector3 position)
        {
        }
    }
}
