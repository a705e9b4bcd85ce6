/*
 * Links a world cabinet to the minigame through a request, approval and score exchange between
 * clients and host. Interacting calls ServerRequestStart. On the host, that method checks a
 * once-per-stage set and the player's lunar coins, deducts the cost and sends StartApproved or
 * StartDenied to clients. Each cabinet hears these through static events and acts only when the id
 * matches its first local user; on approval it locks movement and starts the controller. When that
 * game ends, the client sends a ScoreReport to the host, which accepts one report per approved
 * start and grants random items by score threshold. The host also spawns the cabinet in the bazaar
 * at each stage start.
 */
using HelldiversMod.Modules;
using R2API;
using R2API.Networking;
using R2API.Networking.Interfaces;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace HelldiversMod.Survivors.Helldiver.Components
{
    public static class StratagemHeroNet
    {
        /// <summary>
        /// Sent from host to all clients. It carries only the user's network id, so each receiver
        /// checks whether the id is its own user's.
        /// </summary>
        public class StartApproved : INetMessage, ISerializableObject
        {
            public uint userNetId;

            public void Serialize(NetworkWriter writer) { writer.Write(userNetId); }
            public void Deserialize(NetworkReader reader) { userNetId = reader.ReadUInt32(); }

            public void OnReceived()
            {
                OnStartApproved?.Invoke(userNetId);
            }
        }

        /// <summary>
        /// alreadyPlayed separates the once-per-stage refusal (true) from a refusal for too few
        /// coins (false).
        /// </summary>
        public class StartDenied : INetMessage, ISerializableObject
        {
            public uint userNetId;
            public bool alreadyPlayed;

            public void Serialize(NetworkWriter writer)
            {
                writer.Write(userNetId);
                writer.Write(alreadyPlayed);
            }

            public void Deserialize(NetworkReader reader)
            {
                userNetId = reader.ReadUInt32();
                // Fields are read in the same order Serialize writes them; changing one side
                // without the other misreads the message.
                alreadyPlayed = reader.ReadBoolean();
            }

            public void OnReceived()
            {
                OnStartDenied?.Invoke(userNetId, alreadyPlayed);
            }
        }

        /// <summary>
        /// Sent from client to host when a game ends, whether won or lost; the host alone decides
        /// what the score earns.
        /// </summary>
        public class ScoreReport : INetMessage, ISerializableObject
        {
            public uint userNetId;
            public int score;

            public void Serialize(NetworkWriter writer)
            {
                writer.Write(userNetId);
                writer.Write(score);
            }

            public void Deserialize(NetworkReader reader)
            {
                userNetId = reader.ReadUInt32();
                score = reader.ReadInt32();
            }

            public void OnReceived()
            {
                // Clients that receive this message return here; only the host acts on it.
                if (!NetworkServer.active)
                {
                    return;
                }

                // Remove succeeds only for an id still waiting from an approved start. A second
                // report, or one for a user not approved this stage, is therefore dropped.
                if (!awaitingScore.Remove(userNetId))
                {
                    return;
                }

                NetworkUser user = FindUser(userNetId);
                CharacterMaster master = user != null ? user.master : null;
                if (master == null || master.inventory == null)
                {
                    return;
                }

                // The thresholds are checked independently, so rewards stack: a score that passes
                // the white and green thresholds grants one item from each of those two tier
                // lists.
                int tierRewards = 0;
                if (score >= HelldiversStaticValues.stratagemHeroWhiteScore)
                {
                    GrantRandom(master, Run.instance.availableTier1DropList);
                    tierRewards++;
                }

                if (score >= HelldiversStaticValues.stratagemHeroGreenScore)
                {
                    GrantRandom(master, Run.instance.availableTier2DropList);
                    tierRewards++;
                }

                if (score >= HelldiversStaticValues.stratagemHeroRedScore)
                {
                    GrantRandom(master, Run.instance.availableTier3DropList);
                    tierRewards++;
                }

                string rewardToken;
                // tierRewards counts the thresholds met, and 0, 1, or 2 or more selects among the
                // three chat tokens.
                switch (tierRewards)
                {
                    case 0: rewardToken = "HERO_CHAT_NO_REWARD"; break;
                    case 1: rewardToken = "HERO_CHAT_REWARD"; break;
                    default: rewardToken = "HERO_CHAT_REWARDS"; break;
                }

                // The broadcast parameters are, in order, the user name, the score and the tier
                // count.
                var message = new Chat.SimpleChatMessage
                {
                    baseToken = "CALDAREX_HELLDIVER_" + rewardToken,
                    paramTokens = new[] { user.userName, score.ToString(), tierRewards.ToString() }
                };
                Chat.SendBroadcastChat(message);
            }

            private static void GrantRandom(CharacterMaster master, System.Collections.Generic.List<PickupIndex> dropList)
            {
                // An empty or missing drop list grants nothing for that tier.
                if (dropList == null || dropList.Count == 0)
                {
                    return;
                }

                // Draws uniformly from the list using the run's treasure RNG.
                PickupIndex pickup = Run.instance.treasureRng.NextElementUniform<PickupIndex>(dropList);
                PickupDef pickupDef = PickupCatalog.GetPickupDef(pickup);
                // Pickups with no item index, such as non-item pickups, are skipped instead of
                // granted.
                if (pickupDef == null || pickupDef.itemIndex == ItemIndex.None)
                {
                    return;
                }

                master.inventory.GiveItemPermanent(pickupDef.itemIndex, 1);
                GenericPickupController.SendPickupMessage(master, new UniquePickup(pickup));
            }
        }

        /// <summary>
        /// Raised on every machine that receives the matching message; cabinets subscribe while
        /// they are enabled.
        /// </summary>
        public static event System.Action<uint> OnStartApproved;
        public static event System.Action<uint, bool> OnStartDenied;

        // Host-only, reset at stage start.
        private static readonly System.Collections.Generic.HashSet<uint> playedThisStage = new System.Collections.Generic.HashSet<uint>();

        // Host-only: users whose approved game has not reported a score yet.
        private static readonly System.Collections.Generic.HashSet<uint> awaitingScore = new System.Collections.Generic.HashSet<uint>();

        /// <summary>
        /// Registers the three message types and clears both host sets at each stage start, which
        /// is what limits play to once per stage.
        /// </summary>
        public static void Init()
        {
            NetworkingAPI.RegisterMessageType<StartApproved>();
            NetworkingAPI.RegisterMessageType<StartDenied>();
            NetworkingAPI.RegisterMessageType<ScoreReport>();

            Stage.onStageStartGlobal += _ => playedThisStage.Clear();
            Stage.onStageStartGlobal += _ => awaitingScore.Clear();
        }

        /// <summary>
        /// Scans the live NetworkUser instances in order and returns null when no user has the id.
        /// </summary>
        public static NetworkUser FindUser(uint netIdValue)
        {
            foreach (NetworkUser user in NetworkUser.readOnlyInstancesList)
            {
                if (user != null && user.netId.Value == netIdValue)
                {
                    return user;
                }
            }
            return null;
        }

        /// <summary>Host-only entry point from the interactable. Validates then replies.</summary>
        public static void ServerRequestStart(NetworkUser user)
        {
            // On a client this returns at once, so a call from OnInteractionBegin takes effect
            // only where the server is active.
            if (!NetworkServer.active || user == null)
            {
                return;
            }

            uint netId = user.netId.Value;
            uint cost = HelldiversStaticValues.stratagemHeroCost;

            // The played check runs before the coin check, so a returning player is told they
            // already played even with no coins left.
            if (playedThisStage.Contains(netId))
            {
                new StartDenied { userNetId = netId, alreadyPlayed = true }.Send(NetworkDestination.Clients);
                return;
            }

            // With a cost of 1, a user holding 0 coins is denied with alreadyPlayed false, and a
            // user holding 3 is charged 1.
            if (user.lunarCoins < cost)
            {
                new StartDenied { userNetId = netId, alreadyPlayed = false }.Send(NetworkDestination.Clients);
                return;
            }

            // A cost of zero skips the deduction but still uses up the stage's single play.
            if (cost > 0)
            {
                user.DeductLunarCoins(cost);
            }

            playedThisStage.Add(netId);
            // Adding the id here is what lets the later ScoreReport be accepted, and only once.
            awaitingScore.Add(netId);
            // Sent to all clients; only the client whose local user has this id starts the game.
            new StartApproved { userNetId = netId }.Send(NetworkDestination.Clients);
        }
    }

    /// <summary>
    /// World interactable. The host checks the coin and the once-per-stage limit;
    /// the requesting client runs the minigame.
    /// </summary>
    public class StratagemHeroInteractable : MonoBehaviour, IInteractable
    {
        /// <summary>
        /// Authored placement in the bazaar; OnStageStart may snap it to the ground and then lifts
        /// the model to rest on it.
        /// </summary>
        private static readonly Vector3 SpawnPosition = new Vector3(-85.5f, -23.37f, -3.7f);
        private static readonly Quaternion SpawnRotation = Quaternion.Euler(0f, 103.4f, 0f);
        /// <summary>
        /// Multiplies the bundle model's own scale when the prefab is built.
        /// </summary>
        private const float ModelScale = 1.8f;
        private const string Token = "CALDAREX_HELLDIVER_HERO_";

        /// <summary>
        /// Built once by Init and shared by every spawned cabinet; OnStageStart does nothing while
        /// it is null.
        /// </summary>
        private static GameObject cabinetPrefab;

        private StratagemHeroController controller;
        /// <summary>
        /// Set only on the machine whose local user was approved, and cleared when that game ends.
        /// </summary>
        private CharacterBody lockedPlayer;

        /// <summary>Whether this client has already played on the current stage.</summary>
        private static bool localPlayedThisStage;

        /// <summary>
        /// Builds the prefab before hooking stage start, which OnStageStart depends on, and resets
        /// the local played flag each stage.
        /// </summary>
        public static void Init()
        {
            BuildPrefab();
            Stage.onStageStartGlobal += OnStageStart;
            Stage.onStageStartGlobal += _ => localPlayedThisStage = false;
        }

        private static void BuildPrefab()
        {
            AssetBundle bundle = Asset.LoadAssetBundle("helldiverbundle");
            GameObject consolePrefab = bundle.LoadAsset<GameObject>("StratagemHeroConsole");

            // Cloned without network registration here and registered at the end, once every
            // component, including NetworkIdentity, is attached.
            cabinetPrefab = PrefabAPI.InstantiateClone(consolePrefab, "HelldiversStratagemHeroCabinet", false);
            cabinetPrefab.transform.localScale = consolePrefab.transform.localScale * ModelScale;

            Texture2D screenTex = bundle.LoadAsset<Texture2D>("Stratagem_hero");
            foreach (Renderer renderer in cabinetPrefab.GetComponentsInChildren<Renderer>(true))
            {
                Material[] mats = renderer.sharedMaterials;
                for (int i = 0; i < mats.Length; i++)
                {
                    if (mats[i] == null)
                    {
                        continue;
                    }

                    // Each material is copied before editing, so the bundle's shared materials
                    // stay unchanged; every non-null slot ends up showing the screen texture with
                    // a white tint.
                    Material swapped = new Material(mats[i]);
                    swapped.mainTexture = screenTex;
                    Materials.ConvertDefaultShaderToHopoo(swapped);
                    swapped.SetColor("_Color", Color.white);
                    mats[i] = swapped;
                }
                renderer.sharedMaterials = mats;
            }

            MeshFilter modelMesh = cabinetPrefab.GetComponentInChildren<MeshFilter>(true);
            BoxCollider collider = cabinetPrefab.AddComponent<BoxCollider>();
            collider.isTrigger = true;
            // Mesh bounds are in the mesh's local space, so they are copied into the root collider
            // only when the mesh sits on the root itself.
            if (modelMesh != null && modelMesh.sharedMesh != null && modelMesh.transform == cabinetPrefab.transform)
            {
                collider.center = modelMesh.sharedMesh.bounds.center;
                collider.size = modelMesh.sharedMesh.bounds.size;
            }

            cabinetPrefab.AddComponent<NetworkIdentity>();
            cabinetPrefab.AddComponent<EntityLocator>().entity = cabinetPrefab;
            cabinetPrefab.AddComponent<InteractionProcFilter>().shouldAllowOnInteractionBeginProc = false;

            Highlight highlight = cabinetPrefab.AddComponent<Highlight>();
            // Only the first renderer found, inactive ones included, gets the outline.
            highlight.targetRenderer = cabinetPrefab.GetComponentInChildren<Renderer>(true);
            highlight.strength = 1f;
            highlight.highlightColor = Highlight.HighlightColor.interactive;

            cabinetPrefab.AddComponent<StratagemHeroController>();
            cabinetPrefab.AddComponent<StratagemHeroUI>();
            cabinetPrefab.AddComponent<StratagemHeroInteractable>();

            PrefabAPI.RegisterNetworkPrefab(cabinetPrefab);
            Content.AddNetworkedObjectPrefab(cabinetPrefab);
        }

        private static void OnStageStart(Stage stage)
        {
            // Only the host spawns the cabinet; clients receive it through NetworkServer.Spawn.
            if (!NetworkServer.active || stage == null || cabinetPrefab == null)
            {
                return;
            }

            SceneDef scene = SceneCatalog.GetSceneDefForCurrentScene();
            // Any scene other than the bazaar gets no cabinet.
            if (scene == null || scene.baseSceneName != "bazaar")
            {
                return;
            }

            // Snap to ground only when the hit lies within 2 m of the authored position.
            Vector3 spawnPosition = SpawnPosition;
            RaycastHit groundHit;
            // The ray starts 2 m above the authored point and reaches 4 m below it. A hit is still
            // rejected unless it lies within 2 m vertically of that point.
            if (Physics.Raycast(SpawnPosition + Vector3.up * 2f, Vector3.down, out groundHit, 6f, LayerIndex.world.mask)
                && Mathf.Abs(groundHit.point.y - SpawnPosition.y) < 2f)
            {
                spawnPosition = groundHit.point;
            }

            // The authored yaw is applied on top of the prefab's own rotation.
            GameObject instance = Instantiate(cabinetPrefab, spawnPosition, SpawnRotation * cabinetPrefab.transform.rotation);

            // Lift the cabinet so the lowest point of its renderers rests on the ground.
            Bounds bounds = new Bounds(instance.transform.position, Vector3.zero);
            bool found = false;
            foreach (Renderer renderer in instance.GetComponentsInChildren<Renderer>())
            {
                if (!found)
                {
                    bounds = renderer.bounds;
                    found = true;
                }
                else
                {
                    bounds.Encapsulate(renderer.bounds);
                }
            }

            if (found)
            {
                // If the combined bounds bottom is at the spawn height minus 0.5, the cabinet
                // moves up 0.52, leaving a 0.02 gap; a bottom above the ground moves it down
                // instead.
                instance.transform.position += Vector3.up * (spawnPosition.y - bounds.min.y + 0.02f);
            }

            // Spawning after positioning means clients receive the final placement.
            NetworkServer.Spawn(instance);
        }

        private void Awake()
        {
            // The controller's end event drives the score report and the movement unlock; without
            // a controller, no report is sent.
            controller = GetComponent<StratagemHeroController>();
            if (controller != null)
            {
                controller.OnGameEnd += OnMinigameEnd;
            }
        }

        private void OnDestroy()
        {
            if (controller != null)
            {
                controller.OnGameEnd -= OnMinigameEnd;
            }
        }

        private void OnEnable()
        {
            // The static events outlive any one cabinet, so each subscription is paired with an
            // unsubscribe in OnDisable.
            StratagemHeroNet.OnStartApproved += OnStartApproved;
            StratagemHeroNet.OnStartDenied += OnStartDenied;
        }

        private void OnDisable()
        {
            StratagemHeroNet.OnStartApproved -= OnStartApproved;
            StratagemHeroNet.OnStartDenied -= OnStartDenied;
        }

        private static NetworkUser UserOf(Interactor activator)
        {
            // Any link in this chain can be missing, for example for an interactor with no player
            // controller, and the result is then null.
            CharacterBody body = activator != null ? activator.GetComponent<CharacterBody>() : null;
            CharacterMaster master = body != null ? body.master : null;
            PlayerCharacterMasterController pcmc = master != null ? master.playerCharacterMasterController : null;
            return pcmc != null ? pcmc.networkUser : null;
        }

        public string GetContextString(Interactor activator)
        {
            if (localPlayedThisStage)
            {
                return Language.GetString(Token + "CONTEXT_PLAYED");
            }

            int cost = HelldiversStaticValues.stratagemHeroCost;
            string coinLabel = Language.GetStringFormatted(Token + (cost == 1 ? "COIN" : "COINS"), cost);

            NetworkUser user = UserOf(activator);
            // When the activator's user is unknown, the prompt assumes the coin can be paid; the
            // host still checks the real balance.
            bool canAfford = user == null || user.lunarCoins >= (uint)cost;
            return Language.GetStringFormatted(Token + (canAfford ? "CONTEXT_PLAY" : "CONTEXT_INSERT"), coinLabel);
        }

        public Interactability GetInteractability(Interactor activator)
        {
            // Disable the cabinet for the player who is currently playing it.
            if (controller != null && controller.IsPlaying && lockedPlayer != null && activator != null
                && activator.gameObject == lockedPlayer.gameObject)
            {
                return Interactability.Disabled;
            }

            // Every other activator, including other players while a game runs, can still use the
            // cabinet.
            return Interactability.Available;
        }

        public void OnInteractionBegin(Interactor activator)
        {
            // Activators with no network user never send a request.
            NetworkUser user = UserOf(activator);
            if (user != null)
            {
                StratagemHeroNet.ServerRequestStart(user);
            }
        }

        public bool ShouldIgnoreSpherecastForInteractibility(Interactor activator) => false;

        public bool ShouldShowOnScanner() => false;

        public bool ShouldProximityHighlight() => true;

        private static NetworkUser LocalUser()
        {
            // Only the first local user is checked, so any further local players never match an
            // approval.
            LocalUser localUser = LocalUserManager.GetFirstLocalUser();
            return localUser?.currentNetworkUser;
        }

        // Client-side: the server approved our request.
        private void OnStartApproved(uint netIdValue)
        {
            // Every client receives each approval; only the one whose first local user has this id
            // goes on.
            NetworkUser user = LocalUser();
            if (user == null || user.netId.Value != netIdValue)
            {
                return;
            }

            CharacterBody body = user.master != null ? user.master.GetBody() : null;
            if (body == null)
            {
                return;
            }

            // Marks the local play, so the prompt shows the played text for the rest of the stage.
            localPlayedThisStage = true;

            Util.PlaySound("Play_Hero_Coin", gameObject);

            lockedPlayer = body;
            // The body is locked before the game starts and unlocked in OnMinigameEnd.
            StratagemDialer.SetMoveLock(body, true);
            controller.StartGame(body);
        }

        // Client-side: the server refused our request.
        private void OnStartDenied(uint netIdValue, bool alreadyPlayed)
        {
            NetworkUser user = LocalUser();
            if (user == null || user.netId.Value != netIdValue)
            {
                return;
            }

            if (alreadyPlayed)
            {
                // Only the already-played refusal is remembered; after a coin refusal, the prompt
                // still offers play.
                localPlayedThisStage = true;
            }

            // Appears in this client's chat only.
            Chat.AddMessage(Language.GetString(Token + (alreadyPlayed ? "DENIED_PLAYED" : "DENIED_COINS")));
        }

        private void OnMinigameEnd()
        {
            NetworkUser user = LocalUser();
            if (user != null)
            {
                // The score goes to the host whether the game was won or lost; the host's
                // thresholds alone decide the rewards.
                new StratagemHeroNet.ScoreReport
                {
                    userNetId = user.netId.Value,
                    score = controller.Score
                }.Send(NetworkDestination.Server);
            }

            // Unlocks the same body that OnStartApproved locked, then clears it so
            // GetInteractability no longer disables the cabinet for that player.
            StratagemDialer.SetMoveLock(lockedPlayer, false);
            lockedPlayer = null;
        }
    }
}
