/*
 * Checks the survivor's features outside combat inside the started game: the salute and shout
 * keys, voice and radio lines, extraction music, Super Destroyers in the sky, changes to the intro
 * and outro, the Pelican rescue ship, the hellpod arrival, the ragdoll, the AI master and item
 * displays. Sound is observed through the host's AkSoundEngine, which keeps each posted event with
 * its game object in `posted`, along with per-object values and RTPC values. Tests note the posted
 * count before acting and search only the entries after it, so events from earlier tests are not
 * counted. Scenes are built from bare named objects and then handed to GameHost.LoadScene.
 */
using System.Linq;
using HelldiversMod.Modules;
using HelldiversMod.Survivors.Helldiver;
using HelldiversMod.Survivors.Helldiver.Components;
using HelldiversMod.Survivors.Helldiver.SkillStates;
using Host;
using RoR2;
using UnityEngine;
using Xunit;

namespace HelldiversMod.Tests
{
    // Emotes, voice, radio and music, the hellpod, the intro, sky and rescue ship, the ragdoll,
    // the survivor's AI master and item displays.
    public class WorldTests
    {
        /// <summary>
        /// Each posted entry pairs an event name (Key) with a game object (Value). A null `on`
        /// accepts any object, and entries before `from` are skipped.
        /// </summary>
        private static bool Posted(string evt, GameObject on = null, int from = 0)
            => AkSoundEngine.posted.Skip(from).Any(p => p.Key == evt && (on == null || p.Value == on));

        /// <summary>
        /// Holds the key down for a single step.
        /// </summary>
        private static void Press(KeyCode key)
        {
            Input.SetKey(key, true);
            GameHost.Step(1);
            Input.SetKey(key, false);
        }

        [Fact]
        public void Key5SalutesAndASalutingPlayerSpeedsTheHoldoutZone()
        {
            Game.Start();
            CharacterBody body = GameHost.SpawnSurvivor();
            EntityStateMachine machine = EntityStateMachine.FindByCustomName(body.gameObject, "Body");
            // He is set on the ground, because the salute waits for it.
            body.characterMotor.isGrounded = true;

            var zone = new GameObject("Zone").AddComponent<HoldoutZoneController>();
            // Ten frames with no salute give the plain rate of charge.
            GameHost.Step(10);
            float plain = zone.charge;

            Press(KeyCode.Alpha5);
            GameHost.Step(1);
            Assert.IsType<EmoteState>(machine.state);
            // The charge is zeroed and then measured over the same ten frames while he salutes.
            zone.charge = 0f;
            GameHost.Step(10);
            // Saluting gives 1.2× the plain gain; for example, 0.05 becomes 0.06.
            Assert.Equal(plain * 1.2f, zone.charge, 4);

            // Any movement ends it.
            body.inputBank.moveVector = Vector3.forward;
            // Two frames of movement end the emote.
            GameHost.Step(2);
            Assert.IsNotType<EmoteState>(machine.state);
            body.inputBank.moveVector = Vector3.zero;
            Object.Destroy(zone.gameObject);
        }

        [Fact]
        public void CapsLockShoutsThroughTheSoundEngine()
        {
            Game.Start();
            CharacterBody body = GameHost.SpawnSurvivor();
            // Only events posted after this count are searched.
            int from = AkSoundEngine.posted.Count;
            Press(KeyCode.CapsLock);
            Assert.True(Posted(HelldiverVoice.Exclamations, body.gameObject, from));
        }
    
        [Fact]
        public void WithTheEmotePluginTheRigIsImportedAndTheCapeKnowsWhenItEmotes()
        {
            Game.Start();
            CharacterBody body = GameHost.SpawnSurvivor();
            EmotesAPI.BoneMapper rig = body.GetComponentInChildren<EmotesAPI.BoneMapper>();
            // The bone mapper is the imported Helldiver rig.
            Assert.Equal("HelldiverEmoteRig", rig.name);
            HelldiverCapeSim cape = body.modelLocator.modelTransform.GetComponent<HelldiverCapeSim>();

            rig.PlayEmote("Dance");
            Assert.True(cape.emoteActive);
            // Playing "none" clears the cape's emote flag again.
            rig.PlayEmote("none");
            Assert.False(cape.emoteActive);
        }
    
        [Fact]
        public void EagleOneCallsTheRearmWhenAnEagleSlotRunsDry()
        {
            Game.Start();
            CharacterBody body = GameHost.SpawnSurvivor();
            // Slot 1 of the stratagem slots holds the Eagle Airstrike.
            GenericSkill eagle = body.GetComponent<StratagemSlots>().slots[1];
            Assert.Equal("HelldiversEagleAirstrike", eagle.skillDef.skillName);
            // Thirty frames pass before the event count is taken.
            GameHost.Step(30);
            int from = AkSoundEngine.posted.Count;

            eagle.stock = 0;
            // Once the slot is empty, 250 frames (5 s) are allowed for the rearm line.
            GameHost.Step(250);
            Assert.True(Posted("Play_VO_Eagle1_Rearm", body.gameObject, from));
            // Gives the slot its charges back.
            eagle.stock = 2;
        }

        [Fact]
        public void TheEscapeCallsTheShuttleAndPlaysTheExtractionMusicThenTheStingOnAWin()
        {
            Game.Start();
            CharacterBody body = GameHost.SpawnSurvivor();
            int from = AkSoundEngine.posted.Count;

            var escape = new GameObject("EscapeSequence").AddComponent<EscapeSequenceController>();
            // Starting a 120 s countdown begins the escape.
            escape.SetCountdownTime(120);
            GameHost.Step(30);
            // The music may be posted on any object, the shuttle line on the body.
            Assert.True(Posted("Play_Extraction_Music", null, from));
            Assert.True(Posted("Play_VO_MC_Shuttle", body.gameObject, from));

            // Past the line gap, the countdown crossing one minute calls it.
            GameHost.Step(200);
            // Dropping the countdown to 59 crosses the one-minute mark.
            escape.SetCountdownTime(59);
            GameHost.Step(1);
            Assert.True(Posted("Play_VO_MC_Evac1Min", body.gameObject, from));

            var win = ScriptableObject.CreateInstance<GameEndingDef>();
            // A winning ending.
            win.isWin = true;
            Run.instance.BeginGameOver(win);
            GameHost.Step(2);
            // The music stops and the sting plays.
            Assert.True(Posted("Stop_Extraction_Music", null, from));
            Assert.True(Posted("Play_Extraction_Sting", null, from));
            Object.Destroy(escape.gameObject);
        }
    
        [Fact]
        public void SuperDestroyersHangOverAStageAndTheTitleScreen()
        {
            Game.Start();
            CharacterBody body = GameHost.SpawnSurvivor();
            // The body is placed away from the origin, so the expected position follows his feet.
            body.transform.position = new Vector3(10f, 0f, 20f);

            GameHost.LoadScene("golemplains", true);
            GameHost.Step(1);
            // The newest of the found objects.
            GameObject ship = StandInLoop.FindAll("SuperDestroyerSky_0").Last();
            Assert.NotNull(ship);
            // The expected position is the foot position plus forward rotated by yaw, times dist,
            // raised by height.
            Vector3 expected = body.footPosition + Quaternion.Euler(0f, SuperDestroyerSky.yaw, 0f) * Vector3.forward * SuperDestroyerSky.dist + Vector3.up * SuperDestroyerSky.height;
            Assert.True((ship.transform.position - expected).magnitude < 0.01f);

            GameHost.LoadScene("title", false);
            // On the title screen the ship sits at a fixed menu position.
            Assert.Equal(SuperDestroyerSky.menuPos, StandInLoop.FindAll("SuperDestroyerMenu").Last().transform.position);
        }
    
        private static GameObject Part(string name, Transform parent = null)
        {
            var go = new GameObject(name);
            // SetParent with worldPositionStays false keeps the child at the parent's origin.
            if (parent) go.transform.SetParent(parent, false);
            return go;
        }

        [Fact]
        public void TheIntroGetsTheSuperDestroyerHelldiversNewSubtitlesAndASlowerTail()
        {
            Game.Start();
            // Builds a bare colony ship with its hull, a crew with a captain and dualies,
            // subtitles with a typewriter, and a timeline.
            GameObject colonyShip = Part("Colony Ship");
            MeshRenderer hull = Part("Hull", colonyShip.transform).AddComponent<MeshRenderer>();
            GameObject crew = Part("Crew");
            SkinnedMeshRenderer captain = Part("mdlCaptain", crew.transform).AddComponent<SkinnedMeshRenderer>();
            Part("mdlCommandoDualies", crew.transform);
            Part("mdlCommandoDualies (1)", crew.transform);
            // This "OLD" copy should not get a Helldiver.
            Part("mdlCommandoDualiesOLD", crew.transform);
            GameObject subtitles = Part("Subtitles");
            var typewriter = subtitles.AddComponent<RoR2.UI.TypewriteTextController>();
            // A delay of 0.1 lets the test check that it is shortened.
            typewriter.delayBetweenKeys = 0.1f;
            Part("Text", subtitles.transform).AddComponent<RoR2.UI.LanguageTextMeshController>().token = "CUTSCENE_INTRO_SUBTITLE_10";
            var timeline = colonyShip.AddComponent<UnityEngine.Playables.PlayableDirector>();
            // A 20 s timeline, so its last four seconds start at 16 s.
            timeline.duration = 20.0;
            Animator crewAnimator = crew.AddComponent<Animator>();

            GameHost.LoadScene("intro", false, colonyShip, crew, subtitles);

            // The original hull and captain renderers are turned off, and replacements appear
            // under the same parents.
            Assert.False(hull.enabled);
            Assert.NotNull(colonyShip.transform.Find("SuperDestroyerIntro"));
            Assert.False(captain.enabled);
            Assert.NotNull(crew.transform.Find("mdlCaptain_Helldiver"));
            Assert.NotNull(crew.transform.Find("mdlCommandoDualies_Helldiver"));
            Assert.NotNull(crew.transform.Find("mdlCommandoDualies (1)_Helldiver"));
            Assert.Null(crew.transform.Find("mdlCommandoDualiesOLD_Helldiver"));
            // The subtitle token now reads the new line.
            Assert.Equal("Too late? Son, we're right on time.", Language.GetString("CUTSCENE_INTRO_SUBTITLE_10"));
            Assert.True(typewriter.delayBetweenKeys < 0.1f);

            // The last four seconds play at two thirds speed.
            GameHost.Step(1);
            // At the start of the timeline the crew plays at full speed.
            Assert.Equal(1f, crewAnimator.speed);
            // 17 s falls inside the last four seconds (16–20 s).
            timeline.time = 17.0;
            GameHost.Step(1);
            Assert.Equal(2f / 3f, crewAnimator.speed, 4);
        }
    
        [Fact]
        public void ThePelicanReplacesTheRescueShipOnTheMoon()
        {
            Game.Start();
            GameObject zone = Part("Moon2DropshipZone");
            Transform ship = Part("escapeship", Part("RescueshipMoon", zone.transform).transform).transform;
            SkinnedMeshRenderer oldHull = Part("DropshipMesh", ship).AddComponent<SkinnedMeshRenderer>();
            // The old hull's longest side is 30 units, along z.
            oldHull.sharedMesh = new Mesh { bounds = new Bounds(Vector3.zero, new Vector3(4f, 3f, 30f)) };
            // The bone chain that the Pelican is attached under.
            Transform bone = Part("Base", Part("ROOT", Part("DropshipArmature", ship).transform).transform).transform;
            BoxCollider collision = Part("Collision", ship).AddComponent<BoxCollider>();

            GameHost.LoadScene("moon2", true, zone);

            // The old hull mesh and its collision box are turned off.
            Assert.False(oldHull.enabled);
            Assert.False(collision.enabled);
            Transform pelican = bone.Find("PelicanRescue");
            // The Pelican is 68% of the old ship's longest side (30 m); its own longest side is 20 m.
            Assert.Equal(30f / 20f * RescueShipSwap.sizeMult, pelican.localScale.x, 4);
            // Its walkable hull is the size of the scaled Pelican: the scale applies once.
            MeshCollider hull = pelican.GetComponentInChildren<MeshCollider>();
            // Compares the walkable hull's world length along z with that of the skinned mesh it
            // belongs to.
            SkinnedMeshRenderer skin = hull.GetComponentInParent<SkinnedMeshRenderer>();
            Assert.Equal(skin.sharedMesh.bounds.size.z * skin.transform.lossyScale.z, hull.sharedMesh.bounds.size.z * hull.transform.lossyScale.z, 4);
        }
    
        [Fact]
        public void TheSurvivorArrivesInTheHellpodSalutesAndIsReleasedToPodMusic()
        {
            Game.Start();
            int from = AkSoundEngine.posted.Count;
            // Spawned in a pod at a height of 50.
            CharacterBody body = GameHost.SpawnSurvivorInPod(new Vector3(0f, 50f, 0f), 55);
            VehicleSeat seat = body.currentVehicle;
            Assert.Equal("HelldiverPod(Clone)", seat.name);
            // The pod runs its "Main" machine and the rider his "Body" machine.
            EntityStateMachine pod = EntityStateMachine.FindByCustomName(seat.gameObject, "Main");
            EntityStateMachine rider = EntityStateMachine.FindByCustomName(body.gameObject, "Body");
            GameHost.Step(2);
            Assert.IsType<HellpodDescent>(pod.state);
            Assert.IsType<HellpodSalute>(rider.state);

            // The first stage's pod music, its track picked from the seed (55 -> track 3), in the closed-pod mix.
            Transform model = seat.GetComponent<HelldiverPodMarker>().model;
            Assert.True(Posted("Play_Pod_Music", model.gameObject, from));
            // objectValues holds the per-object values set on the pod model.
            Assert.True(AkSoundEngine.objectValues.TryGetValue(model.gameObject, out var values));
            Assert.Equal("track_3", values["Pod_Track"]);
            // A Pod_Open value of 0 is the closed-pod mix.
            Assert.Equal(0f, values["Pod_Open"]);

            // 120 frames (2.4 s) bring the pod down.
            GameHost.Step(120);
            Assert.IsType<HellpodLanded>(pod.state);
            // Two frames of interact ask to get out.
            body.inputBank.interact.down = true;
            GameHost.Step(2);
            body.inputBank.interact.down = false;
            Assert.IsType<HellpodRelease>(pod.state);
            // The open-pod mix is 100.
            Assert.Equal(100f, values["Pod_Open"]);
            // The rider plays Emote1 as he is released.
            Assert.True(body.modelLocator.modelTransform.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Emote1"));
            Assert.NotEmpty(StandInLoop.FindAll("HellpodHatch"));

            // 160 frames (3.2 s) later he has left the pod and is back in his main state.
            GameHost.Step(160);
            Assert.Null(body.currentVehicle);
            Assert.IsType<EntityStates.SurvivorPod.ReleaseFinished>(pod.state);
            Assert.IsType<EntityStates.GenericCharacterMain>(rider.state);
        }
    
        [Fact]
        public void OnDeathTheRagdollCarriesTheFeetOnTheCalves()
        {
            Game.Start();
            CharacterBody body = GameHost.SpawnSurvivor();
            Transform armature = body.modelLocator.modelTransform.Find("HelldiverArmature");
            // Before death, the foot hangs under the IK leg and the toe control under Core.
            Transform calf = armature.Find("Root/hip/Pelvis/Pelvis.L/Thigh.L/Calf.L");
            Transform foot = armature.Find("Root/Core/ToeControl.L/ToePivot.L/IKLeg.L/Foot.L");
            Transform toes = armature.Find("Root/Core/ToeControl.L");

            // 1e6 damage kills him outright.
            body.healthComponent.TakeDamage(new DamageInfo { damage = 1e6f });
            GameHost.Step(1);

            Assert.IsType<EntityStates.GenericCharacterDeath>(EntityStateMachine.FindByCustomName(body.gameObject, "Body").state);
            // Death moves the foot under the calf and the toe control under the foot.
            Assert.Same(calf, foot.parent);
            Assert.Same(foot, toes.parent);
            // The skinned mesh keeps updating while off screen.
            Assert.True(body.modelLocator.modelTransform.GetComponentInChildren<SkinnedMeshRenderer>().updateWhenOffscreen);
        }
    
        [Fact]
        public void AnAIHelldiverThrowsShootsDivesAndChasesByItsDrivers()
        {
            Game.Start();
            GameHost.SpawnSurvivor();
            // The AI master prefab is looked up by name.
            GameObject prefab = MasterCatalog.GetMasterPrefab(MasterCatalog.FindMasterIndex("HelldiversMonsterMaster"));
            // Far out along x, away from the origin.
            Vector3 at = new Vector3(500f, 0f, 0f);
            // On the player team, so the placed monster is its foe.
            CharacterMaster master = new MasterSummon { masterPrefab = prefab, position = at, preSpawnSetupCallback = m => m.teamIndex = TeamIndex.Player }.Perform();
            CharacterBody ai = master.GetBody();
            SkillLocator skills = ai.skillLocator;
            CharacterBody enemy = GameHost.PlaceEnemy(at + new Vector3(0f, 0f, 20f));
            GameHost.Step(5);
            // At 20 units it has thrown something from its secondary.
            Assert.True(skills.secondary.stock < skills.secondary.maxStock);

            enemy.transform.position = ai.transform.position + new Vector3(0f, 0f, 45f);
            GameHost.Step(50);
            // At 45 units it has fired its primary.
            Assert.True(skills.primary.stock < skills.primary.maxStock);

            enemy.transform.position = ai.transform.position + new Vector3(0f, 0f, 5f);
            GameHost.Step(50);
            // At 5 units it has used its utility.
            Assert.True(skills.utility.stock < skills.utility.maxStock);

            enemy.transform.position = ai.transform.position + new Vector3(0f, 0f, 200f);
            GameHost.Step(2);
            // At 200 units it moves straight toward the enemy along +z, sprinting.
            Assert.True(Vector3.Angle(Vector3.forward, ai.inputBank.moveVector) < 1f);
            Assert.True(ai.inputBank.sprint.down);
            Object.Destroy(master.gameObject);
            Object.Destroy(ai.gameObject);
            Object.Destroy(enemy.gameObject);
        }
    
        [Fact]
        public void AHeldItemShowsItsDisplayOnTheModelByTheSurvivorsRules()
        {
            Game.Start();
            CharacterBody body = GameHost.SpawnSurvivor();
            CharacterModel model = body.modelLocator.modelTransform.GetComponent<CharacterModel>();
            // There is one rule group per key asset.
            Assert.Equal(ItemDisplays.KeyAssets.Count, model.itemDisplayRuleSet.keyAssetRuleGroups.Length);
            Transform chest = model.GetComponent<ChildLocator>().FindChild("Chest");
            // Counts the chest's children so the new display can be found afterwards.
            int before = chest.childCount;

            body.inventory.GiveItemPermanent(RoR2Content.Items.AlienHead, 1);
            GameHost.Step(1);
            // The item adds exactly one child under the chest, and its name and local position are
            // checked against the survivor's rule.
            Assert.Equal(before + 1, chest.childCount);
            Transform display = chest.GetChild(before);
            Assert.Equal("da42c73aefb9b8c4696df6bed0f914ef(Clone)", display.name);
            Assert.Equal(new Vector3(-0.2032755f, 0.4167157f, -0.1571796f), display.localPosition);
        }
    
        [Fact]
        public void TheVoiceCallsOutPingedEnemiesTheTeleporterAndTheRunStart()
        {
            Game.Start();
            CharacterBody body = GameHost.SpawnSurvivor();
            int from = AkSoundEngine.posted.Count;

            PingerController pinger = body.master.GetComponent<PingerController>();
            CharacterBody ally = GameHost.PlaceEnemy(new Vector3(0f, 0f, 10f));
            // A body on the player team.
            ally.teamComponent.teamIndex = TeamIndex.Player;
            pinger.SetCurrentPing(new PingerController.PingInfo { active = true, targetGameObject = ally.gameObject });
            // Pinging an ally gives no callout.
            Assert.False(Posted(HelldiverVoice.EnemyCallout, null, from));
            CharacterBody enemy = GameHost.PlaceEnemy(new Vector3(0f, 0f, 10f));
            pinger.SetCurrentPing(new PingerController.PingInfo { active = true, targetGameObject = enemy.gameObject });
            // Pinging an enemy posts the callout on the body.
            Assert.True(Posted(HelldiverVoice.EnemyCallout, body.gameObject, from));

            // Only an idle teleporter draws the line.
            var teleporter = new GameObject("Teleporter").AddComponent<TeleporterInteraction>();
            // Interacting with an idle teleporter posts the line.
            GlobalEventManager.RaiseInteraction(body.GetComponent<Interactor>(), teleporter, teleporter.gameObject);
            Assert.True(Posted(HelldiverVoice.Teleporter, body.gameObject, from));
            // The interaction begins, so the teleporter is no longer idle.
            teleporter.OnInteractionBegin(body.GetComponent<Interactor>());
            int lines = AkSoundEngine.posted.Count(p => p.Key == HelldiverVoice.Teleporter);
            GlobalEventManager.RaiseInteraction(body.GetComponent<Interactor>(), teleporter, teleporter.gameObject);
            // A second interaction adds no further line.
            Assert.Equal(lines, AkSoundEngine.posted.Count(p => p.Key == HelldiverVoice.Teleporter));

            // Getting ready in character select posts the run-start line.
            new GameObject("CharacterSelect").AddComponent<RoR2.UI.CharacterSelectController>().ClientSetReady();
            Assert.True(Posted(HelldiverVoice.RunStart, null, from));
            Object.Destroy(teleporter.gameObject);
            Object.Destroy(ally.gameObject);
            Object.Destroy(enemy.gameObject);
        }

        // ---- the rules the jobs rest on ----

        [Fact]
        public void VoiceLinesKeepTheirGapsAndCooldownsAndTheVolumesMuteByAmount()
        {
            Game.Start();
            CharacterBody body = GameHost.SpawnSurvivor();
            HealthComponent health = body.healthComponent;
            int from = AkSoundEngine.posted.Count;
            // Counts the Pain events posted on this body since `from`.
            int Pains() => AkSoundEngine.posted.Skip(from).Count(p => p.Key == HelldiverVoice.Pain && p.Value == body.gameObject);

            // Pain only at or below 30% health, then not again within its cooldown; death always speaks.
            health.TakeDamage(new DamageInfo { damage = health.fullCombinedHealth * 0.5f });
            Assert.Equal(0, Pains());
            // A further 25% leaves 25%, which is at or below 30%, so one line.
            health.TakeDamage(new DamageInfo { damage = health.fullCombinedHealth * 0.25f });
            Assert.Equal(1, Pains());
            // 100 frames (2 s) later the cooldown is still running.
            GameHost.Step(100);
            // Dropping to 15% adds nothing while the cooldown lasts.
            health.TakeDamage(new DamageInfo { damage = health.fullCombinedHealth * 0.1f });
            Assert.Equal(1, Pains());
            // The killing blow adds a second line despite the cooldown.
            health.TakeDamage(new DamageInfo { damage = health.fullCombinedHealth });
            Assert.Equal(2, Pains());

            // A volume of 80 sends 20 to the mute RTPC, and 0 (off) sends 100.
            float voice = HelldiversConfig.voiceVolume.Value, pod = HelldiversConfig.podMusicVolume.Value;
            HelldiversConfig.voiceVolume.Value = 80f;
            HelldiversConfig.podMusicVolume.Value = 0f;
            // Setting the config value updates the RTPC with no step in between.
            Assert.Equal(20f, AkSoundEngine.rtpcValues["VO_Mute"]);
            Assert.Equal(100f, AkSoundEngine.rtpcValues["PodMusic_Mute"]);
            // Puts the config values back for later tests.
            HelldiversConfig.voiceVolume.Value = voice;
            HelldiversConfig.podMusicVolume.Value = pod;
        }

        [Fact]
        public void TheSaluteWaitsForTheGroundAndTheChatAndCountsOnlyInsideTheZone()
        {
            Game.Start();
            CharacterBody body = GameHost.SpawnSurvivor();
            EntityStateMachine machine = EntityStateMachine.FindByCustomName(body.gameObject, "Body");
            var far = new GameObject("Zone").AddComponent<HoldoutZoneController>();
            // A zone 50 units away, which is not where he stands.
            far.transform.position = new Vector3(0f, 0f, 50f);

            // In the air (a jump), then back on the ground.
            body.characterMotor.velocity = Vector3.up * 5f;
            // He is off the ground, so the key does nothing.
            Press(KeyCode.Alpha5);
            GameHost.Step(1);
            Assert.IsNotType<EmoteState>(machine.state);
            // Sixty frames let him land again.
            GameHost.Step(60);

            var events = new GameObject("EventSystem").AddComponent<UnityEngine.EventSystems.EventSystem>();
            // With a chat input field selected, the key is ignored.
            events.SetSelectedObject(new GameObject("Chat").AddComponent<TMPro.TMP_InputField>().gameObject);
            Press(KeyCode.Alpha5);
            GameHost.Step(1);
            Assert.IsNotType<EmoteState>(machine.state);
            // Removing the event system frees the key.
            Object.Destroy(events.gameObject);
            GameHost.Step(1);

            Press(KeyCode.Alpha5);
            GameHost.Step(1);
            Assert.IsType<EmoteState>(machine.state);
            far.charge = 0f;
            GameHost.Step(10);
            // The charge matches the zone's plain rate, 10 × 0.02 / baseChargeDuration with no
            // salute bonus; a 60 s duration would give about 0.00333.
            Assert.Equal(10 * 0.02f / far.baseChargeDuration, far.charge, 5);

            // Leaving the ground ends it.
            body.characterMotor.velocity = Vector3.up * 5f;
            // Three frames after the upward velocity is set, the emote is over.
            GameHost.Step(3);
            Assert.IsNotType<EmoteState>(machine.state);
            Object.Destroy(far.gameObject);
        }

        [Fact]
        public void TheRadioSpeaksOnlyForEaglesAndALostRunOrANewStageStopsTheMusic()
        {
            Game.Start();
            CharacterBody body = GameHost.SpawnSurvivor();
            // Slot 0 holds an orbital stratagem.
            GenericSkill orbital = body.GetComponent<StratagemSlots>().slots[0];
            GameHost.Step(30);
            int from = AkSoundEngine.posted.Count;
            orbital.stock = 0;
            // 300 frames (6 s) with an empty orbital slot bring no Eagle rearm line.
            GameHost.Step(300);
            Assert.False(Posted("Play_VO_Eagle1_Rearm", null, from));
            orbital.stock = 1;

            var escape = new GameObject("EscapeSequence").AddComponent<EscapeSequenceController>();
            escape.SetCountdownTime(120);
            GameHost.Step(200);
            // The countdown going back up is a new escape: the shuttle is called again.
            escape.SetCountdownTime(12);
            GameHost.Step(200);
            // The countdown goes from 120 down to 12 and back up to 120.
            escape.SetCountdownTime(120);
            GameHost.Step(30);
            Assert.Equal(2, AkSoundEngine.posted.Skip(from).Count(p => p.Key == "Play_VO_MC_Shuttle"));

            // A default ending is not a win, so the music stops without the sting.
            Run.instance.BeginGameOver(ScriptableObject.CreateInstance<GameEndingDef>());
            GameHost.Step(2);
            Assert.True(Posted("Stop_Extraction_Music", null, from));
            Assert.False(Posted("Play_Extraction_Sting", null, from));

            GameHost.SpawnSurvivor();
            // A new body and a new stage.
            GameHost.LoadScene("golemplains", true);
            GameHost.Step(2);
            from = AkSoundEngine.posted.Count;
            // A new countdown starts the music again.
            escape.SetCountdownTime(100);
            GameHost.Step(2);
            Assert.True(Posted("Play_Extraction_Music", null, from));
            // Loading the next stage stops it.
            GameHost.LoadScene("golemplains", true);
            GameHost.Step(2);
            Assert.True(Posted("Stop_Extraction_Music", null, from));
            Object.Destroy(escape.gameObject);
        }

        [Fact]
        public void PodMusicPlaysOnlyOnTheFirstStageWithItsVolumeOnTheRiderWaitsForTheLandingAndTheImpactLevelsThePod()
        {
            Game.Start();
            int from = AkSoundEngine.posted.Count;
            // Spawned in a pod at the origin.
            CharacterBody body = GameHost.SpawnSurvivorInPod(Vector3.zero);
            // One cleared stage means this is not the first stage, so there is no pod music.
            Run.instance.stageClearCount = 1;
            GameHost.Step(2);
            Assert.False(Posted("Play_Pod_Music", null, from));

            // Asking out during the fall does nothing.
            body.inputBank.interact.down = true;
            GameHost.Step(2);
            body.inputBank.interact.down = false;
            // He is still in the pod after asking to get out during the fall.
            Assert.NotNull(body.currentVehicle);

            // The ground impact levels a tilted pod's model, keeping its heading.
            Transform pod = body.currentVehicle.transform;
            Transform model = pod.GetComponent<HelldiverPodMarker>().model;
            // The pod is tilted on all three axes.
            pod.rotation = Quaternion.Euler(20f, 30f, 10f);
            var impact = new AnimationEvent { functionName = "CreatePrefab", objectReferenceParameter = new GameObject("PodGroundImpact") };
            // Fires the CreatePrefab event with a PodGroundImpact object on the pod's animator.
            pod.Find("Base/mdlEscapePod").GetComponent<Animator>().FireEvent(impact);
            GameHost.Step(1);
            // The model stands upright and faces the tilted forward flattened onto the ground
            // plane.
            Assert.True(Vector3.Angle(Vector3.up, model.up) < 0.01f);
            Assert.True(Vector3.Angle(Vector3.ProjectOnPlane(Quaternion.Euler(20f, 30f, 10f) * Vector3.forward, Vector3.up), model.forward) < 0.01f);

            float volume = HelldiversConfig.podMusicVolume.Value;
            // At volume 0 a new pod posts no music.
            HelldiversConfig.podMusicVolume.Value = 0f;
            GameHost.SpawnSurvivorInPod(Vector3.zero);
            GameHost.Step(2);
            Assert.False(Posted("Play_Pod_Music", null, from));
            HelldiversConfig.podMusicVolume.Value = volume;
            // Restores the volume and spawns a plain survivor for later tests.
            GameHost.SpawnSurvivor();
        }

        [Fact]
        public void NoShipsOverSkylessScenesAndTheFleetWaitsForTheBody()
        {
            Game.Start();
            GameHost.SpawnSurvivor();
            // The number of sky ships before loading.
            int ships = StandInLoop.FindAll("SuperDestroyerSky_0").Length;
            // The bazaar gets no ship.
            GameHost.LoadScene("bazaar", true);
            GameHost.Step(1);
            Assert.Equal(ships, StandInLoop.FindAll("SuperDestroyerSky_0").Length);

            Run.StartRun(GameHost.Survivor);
            GameHost.LoadScene("golemplains", true);
            // A fresh run's stage with no body yet gets no ship.
            GameHost.Step(1);
            Assert.Equal(ships, StandInLoop.FindAll("SuperDestroyerSky_0").Length);
            // Spawning the body adds one ship.
            LocalUserManager.GetFirstLocalUser().cachedMaster.SpawnBody(Vector3.zero, Quaternion.identity);
            Assert.Equal(ships + 1, StandInLoop.FindAll("SuperDestroyerSky_0").Length);
            GameHost.SpawnSurvivor();
        }

        [Fact]
        public void TheIntroStaysVanillaWhenTurnedOffAndTheOutroPelicanFliesInSpace()
        {
            Game.Start();
            // With the custom intro off, the colony ship is left alone; the setting is turned back
            // on right after the load.
            HelldiversStaticValues.customIntroEnabled = false;
            GameObject colonyShip = Part("Colony Ship");
            GameHost.LoadScene("intro", false, colonyShip);
            HelldiversStaticValues.customIntroEnabled = true;
            Assert.Null(colonyShip.transform.Find("SuperDestroyerIntro"));

            // The outro's space set, with a ship that has the armature and Base bone.
            GameObject set = Part("Set 2 - Space");
            Transform ship = Part("Dropship, Space", set.transform).transform;
            SkinnedMeshRenderer oldHull = Part("DropshipMesh", ship).AddComponent<SkinnedMeshRenderer>();
            oldHull.sharedMesh = new Mesh { bounds = new Bounds(Vector3.zero, new Vector3(4f, 3f, 30f)) };
            Transform bone = Part("Base", Part("ROOT", Part("DropshipArmature", ship).transform).transform).transform;
            // A ship without its rig is left alone.
            GameObject moonSet = Part("Set 1 - Moon Surface");
            // A moon-surface ship with no armature.
            SkinnedMeshRenderer bare = Part("DropshipMesh", Part("Dropship", moonSet.transform).transform).AddComponent<SkinnedMeshRenderer>();

            GameHost.LoadScene("outro", false, set, moonSet);
            Transform pelican = bone.Find("PelicanRescue");
            // The Pelican takes the configured rotation followed by a further 180° about z.
            Assert.Equal(Quaternion.Euler(RescueShipSwap.euler) * Quaternion.Euler(0f, 0f, 180f), pelican.localRotation);
            // The ship without a rig keeps its renderer on.
            Assert.True(bare.enabled);
            // The Pelican in space has no walkable collider.
            Assert.Null(pelican.GetComponentInChildren<MeshCollider>());
        }
    }
}
