/*
 * Gives a squad member a child "SquadGun" sound emitter, whose output bus volume is set to 0.25 on
 * Start. It also keeps a Firing flag that the server toggles between random bursts of 0.6–1.4 s
 * and pauses of 0.7–1.8 s.
 */
using UnityEngine;
using UnityEngine.Networking;
using Random = UnityEngine.Random;

namespace HelldiversMod.Survivors.Helldiver.Components
{
    public class SEAFFireDiscipline : MonoBehaviour
    {
        public GameObject GunEmitter { get; private set; }

        private void Awake()
        {
            GameObject go = new GameObject("SquadGun");
            go.transform.SetParent(this.transform, false);
            go.AddComponent<AkGameObj>();
            this.GunEmitter = go;
        }

        private void Start()
        {
            ApplyVolume();
        }

        public void ApplyVolume()
        {
            if (this.GunEmitter == null)
            {
                return;
            }
            ulong id = AkSoundEngine.GetAkGameObjectID(this.GunEmitter);
            AkSoundEngine.SetGameObjectOutputBusVolume(id, ulong.MaxValue, volume);
        }

        public bool Firing { get; private set; } = true;
        private float timer;

        public const float burstMin = 0.6f, burstMax = 1.4f;
        public const float pauseMin = 0.7f, pauseMax = 1.8f;
        public const float spreadMin = 3f, spreadMax = 9f;
        public const float volume = 0.25f;

        public bool HoldFire;

        private void OnEnable()
        {
            // A random starting state and a random time left in it keep members that are enabled
            // together out of step. For example, Firing with a timer of 0.9 flips to a pause after
            // 0.9 s.
            Firing = Random.value < 0.5f;
            timer = Random.Range(0f, Firing ? burstMax : pauseMax);
        }

        private void FixedUpdate()
        {
            // Only the server advances the timer; elsewhere Firing keeps its last value.
            if (!NetworkServer.active)
            {
                return;
            }
            timer -= Time.fixedDeltaTime;
            if (timer > 0f)
            {
                return;
            }

            Firing = !Firing;
            timer = Firing ? Random.Range(burstMin, burstMax) : Random.Range(pauseMin, pauseMax);
        }
    }
}
