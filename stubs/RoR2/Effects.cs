// Stand-in for the game's RoR2 API (effects, sounds, util, chat, misc components): plain data and behaviour so the plug-in's code runs. Not the game's code.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

namespace RoR2
{
    public static partial class EffectManager
    {
        // Every spawn request, in order (the host can inspect it).
        public static readonly List<KeyValuePair<GameObject, EffectData>> spawned = new List<KeyValuePair<GameObject, EffectData>>();

        /// <summary>
        /// The transmit flag is ignored here, so the effect is made only locally, whereas the game
        /// also sends it to clients when transmit is true.
        /// </summary>
        public static void SpawnEffect(GameObject effectPrefab, EffectData effectData, bool transmit)
        {
            if (!effectPrefab)
            {
                return;
            }
            spawned.Add(new KeyValuePair<GameObject, EffectData>(effectPrefab, effectData));
            GameObject instance = UnityEngine.Object.Instantiate(effectPrefab, effectData != null ? effectData.origin : Vector3.zero, effectData != null ? effectData.rotation : Quaternion.identity);
            EffectComponent component = instance.GetComponent<EffectComponent>();
            if (component)
            {
                component.effectData = effectData;
            }
        }

        public static void SimpleMuzzleFlash(GameObject effectPrefab, GameObject obj, string muzzleName, bool transmit)
        {
            if (!effectPrefab || !obj)
            {
                return;
            }
            // The muzzle name is ignored and the effect spawns at the object's own position, where
            // the game looks up that muzzle child on the model.
            SpawnEffect(effectPrefab, new EffectData { origin = obj.transform.position }, transmit);
        }

        // Plays the catalog's event name for the index (recorded in Util.playedSounds).
        public static void SimpleSoundEffect(NetworkSoundEventIndex soundEventIndex, Vector3 position, bool transmit)
        {
            NetworkSoundEventDef def = NetworkSoundEventCatalog.GetNetworkSoundEventDef(soundEventIndex);
            if (def)
            {
                Util.PlaySound(def.eventName, null);
            }
        }
    }

    public partial class EffectData
    {
        public Vector3 origin;
        public Vector3 start;
        public Quaternion rotation = Quaternion.identity;
        public float scale = 1f;
    }

    public partial class EffectDef
    {
        public GameObject prefab;
        public EffectIndex index = EffectIndex.Invalid;

        public EffectDef(GameObject prefab)
        {
            this.prefab = prefab;
        }
    }

    public partial class EffectComponent : MonoBehaviour
    {
        public EffectIndex effectIndex = EffectIndex.Invalid;
        public EffectData effectData;
        public bool positionAtReferencedTransform;
        public bool parentToReferencedTransform;
        public bool applyScale;
        public string soundName;
    }

    public enum EffectIndex
    {
        Invalid = -1,
    }

    public partial class VFXAttributes : MonoBehaviour
    {
        public enum VFXPriority
        {
            Always,
        }

        public VFXPriority vfxPriority;
    }

    public partial class NetworkSoundEventDef : ScriptableObject
    {
        public NetworkSoundEventIndex index = NetworkSoundEventIndex.Invalid;
        public string eventName;
    }

    public enum NetworkSoundEventIndex
    {
        Invalid = -1,
    }

    public static partial class Util
    {
        // Every sound request, in order (the host can inspect it).
        public static readonly List<string> playedSounds = new List<string>();

        public static uint PlaySound(string soundString, GameObject gameObject)
        {
            if (string.IsNullOrEmpty(soundString))
            {
                return 0;
            }
            playedSounds.Add(soundString);
            // The game plays it through the sound engine, on the object.
            AkSoundEngine.PostEvent(soundString, gameObject);
            // Returns the count of recorded sounds rather than a playing id from the sound engine,
            // as the game returns.
            return (uint)playedSounds.Count;
        }

        public static Quaternion QuaternionSafeLookRotation(Vector3 forward)
        {
            return forward == Vector3.zero ? Quaternion.identity : Quaternion.LookRotation(forward);
        }

        public static GameObject FindNetworkObject(NetworkInstanceId networkInstanceId)
        {
            return NetworkServer.active ? NetworkServer.FindLocalObject(networkInstanceId) : ClientScene.FindLocalObject(networkInstanceId);
        }

        public static bool CheckRoll(float percentChance, CharacterMaster master)
        {
            // The master argument is ignored, so its luck never rerolls the chance as it does in
            // the game.
            return percentChance > 0f && UnityEngine.Random.Range(0f, 100f) <= percentChance;
        }
    }

    public partial class ShakeEmitter : MonoBehaviour
    {
        public Wave wave;
        public float duration;
        public float radius;
        public bool amplitudeTimeDecay = true;

        public static ShakeEmitter CreateSimpleShakeEmitter(Vector3 position, Wave wave, float duration, float radius, bool amplitudeTimeDecay)
        {
            GameObject go = new GameObject("ShakeEmitter");
            go.transform.position = position;
            ShakeEmitter emitter = go.AddComponent<ShakeEmitter>();
            emitter.wave = wave;
            emitter.duration = duration;
            emitter.radius = radius;
            emitter.amplitudeTimeDecay = amplitudeTimeDecay;
            UnityEngine.Object.Destroy(go, duration);
            return emitter;
        }
    }

    [Serializable]
    public partial struct Wave
    {
        public float amplitude;
        public float frequency;
        public float cycleOffset;
    }

    public partial class DestroyOnTimer : MonoBehaviour
    {
        public float duration;
        private float age;

        protected virtual void FixedUpdate()
        {
            age += Time.fixedDeltaTime;
            if (age > duration)
            {
                UnityEngine.Object.Destroy(gameObject);
            }
        }
    }

    public partial class InstantiatePrefabBehavior : MonoBehaviour
    {
        public GameObject prefab;
    }

    public partial class SurfaceDef : ScriptableObject
    {
    }

    public partial class SurfaceDefProvider : MonoBehaviour
    {
        public SurfaceDef surfaceDef;
    }

    public partial class EntityLocator : MonoBehaviour
    {
        public GameObject entity;
    }

    public partial class InteractionProcFilter : MonoBehaviour
    {
        public bool shouldAllowOnInteractionBeginProc = true;
    }

    public partial class Highlight : MonoBehaviour
    {
        public enum HighlightColor
        {
            interactive,
        }

        public Renderer targetRenderer;
        public float strength = 1f;
        public HighlightColor highlightColor;
    }

    public partial class Chat
    {
        public abstract partial class ChatMessageBase
        {
            public abstract string ConstructChatString();
        }

        public partial class SimpleChatMessage : ChatMessageBase
        {
            public string baseToken;
            public string[] paramTokens;

            public override string ConstructChatString()
            {
                string text = Language.GetString(baseToken);
                if (paramTokens != null && paramTokens.Length > 0)
                {
                    text = string.Format(text, paramTokens);
                }
                return text;
            }
        }

        // Every chat line, in order (the host can inspect it).
        public static readonly List<string> log = new List<string>();

        public static void AddMessage(string message)
        {
            log.Add(message);
        }

        public static void SendBroadcastChat(ChatMessageBase message)
        {
            if (message != null)
            {
                AddMessage(message.ConstructChatString());
            }
        }
    }

    public partial class Xoroshiro128Plus
    {
        private System.Random random;

        public Xoroshiro128Plus(ulong seed)
        {
            // Draws from System.Random seeded by folding the seed's halves together, so one seed
            // gives other numbers than the game's xoroshiro128+ sequence.
            random = new System.Random((int)(seed ^ (seed >> 32)));
        }

        public float nextNormalizedFloat => (float)random.NextDouble();

        public int RangeInt(int minInclusive, int maxExclusive)
        {
            return random.Next(minInclusive, maxExclusive);
        }

        public T NextElementUniform<T>(List<T> list)
        {
            return list[RangeInt(0, list.Count)];
        }
    }

    public partial class MusicTrackDef : ScriptableObject
    {
        public virtual void Preload()
        {
        }

        public virtual void Play()
        {
        }

        public virtual void Stop()
        {
        }
    }

    public partial class MusicTrackOverride : MonoBehaviour
    {
        public MusicTrackDef track;
        public int priority;
    }
}
