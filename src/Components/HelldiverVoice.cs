/*
 * Plays voice lines on Helldiver bodies, and the server decides whether each line is heard.
 * RegisterSoundEvents turns every event name into a networked sound def and a position in a shared
 * list. Init subscribes to game events and method hooks, and most of them end in Say. Say checks
 * that the body carries this component, applies a per-body gap and a per-event cooldown, then
 * emits the sound to everyone. Clients reach Say through Request, which sends a BarkRequest
 * holding the event's list position. Until RegisterSoundEvents has run, defs is empty, Say returns
 * false and Request sends nothing.
 */
using System.Collections.Generic;
using R2API.Networking;
using R2API.Networking.Interfaces;
using RoR2;
using RoR2.Audio;
using UnityEngine;
using UnityEngine.Networking;

namespace HelldiversMod.Survivors.Helldiver.Components
{
    public class HelldiverVoice : MonoBehaviour
    {
        /// <summary>
        /// Say only plays names that RegisterSoundEvents put into defs, so a new constant also
        /// needs an entry in AllEvents.
        /// </summary>
        public const string EagleCallin = "Play_VO_EagleCallin";
        public const string EnemyCallout = "Play_VO_EnemyCallout";
        public const string Exclamations = "Play_VO_Exclamations";
        public const string GrenadeThrow = "Play_VO_Grenadethrow";
        public const string ItemPickup = "Play_VO_ItemPickup";
        public const string JumpPack = "Play_VO_Jumppack";
        public const string RunStart = "Play_VO_LoadoutRunstart";
        public const string OrbitalCallin = "Play_VO_OrbitalCallin";
        public const string Pain = "Play_VO_Pain";
        public const string Reload = "Play_VO_Reload";
        public const string SentryCallin = "Play_VO_SentryCallin";
        public const string StratagemHero = "Play_VO_StratagemHeroMinigame";
        public const string SupportCallin = "Play_VO_SupportCallin";
        public const string SupportWeaponCallin = "Play_VO_SupportWeaponCallin";
        public const string Teleporter = "Play_VO_TeleporterActivate";

        // Minimum time between any two lines from the same body.
        public const float lineGap = 1.5f;

        /// <summary>
        /// Each name's position here becomes its position in index, which is the byte a client
        /// sends in BarkRequest. Client and server both build index from this array in this order.
        /// </summary>
        private static readonly string[] AllEvents =
        {
            "Play_VO_EagleCallin",
            "Play_VO_EnemyCallout",
            "Play_VO_Exclamations",
            "Play_VO_Grenadethrow",
            "Play_VO_ItemPickup",
            "Play_VO_Jumppack",
            "Play_VO_LoadoutRunstart",
            "Play_VO_OrbitalCallin",
            "Play_VO_Pain",
            "Play_VO_Reload",
            "Play_VO_SentryCallin",
            "Play_VO_StratagemHeroMinigame",
            "Play_VO_SupportCallin",
            "Play_VO_SupportWeaponCallin",
            "Play_VO_TeleporterActivate",
        };

        /// <summary>
        /// Shared by every body and keyed by event name; a missing name makes Say return false.
        /// </summary>
        private static readonly Dictionary<string, NetworkSoundEventDef> defs = new Dictionary<string, NetworkSoundEventDef>();
        /// <summary>
        /// Maps a BarkRequest byte back to an event name. If registration runs twice, the names
        /// repeat here, but IndexOf returns the first match, so the bytes sent do not change.
        /// </summary>
        private static readonly List<string> index = new List<string>();

        /// <summary>
        /// Earliest Time.time at which each event may play again from this body; an event with no
        /// entry may play at once.
        /// </summary>
        private readonly Dictionary<string, float> eventNext = new Dictionary<string, float>();
        /// <summary>
        /// Earliest Time.time at which this body may play any line that is not forced.
        /// </summary>
        private float nextLineTime;
        /// <summary>
        /// Set in Start and read only by Update.
        /// </summary>
        private CharacterBody body;

        public static void RegisterSoundEvents()
        {
            foreach (string evt in AllEvents)
            {
                defs[evt] = Modules.Content.CreateAndAddNetworkSoundEventDef(evt);
                index.Add(evt);
            }
        }

        /// <summary>
        /// The handlers are process-wide. Every one except the character-select hook returns early
        /// unless this process is the server, and volume is re-applied at the start of each run.
        /// </summary>
        public static void Init()
        {
            NetworkingAPI.RegisterMessageType<BarkRequest>();

            GlobalEventManager.onServerDamageDealt += OnServerDamageDealt;
            GlobalEventManager.onCharacterDeathServer += OnCharacterDeath;
            StratagemHeroNet.OnStartApproved += OnStratagemHeroStart;

            On.RoR2.GenericPickupController.AttemptGrant += (orig, self, grantee) =>
            {
                // orig runs first so the pickup is granted before the roll. Example: a Tier2 item
                // has chance 0.6, so the line is attempted when Random.value is below 0.6, and
                // Say's gaps still apply.
                orig(self, grantee);
                if (!NetworkServer.active || !grantee) return;

                if (Random.value < PickupChance(self.pickup.pickupIndex))
                {
                    Say(grantee, ItemPickup, 4f);
                }
            };

            // Ping hook: only a ping on a body of another team triggers the callout.
            On.RoR2.PingerController.SetCurrentPing += (orig, self, ping) =>
            {
                orig(self, ping);
                if (!NetworkServer.active || !ping.targetGameObject) return;

                // PingerController sits on the master object, so the speaking body is looked up
                // through the master.
                CharacterMaster master = self.GetComponent<CharacterMaster>();
                CharacterBody pinger = master ? master.GetBody() : null;
                if (!pinger) return;

                CharacterBody target = ping.targetGameObject.GetComponent<CharacterBody>();
                if (!target || !target.teamComponent || !pinger.teamComponent) return;

                if (target.teamComponent.teamIndex != pinger.teamComponent.teamIndex)
                {
                    Say(pinger, EnemyCallout, 3f);
                }
            };

            GlobalEventManager.OnInteractionsGlobal += (interactor, interactable, interactableObject) =>
            {
                TeleporterInteraction teleporter = interactable as TeleporterInteraction;
                // Only an idle teleporter counts, and the line is forced past both cooldowns.
                if (!NetworkServer.active || !teleporter || !teleporter.isIdle) return;

                CharacterBody activator = interactor.GetComponent<CharacterBody>();
                if (activator)
                {
                    Say(activator, Teleporter, 0f, true);
                }
            };

            On.RoR2.UI.CharacterSelectController.ClientSetReady += (orig, self) =>
            {
                orig(self);
                // Plays only on the local machine, with no network message.
                PlayLocalIfHelldiver(RunStart);
            };

            ApplyVolume();
            Run.onRunStartGlobal += _ => ApplyVolume();
        }

        /// <summary>
        /// Compares the first local user's preferred body with this survivor's body index. The
        /// event is posted straight to Wwise on the audio listener's object, or on the network
        /// user's object when no listener exists.
        /// </summary>
        private static void PlayLocalIfHelldiver(string evt)
        {
            LocalUser localUser = LocalUserManager.GetFirstLocalUser();
            NetworkUser networkUser = localUser != null ? localUser.currentNetworkUser : null;
            if (!networkUser) return;

            if (networkUser.bodyIndexPreference != BodyCatalog.FindBodyIndex(Modules.Characters.CharacterBase<HelldiversSurvivor>.instance.bodyPrefab)) return;

            AkAudioListener listener = FindObjectOfType<AkAudioListener>();
            AkSoundEngine.PostEvent(evt, listener ? listener.gameObject : networkUser.gameObject);
        }

        /// <summary>
        /// Equipment returns 0.5 whatever its tier. A missing pickup def or item def returns 0.3,
        /// and so does any tier not listed.
        /// </summary>
        private static float PickupChance(PickupIndex pickupIndex)
        {
            PickupDef pickupDef = PickupCatalog.GetPickupDef(pickupIndex);
            if (pickupDef == null) return 0.3f;

            if (pickupDef.equipmentIndex != EquipmentIndex.None) return 0.5f;

            ItemDef itemDef = ItemCatalog.GetItemDef(pickupDef.itemIndex);
            if (!itemDef) return 0.3f;

            switch (itemDef.tier)
            {
                case ItemTier.Tier1:
                case ItemTier.VoidTier1:
                    return 0.3f;
                case ItemTier.Tier2:
                case ItemTier.VoidTier2:
                    return 0.6f;
                case ItemTier.Tier3:
                case ItemTier.Boss:
                case ItemTier.VoidTier3:
                case ItemTier.VoidBoss:
                    return 1f;
                case ItemTier.Lunar:
                    return 0.6f;
                default:
                    return 0.3f;
            }
        }

        /// <summary>
        /// Each Wwise RTPC holds the inverse of a clamped 0–100 volume. For example, a voice volume
        /// of 70 sets VO_Mute to 30, a volume of 150 clamps to 100 and gives 0, and disabled voice
        /// lines give 100.
        /// </summary>
        public static void ApplyVolume()
        {
            float voice = HelldiversStaticValues.voiceLinesEnabled ? HelldiversStaticValues.voiceVolume : 0f;
            AkSoundEngine.SetRTPCValue("VO_Mute", 100f - Mathf.Clamp(voice, 0f, 100f));

            float radio = HelldiversStaticValues.radioVoicesEnabled ? HelldiversStaticValues.radioVolume : 0f;
            AkSoundEngine.SetRTPCValue("Radio_Mute", 100f - Mathf.Clamp(radio, 0f, 100f));

            float music = HelldiversStaticValues.podMusicEnabled ? HelldiversStaticValues.podMusicVolume : 0f;
            AkSoundEngine.SetRTPCValue("PodMusic_Mute", 100f - Mathf.Clamp(music, 0f, 100f));
        }

        /// <summary>
        /// Returns true only when the sound was emitted, so callers can tell a line that was played
        /// from one that was blocked.
        /// </summary>
        public static bool Say(CharacterBody body, string evt, float cooldown, bool force = false)
        {
            if (!NetworkServer.active || !body) return false;

            HelldiverVoice voice = body.GetComponent<HelldiverVoice>();
            if (!voice) return false;

            if (!defs.TryGetValue(evt, out NetworkSoundEventDef def) || !def) return false;

            float now = Time.time;
            // force skips both checks but still sets both timers. A forced line therefore blocks
            // ordinary lines for lineGap seconds.
            if (!force)
            {
                if (now < voice.nextLineTime) return false;
                if (voice.eventNext.TryGetValue(evt, out float next) && now < next) return false;
            }

            voice.nextLineTime = now + lineGap;
            // Example: Pain at t=10 with an 8-second cooldown blocks Pain until t=18 and any other
            // line until t=11.5. A cooldown of 0 leaves only lineGap in effect.
            voice.eventNext[evt] = now + cooldown;
            EntitySoundManager.EmitSoundServer(def.index, body.gameObject);
            return true;
        }

        /// <summary>
        /// The host calls Say directly. A client sends the event's byte to the server, and the
        /// server uses the cooldown as sent.
        /// </summary>
        public static void Request(CharacterBody body, string evt, float cooldown)
        {
            if (!body) return;

            if (NetworkServer.active)
            {
                Say(body, evt, cooldown);
                return;
            }

            // An unregistered event name or a body without a NetworkIdentity is dropped without
            // sending anything.
            int eventIndex = index.IndexOf(evt);
            if (eventIndex < 0 || !body.networkIdentity) return;

            new BarkRequest
            {
                bodyNetId = body.networkIdentity.netId.Value,
                eventIndex = (byte)eventIndex,
                cooldown = cooldown,
            }.Send(NetworkDestination.Server);
        }

        private void Start()
        {
            body = GetComponent<CharacterBody>();
        }

        private void Update()
        {
            // Runs only for the locally controlled player body, so a single machine sends each
            // CapsLock press, unless Modules.Config.Typing() returns true.
            if (!body || !body.hasEffectiveAuthority || !body.isPlayerControlled) return;

            if (Input.GetKeyDown(KeyCode.CapsLock) && !Modules.Config.Typing())
            {
                Request(body, Exclamations, 2f);
            }
        }

        /// <summary>
        /// Pain plays only while the victim is alive and its combined health fraction is at or
        /// below the configured threshold, at most once every 8 seconds.
        /// </summary>
        private static void OnServerDamageDealt(DamageReport report)
        {
            if (report == null || report.damageInfo == null || report.damageInfo.damage <= 0f) return;

            CharacterBody victim = report.victimBody;
            if (victim && victim.healthComponent && victim.healthComponent.alive && SkillGate.IsHelldiver(victim) && victim.healthComponent.combinedHealthFraction <= HelldiversStaticValues.painVOHealthFraction)
            {
                Say(victim, Pain, 8f);
            }
        }

        /// <summary>
        /// The death line is forced, so it plays even during the Pain cooldown.
        /// </summary>
        private static void OnCharacterDeath(DamageReport report)
        {
            CharacterBody victim = report.victimBody;
            if (victim && SkillGate.IsHelldiver(victim))
            {
                Say(victim, Pain, 0f, true);
            }
        }

        /// <summary>
        /// Resolves the network user from its net id and forces the line on that user's current
        /// body.
        /// </summary>
        private static void OnStratagemHeroStart(uint userNetId)
        {
            if (!NetworkServer.active) return;

            NetworkUser user = StratagemHeroNet.FindUser(userNetId);
            CharacterBody userBody = user ? user.GetCurrentBody() : null;
            if (userBody)
            {
                Say(userBody, StratagemHero, 0f, true);
            }
        }

        /// <summary>
        /// Any family not listed, including future ones, falls back to SupportCallin.
        /// </summary>
        public static string CallinFor(StratagemFamily family)
        {
            switch (family)
            {
                case StratagemFamily.Orbital:
                    return OrbitalCallin;
                case StratagemFamily.Eagle:
                    return EagleCallin;
                case StratagemFamily.Sentry:
                    return SentryCallin;
                case StratagemFamily.SupportWeapon:
                    return SupportWeaponCallin;
                default:
                    return SupportCallin;
            }
        }

        /// <summary>
        /// The wire layout is uint, byte, float; Serialize and Deserialize must keep the same
        /// order.
        /// </summary>
        public class BarkRequest : INetMessage, ISerializableObject
        {
            public uint bodyNetId;
            public byte eventIndex;
            public float cooldown;

            public void Serialize(NetworkWriter writer)
            {
                writer.Write(bodyNetId);
                writer.Write(eventIndex);
                writer.Write(cooldown);
            }

            public void Deserialize(NetworkReader reader)
            {
                bodyNetId = reader.ReadUInt32();
                eventIndex = reader.ReadByte();
                cooldown = reader.ReadSingle();
            }

            public void OnReceived()
            {
                // Only the server handles the request, and a byte past the end of index is
                // ignored.
                if (!NetworkServer.active || eventIndex >= index.Count) return;

                GameObject bodyObject = Util.FindNetworkObject(new NetworkInstanceId(bodyNetId));
                CharacterBody target = bodyObject ? bodyObject.GetComponent<CharacterBody>() : null;
                if (target)
                {
                    // Goes through Say without force, so the server's gap and cooldowns limit
                    // client requests as well.
                    Say(target, index[eventIndex], cooldown);
                }
            }
        }
    }
}
