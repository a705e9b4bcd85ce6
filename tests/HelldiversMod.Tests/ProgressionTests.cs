/*
 * Tests how the Helldiver plug-in turns play into deeds, stats, achievements and unlocks, and how
 * the True Democracy artifact and the config options change skills, tokens and friendly fire. Each
 * test starts the plug-in through Game.Start and usually makes a fresh user profile and spawns the
 * survivor. It then moves frames along with GameHost.Step and checks the profile, the stat sheets
 * or the skill definitions. The catalogs, the artifact state, the config entries and the event
 * handlers are static, so a test that switches one of them puts it back, often in a finally block.
 * Several tests end by spawning a new survivor, which the artifact test shows begins a new run.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BepInEx.Configuration;
using HelldiversMod.Survivors.Helldiver;
using HelldiversMod.Survivors.Helldiver.Components;
using Host;
using RoR2;
using RoR2.Projectile;
using RoR2.Skills;
using RoR2.Stats;
using RoR2.UI;
using UnityEngine;
using Xunit;

namespace HelldiversMod.Tests
{
    public class ProgressionTests
    {
        /// <summary>
        /// Looks up an unlockable by its identifier. Tests compare it with the defs that skills and
        /// skins carry, so an Assert.Same proves that the catalog and the choice hold one object.
        /// </summary>
        private static UnlockableDef Unlock(string id) => UnlockableCatalog.GetUnlockableDef(id);

        /// <summary>
        /// Finds the one GenericSkill whose skillName is the slot, then the one variant in its
        /// family whose skill is named skillName. Single throws if either is missing or repeated,
        /// so a renamed slot or skill fails the test at once.
        /// </summary>
        private static SkillFamily.Variant Variant(CharacterBody body, string slot, string skillName) =>
            body.GetComponents<GenericSkill>().Single(s => s.skillName == slot).skillFamily.variants.Single(v => v.skillDef.skillName == skillName);

        /// <summary>
        /// Holds primary fire for the given number of frames (30 by default), then releases it and
        /// steps one more frame so the release is seen before the test checks results.
        /// </summary>
        private static void Fire(CharacterBody body, Vector3 direction, int frames = 30)
        {
            body.inputBank.aimDirection = direction;
            body.inputBank.skill1.down = true;
            GameHost.Step(frames);
            body.inputBank.skill1.down = false;
            GameHost.Step(1);
        }

        [Fact]
        public void ServiceRecordTurnsShotsAndKillsIntoDeedsCountedInTheUsersStats()
        {
            Game.Start();
            UserProfile profile = GameHost.NewProfile();
            CharacterBody body = GameHost.SpawnSurvivor();
            // The only enemy the shots can hit, 3 units ahead with 1 health. The test expects
            // exactly one CloseKill from it.
            GameHost.PlaceEnemy(body.corePosition + Vector3.forward * 3f, 1f);
            var deeds = new List<Deed>();
            // Every deed must name this survivor's master. The value argument is ignored here.
            System.Action<CharacterMaster, Deed, float> listen = (m, d, v) => { Assert.Same(body.master, m); deeds.Add(d); };
            ServiceRecord.onDeed += listen;
            Fire(body, Vector3.forward);

            // A blow with the beacon itself as attacker has no attacker master: the beacon's owner gets the stratagem kill.
            CharacterBody far = GameHost.PlaceEnemy(body.corePosition + Vector3.forward * 40f, 1f);
            // Fires the orbital precision stratagem's beacon as a projectile owned by the
            // survivor, then finds it as the one projectile of that owner that carries
            // StratagemOnImpact.
            ProjectileManager.instance.FireProjectile(new FireProjectileInfo { projectilePrefab = StratagemCatalog.Get(StratagemType.OrbitalPrecision).Beacon(), position = body.aimOrigin, rotation = Quaternion.identity, owner = body.gameObject });
            GameObject beacon = Object.FindObjectsOfType<ProjectileController>().Single(p => p.owner == body.gameObject && p.GetComponent<StratagemOnImpact>()).gameObject;
            // The far enemy has 1 health, so this 10-damage blow with the beacon as attacker and
            // inflictor is a kill.
            far.healthComponent.TakeDamage(new DamageInfo { attacker = beacon, inflictor = beacon, damage = 10f, position = far.corePosition });
            // Destroyed at once rather than at the end of a frame, so the beacon does nothing more
            // in this test.
            Object.DestroyImmediate(beacon);
            // Unsubscribed before any assert, so a failed assert cannot leave this handler on the
            // static event for later tests.
            ServiceRecord.onDeed -= listen;
            Assert.Equal(1, deeds.Count(d => d == Deed.StratagemKill));

            Assert.Equal(1, deeds.Count(d => d == Deed.CloseKill));
            int rounds = deeds.Count(d => d == Deed.RoundFired);
            // Thirty frames of held fire must give more than one RoundFired deed.
            Assert.True(rounds > 1);
            Assert.Equal("talvoTiaRoundsFired", HelldiversStats.For(Deed.RoundFired).name);
            // The profile's stat sheet holds the same count as the deeds heard, so each RoundFired
            // adds exactly one.
            Assert.Equal((ulong)rounds, profile.statSheet.GetStatValueULong(HelldiversStats.For(Deed.RoundFired)));
            // The kill also reaches the master's run stats, not only the profile.
            Assert.Equal(1UL, body.master.playerStatsComponent.currentStats.GetStatValueULong(HelldiversStats.For(Deed.CloseKill)));
        }

        [Fact]
        public void AWonRunGrantsItsClearAchievementsAndTheirSkinsAndBraschTacticsNeedsTheArtifact()
        {
            Game.Start();
            UserProfile profile = GameHost.NewProfile();
            CharacterBody body = GameHost.SpawnSurvivor();
            // Set after the spawn. The clear achievements read it when EndRun(true) ends the run.
            Run.instance.ruleBook.difficulty = DifficultyIndex.Hard;
            GameHost.EndRun(true);
            Assert.True(profile.HasAchievement(HelldiversUnlockables.DecoratedVeteran));
            Assert.True(profile.HasAchievement(HelldiversUnlockables.HeroOfSuperEarth));
            // A won Hard run grants both clear achievements, but Brasch Tactics is still missing
            // because the artifact was off.
            Assert.False(profile.HasAchievement(HelldiversUnlockables.BraschTactics));
            // The skin whose unlock is SkinDP00 must now be unlocked on the profile, so an
            // achievement's reward reaches a skin.
            SkinDef dp00 = body.GetComponentInChildren<ModelSkinController>(true).skins.Single(s => s.unlockableDef == Unlock(HelldiversUnlockables.SkinDP00));
            Assert.True(profile.HasUnlockable(dp00.unlockableDef));

            // A second run on the same profile, with True Democracy on. The artifact is switched
            // off straight after the run so later code doesn't see it.
            body = GameHost.SpawnSurvivor();
            RunArtifactManager.instance.SetArtifactEnabled(TrueDemocracy.artifactDef, true);
            Run.instance.ruleBook.difficulty = DifficultyIndex.Hard;
            GameHost.EndRun(true);
            RunArtifactManager.instance.SetArtifactEnabled(TrueDemocracy.artifactDef, false);
            Assert.True(profile.HasAchievement(HelldiversUnlockables.BraschTactics));
            // Brasch Tactics' reward is the SEAF Reinforcements stratagem's unlock.
            Assert.True(profile.HasUnlockable(Variant(body, "StratagemSlot1", "HelldiversSEAFReinforcements").unlockableDef));
        }

        [Fact]
        public void ALifetimeMilestoneGrantsWhenItsStatReachesTheRequirement()
        {
            Game.Start();
            UserProfile profile = GameHost.NewProfile();
            CharacterBody body = GameHost.SpawnSurvivor();
            UnlockableDef supplyDrop = Variant(body, "StratagemSlot1", "HelldiversSupplyDrop").unlockableDef;
            // One call short of Requirement.weaponsEmptied: with a requirement of N, the first N-1
            // calls leave Supply Drop locked, and the Nth grants Whole Class and the stratagem.
            for (ulong i = 1; i < Requirement.weaponsEmptied; i++) ServiceRecord.WeaponEmptied(body.gameObject);
            Assert.False(profile.HasUnlockable(supplyDrop));
            ServiceRecord.WeaponEmptied(body.gameObject);
            Assert.True(profile.HasAchievement(HelldiversUnlockables.WholeClass));
            Assert.True(profile.HasUnlockable(supplyDrop));
        }

        [Fact]
        public void ATrackedFeatGrantsOnItsDeedFromOneKill()
        {
            Game.Start();
            UserProfile profile = GameHost.NewProfile();
            CharacterBody body = GameHost.SpawnSurvivor();
            UnlockableDef diligence = Variant(body, "Primary", "HelldiversDiligenceCS").unlockableDef;
            Assert.False(profile.HasUnlockable(diligence));
            // An enemy 110 units ahead. Killing it with the shots must be enough for Reach Out and
            // the Diligence CS primary.
            GameHost.PlaceEnemy(body.corePosition + Vector3.forward * 110f, 1f);
            Fire(body, Vector3.forward);
            Assert.True(profile.HasAchievement(HelldiversUnlockables.ReachOut));
            Assert.True(profile.HasUnlockable(diligence));
        }

        [Fact]
        public void TheArtifactOfTrueDemocracyTurnsOnTheDiveRollAndItsStratagemCharges()
        {
            Game.Start();
            CharacterBody body = GameHost.SpawnSurvivor();
            SkillDef dive = Variant(body, "Utility", "HelldiversDive").skillDef;
            StratagemProfile strafing = StratagemCatalog.Get(StratagemType.EagleStrafing);
            Assert.False(TrueDemocracy.Active);
            // Base values with the artifact off: the dive has 2 charges and Eagle Strafing
            // recharges in 45 seconds.
            Assert.Equal((2, 45f), (dive.baseMaxStock, strafing.SkillDef.baseRechargeInterval));

            // The same def objects read above are changed in place: the dive runs DiveRoll with 1
            // key-press charge every 3 seconds, and Strafing gets 4 charges, refilling all 4 every
            // 150 seconds.
            RunArtifactManager.instance.SetArtifactEnabled(TrueDemocracy.artifactDef, true);
            Assert.True(TrueDemocracy.Active);
            Assert.Equal(typeof(HelldiversMod.Survivors.Helldiver.SkillStates.DiveRoll), dive.activationState.stateType);
            Assert.Equal((1, 3f, true), (dive.baseMaxStock, dive.baseRechargeInterval, dive.mustKeyPress));
            Assert.Equal((4, 4, 150f), (strafing.SkillDef.baseMaxStock, strafing.SkillDef.rechargeStock, strafing.SkillDef.baseRechargeInterval));

            // A new run without it ends it.
            GameHost.SpawnSurvivor();
            Assert.False(TrueDemocracy.Active);
            // The defs read earlier show their base values again, so the change is undone on the
            // shared defs. Strafing's base is 3 charges.
            Assert.Equal((2, 3, 45f), (dive.baseMaxStock, strafing.SkillDef.baseMaxStock, strafing.SkillDef.baseRechargeInterval));
        }

        [Fact]
        public void TokensCarryTheTrueDemocracyChargesOnlyWhileTheArtifactIsOn()
        {
            Game.Start();
            GameHost.SpawnSurvivor();
            // The token itself stays the same. The text Language returns for it shows 3 charges
            // with the artifact off and 4 with it on, and goes back when the artifact is switched
            // off.
            string token = StratagemCatalog.Get(StratagemType.EagleStrafing).SkillDef.skillDescriptionToken;
            Assert.Equal("Helldiver", Language.GetString("CALDAREX_HELLDIVER_NAME"));
            Assert.Contains("3 charges", Language.GetString(token));
            RunArtifactManager.instance.SetArtifactEnabled(TrueDemocracy.artifactDef, true);
            Assert.Contains("4 charges", Language.GetString(token));
            RunArtifactManager.instance.SetArtifactEnabled(TrueDemocracy.artifactDef, false);
            Assert.Contains("3 charges", Language.GetString(token));
        }

        [Fact]
        public void NetworkMessagesRoundTripBetweenServerAndClient()
        {
            Game.Start();
            CharacterBody body = GameHost.SpawnSurvivor();
            NetworkUser user = LocalUserManager.GetFirstLocalUser().currentNetworkUser;
            var heard = new List<string>();
            // Records whether the approved id is the local user's network id.
            System.Action<uint> approved = id => heard.Add("approved " + (id == user.netId.Value));
            // Records the flag a denial carries.
            System.Action<uint, bool> denied = (id, again) => heard.Add("denied " + again);
            StratagemHeroNet.OnStartApproved += approved;
            StratagemHeroNet.OnStartDenied += denied;
            uint coins = user.lunarCoins;
            // With the coins set to 1, the first request is approved and the second is denied with
            // its flag true. The user's own coins are put back once both requests are done.
            user.lunarCoins = 1;
            StratagemHeroNet.ServerRequestStart(user);
            StratagemHeroNet.ServerRequestStart(user);
            StratagemHeroNet.OnStartApproved -= approved;
            StratagemHeroNet.OnStartDenied -= denied;
            user.lunarCoins = coins;
            Assert.Equal(new[] { "approved True", "denied True" }, heard);
            var stage = new GameObject("Stage").AddComponent<Stage>();
            GameHost.Step(1);
            Object.Destroy(stage.gameObject);

            // On a client: a bark goes to the server, which plays it (its line gap then holds the
            // next), and a landed grenade settles where the server says.
            GameObject grenade = Object.Instantiate(HelldiversAssets.stunGrenadeProjectilePrefab);
            // Names the grenade by its network id and gives it a position away from where it was
            // made.
            var landed = new ProjectileLandedNet.Landed { netId = grenade.GetComponent<UnityEngine.Networking.NetworkIdentity>().netId.Value, position = new Vector3(4f, 0f, 9f), rotation = Quaternion.identity };
            GameHost.Step(100);
            // With NetworkServer.active off, the two calls below run as a client would. The
            // finally block turns it back on even if a call throws, since the flag is static.
            UnityEngine.Networking.NetworkServer.active = false;
            try
            {
                HelldiverVoice.Request(body, HelldiverVoice.SupportCallin, 0f);
                R2API.Networking.Interfaces.NetMessageExtensions.Send(landed, R2API.Networking.NetworkDestination.Clients);
            }
            finally { UnityEngine.Networking.NetworkServer.active = true; }
            // Back on the server, the same line is refused: the request sent as a client played
            // it, and its line gap still holds.
            Assert.False(HelldiverVoice.Say(body, HelldiverVoice.SupportCallin, 0f));
            // The grenade moved to the message's position and its BuffWard is on, so the landed
            // message settled it.
            Assert.Equal(new Vector3(4f, 0f, 9f), grenade.transform.position);
            Assert.True(grenade.GetComponent<BuffWard>().enabled);
            Object.Destroy(grenade);
        }

        [Fact]
        public void WithRiskOfOptionsEveryOptionIsOnTheSettingsScreenAndChangesItsEntry()
        {
            Game.Start();
            // The icon and description are set when the plug-in starts.
            Assert.Equal("texHelldiversIcon", RiskOfOptions.ModSettingsManager.ModIcon.name);
            Assert.StartsWith("Remember, altering the Super Earth", RiskOfOptions.ModSettingsManager.ModDescription);

            // The manager's list is static and already holds options from plug-in start. Counting
            // it first lets the test take only the options this Init call adds.
            int before = RiskOfOptions.ModSettingsManager.Options.Count;
            string path = Path.Combine(Game.ConfigFolder, "options.cfg");
            HelldiversConfig.Init(new ConfigFile(path, true));
            var added = RiskOfOptions.ModSettingsManager.Options.Skip(before).ToList();
            // The expected order: the three volumes, dial input, each quick key, then the
            // remaining entries. The added options must match it one by one.
            var entries = new ConfigEntryBase[] { HelldiversConfig.voiceVolume, HelldiversConfig.radioVolume, HelldiversConfig.podMusicVolume, HelldiversConfig.dialInput }
                .Concat(HelldiversConfig.quickKeys).Concat(new ConfigEntryBase[] { HelldiversConfig.dialShowCodesAlways, HelldiversConfig.customIntro,
                    HelldiversConfig.shoulderCamera, HelldiversConfig.unlockEverything, HelldiversConfig.friendlyFireDisabled });
            Assert.Equal(entries, added.Select(o => o.ConfigEntry));
            // Every added option must carry a non-empty description.
            Assert.All(added, o => Assert.False(string.IsNullOrEmpty(o.ConfigEntry.Description.Description)));
            // Unlock Everything's option is marked as needing a restart.
            Assert.True(added.Single(o => o.ConfigEntry == HelldiversConfig.unlockEverything).Config.restartRequired);

            // The screen's checkbox writes the entry: the setting applies and is saved.
            ((RiskOfOptions.Options.CheckBoxOption)added.Single(o => o.ConfigEntry == HelldiversConfig.friendlyFireDisabled)).ConfigEntry.BoxedValue = true;
            Assert.True(HelldiversStaticValues.friendlyFireDisabled);
            Assert.Contains("Disable Friendly Fire = true", File.ReadAllText(path));
            // Set back through the entry itself, so the static flag goes off again for later
            // tests.
            HelldiversConfig.friendlyFireDisabled.Value = false;
        }

        [Fact]
        public void WithCleanestHudTheDialPanelRebuildsWhenItFinishes()
        {
            Game.Start();
            CharacterBody body = GameHost.SpawnSurvivor();
            // A minimal HUD: a main container holding a bar with one equipment icon and one skill
            // icon. The dial panel is then looked for as a child of that bar.
            var hudObject = new GameObject("HUD", typeof(RectTransform));
            HUD hud = hudObject.AddComponent<HUD>();
            hud.mainContainer = new GameObject("MainContainer", typeof(RectTransform));
            hud.mainContainer.transform.SetParent(hudObject.transform, false);
            var bar = new GameObject("Bar", typeof(RectTransform));
            bar.transform.SetParent(hud.mainContainer.transform, false);
            var equipment = new GameObject("EquipmentIcon", typeof(RectTransform));
            equipment.transform.SetParent(bar.transform, false);
            hud.equipmentIcons = new[] { equipment.AddComponent<RoR2.UI.EquipmentIcon>() };
            var skill = new GameObject("SkillIcon", typeof(RectTransform));
            skill.transform.SetParent(bar.transform, false);
            hud.skillIcons = new[] { skill.AddComponent<RoR2.UI.SkillIcon>() };
            hud.targetMaster = body.master;
            // Three frames with the HUD targeting the survivor's master are enough for the panel
            // to appear under the bar.
            GameHost.Step(3);
            Transform panel = bar.transform.Find("StratagemDialPanel");
            Assert.NotNull(panel);

            // A HUD that has just woken, with no target yet, is rearranged too.
            var waking = new GameObject("WakingHUD", typeof(RectTransform)).AddComponent<HUD>();
            // CleanestHud's finishing call is what must cause the rebuild.
            CleanestHud.HudChanges.HudStructure.FinishHudStructureEdits();
            GameHost.Step(3);
            Transform rebuilt = bar.transform.Find("StratagemDialPanel");
            // A destroyed Unity object tests false: the old panel is gone, and a new panel with
            // the same name now sits under the bar.
            Assert.False(panel);
            Assert.True(rebuilt);
            Object.Destroy(hudObject);
            Object.Destroy(waking.gameObject);
            // One more frame so the destroyed HUDs are gone before the next test.
            GameHost.Step(1);
        }

        [Fact]
        public void DeedValuesAreRunTotalsAndAFeatNeedsOneReportAtItsMark()
        {
            Game.Start();
            UserProfile profile = GameHost.NewProfile();
            CharacterBody body = GameHost.SpawnSurvivor();
            UnlockableDef stim = Variant(body, "Utility", "HelldiversStim").unlockableDef;
            HealthComponent health = body.healthComponent;
            var healed = new List<float>();
            // Keeps only Healed deeds, with their values.
            System.Action<CharacterMaster, Deed, float> listen = (m, d, v) => { if (d == Deed.Healed) healed.Add(v); };
            ServiceRecord.onDeed += listen;
            // Four heals of 90% of full health, each starting from 10%.
            for (int i = 0; i < 4; i++)
            {
                health.health = health.fullHealth * 0.1f;
                health.Heal(health.fullHealth * 0.9f, default(ProcChainMask));
                // After the third heal the Stim unlock is still locked.
                if (i == 2) Assert.False(profile.HasUnlockable(stim));
            }
            ServiceRecord.onDeed -= listen;
            // Each Healed value is the run total in units of full health: 0.9, 1.8, 2.7 and 3.6
            // after heals one to four, not 0.9 repeated.
            Assert.Equal(new[] { 0.9f, 1.8f, 2.7f, 3.6f }, healed.Select(v => (float)System.Math.Round(v, 2)));
            // Stim unlocks on the fourth report (3.6) but not the third (2.7), so its mark lies
            // between them and one report past it is enough.
            Assert.True(profile.HasUnlockable(stim));

            // Fall damage is the faller's deed; an AI master on the same body is nobody's.
            ulong falls = profile.statSheet.GetStatValueULong(HelldiversStats.For(Deed.Fall));
            // A fall with no attacker adds one Fall to the faller's profile.
            health.TakeDamage(new DamageInfo { damage = 1f, damageType = DamageType.FallDamage, position = body.corePosition });
            Assert.Equal(falls + 1, profile.statSheet.GetStatValueULong(HelldiversStats.For(Deed.Fall)));
            // With no player controller the master no longer counts as a player's, so the second
            // fall adds nothing.
            body.master.playerCharacterMasterController = null;
            health.TakeDamage(new DamageInfo { damage = 1f, damageType = DamageType.FallDamage, position = body.corePosition });
            Assert.Equal(falls + 1, profile.statSheet.GetStatValueULong(HelldiversStats.For(Deed.Fall)));
            // Replaces the body whose master lost its player controller.
            GameHost.SpawnSurvivor();
        }

        [Fact]
        public void ClearAchievementsCheckTheWinTheDifficultyAndTheBody()
        {
            Game.Start();
            UserProfile profile = GameHost.NewProfile();
            // Starts a run, either by spawning the survivor or, with spawn false, by starting it
            // with no body spawned. It then sets the difficulty and ends the run won or lost.
            void End(DifficultyIndex difficulty, bool won, bool spawn = true)
            {
                if (spawn) GameHost.SpawnSurvivor(); else Run.StartRun(GameHost.Survivor);
                Run.instance.ruleBook.difficulty = difficulty;
                GameHost.EndRun(won);
            }
            // No achievement from a won Hard run with no body, a won Normal run or a lost Hard
            // run, so the win, the difficulty and the body are each checked.
            End(DifficultyIndex.Hard, true, spawn: false);
            End(DifficultyIndex.Normal, true);
            End(DifficultyIndex.Hard, false);
            Assert.Empty(profile.achievementsList);
            // A won Eclipse 3 run counts for Decorated Veteran.
            End(DifficultyIndex.Eclipse3, true);
            Assert.True(profile.HasAchievement(HelldiversUnlockables.DecoratedVeteran));

            // With Typhoon loaded, Hero of Super Earth needs its 3.5 scaling.
            profile = GameHost.NewProfile();
            // Adds a difficulty with scaling 3.5, and a rule choice pointing at its index as the
            // catalog's last entry. The finally block removes both so later tests see the catalogs
            // unchanged.
            DifficultyCatalog.difficultyDefs.Add(new DifficultyDef(3.5f, "TYPHOON_NAME", true));
            var typhoon = new RuleChoiceDef { difficultyIndex = (DifficultyIndex)(DifficultyCatalog.difficultyDefs.Count - 1) };
            RuleCatalog.allChoicesDefs.Add(typhoon);
            try
            {
                End(DifficultyIndex.Hard, true);
                // With Typhoon loaded, a won Hard run gives only Decorated Veteran and no longer
                // Hero of Super Earth.
                Assert.Equal(new[] { HelldiversUnlockables.DecoratedVeteran }, profile.achievementsList);
                End(typhoon.difficultyIndex, true);
                Assert.True(profile.HasAchievement(HelldiversUnlockables.HeroOfSuperEarth));
            }
            finally
            {
                RuleCatalog.allChoicesDefs.Remove(typhoon);
                DifficultyCatalog.difficultyDefs.RemoveAt(DifficultyCatalog.difficultyDefs.Count - 1);
                // A new run after the catalogs are restored.
                GameHost.SpawnSurvivor();
            }
        }

        [Fact]
        public void LockedChoicesWaitForTheirUnlockUnlessUnlockEverythingIsSet()
        {
            Game.Start();
            UserProfile profile = GameHost.NewProfile();
            CharacterBody body = GameHost.SpawnSurvivor();
            // Liberator and Orbital Precision carry no unlock, so they are open from the start.
            Assert.Null(Variant(body, "Primary", "HelldiversLiberator").unlockableDef);
            Assert.Null(Variant(body, "StratagemSlot1", "HelldiversOrbitalPrecision").unlockableDef);
            UnlockableDef punisher = Variant(body, "Primary", "HelldiversPunisher").unlockableDef;
            // The Punisher variant's unlock is the catalog's own def.
            Assert.Same(Unlock(HelldiversUnlockables.Punisher), punisher);
            Assert.False(profile.HasUnlockable(punisher));
            // Each achievement's reward opens a skin, a skill or a stratagem.
            var opened = body.GetComponentInChildren<ModelSkinController>(true).skins.Select(s => s.unlockableDef)
                .Concat(body.GetComponents<GenericSkill>().Where(g => g.skillFamily != null).SelectMany(g => g.skillFamily.variants).Select(v => v.unlockableDef))
                .Where(u => u).Distinct().OrderBy(u => u.cachedName);
            Assert.Equal(AchievementManager.achievementDefs.Select(a => Unlock(a.unlockableRewardIdentifier)).OrderBy(u => u.cachedName), opened);

            string path = Path.Combine(Game.ConfigFolder, "unlock-everything.cfg");
            // The config file is written before Init reads it, so Unlock Everything starts on.
            File.WriteAllText(path, "[Gameplay]\nUnlock Everything = true\n");
            HelldiversConfig.Init(new ConfigFile(path, true));
            try
            {
                Assert.True(HelldiversUnlockables.unlockEverything);
                // With the flag on, For gives null for the Punisher's identifier.
                Assert.Null(HelldiversUnlockables.For(HelldiversUnlockables.Punisher, "", null));
                // The def made before the flag was set is still the one in the catalog.
                Assert.Same(punisher, Unlock(HelldiversUnlockables.Punisher));
            }
            finally { HelldiversUnlockables.unlockEverything = false; }
        }

        [Fact]
        public void AllySplashFollowsTheArtifactAndTheFriendlyFireSetting()
        {
            Game.Start();
            GameHost.SpawnSurvivor();
            // A body 50 units out with 1000 health, moved to the player team so it counts as an
            // ally.
            CharacterBody ally = GameHost.PlaceEnemy(new Vector3(50f, 0f, 0f), 1000f);
            ally.teamComponent.teamIndex = TeamIndex.Player;
            HealthComponent health = ally.healthComponent;
            // Resets the ally to 1000 health, runs the hit and returns the health lost.
            float Lost(System.Action hit) { health.health = 1000f; hit(); return 1000f - health.health; }
            // AllyBlast centred a given distance from the ally, with radius 10, 100 damage and
            // SweetSpot falloff.
            float AllyBlast(float distance) => Lost(() => TrueDemocracy.AllyBlast(null, TeamIndex.Player, ally.corePosition + Vector3.right * distance, 10f, 100f,
                BlastAttack.FalloffModel.SweetSpot, 0f, Vector3.zero, DamageTypeCombo.GenericSpecial, DamageColorIndex.Default));
            // A plain player-team blast on the ally's position: radius 5, 100 damage, no falloff.
            float Blast() => Lost(() => new BlastAttack { teamIndex = TeamIndex.Player, position = ally.corePosition, radius = 5f, baseDamage = 100f, falloffModel = BlastAttack.FalloffModel.None }.Fire());

            // With friendly fire allowed, AllyBlast costs the ally 50 at 2 units and 12.5 at 8
            // units, while a plain player-team blast does nothing to a teammate.
            Assert.Equal((50f, 12.5f, 0f), (AllyBlast(2f), AllyBlast(8f), Blast()));
            HelldiversConfig.friendlyFireDisabled.Value = true;
            try
            {
                // With friendly fire disabled, neither hits the ally.
                Assert.Equal((0f, 0f), (AllyBlast(2f), Blast()));
                RunArtifactManager.instance.SetArtifactEnabled(TrueDemocracy.artifactDef, true);
                // With the artifact on as well, AllyBlast still does nothing, but the plain blast
                // now deals its full 100 to the teammate.
                Assert.Equal((0f, 100f), (AllyBlast(2f), Blast()));
                Assert.True(FriendlyFireManager.ShouldDirectHitProceed(health, TeamIndex.Player));
                // On the monster team, a splash from the monster team does not proceed.
                ally.teamComponent.teamIndex = TeamIndex.Monster;
                Assert.False(FriendlyFireManager.ShouldSplashHitProceed(health, TeamIndex.Monster));
            }
            finally
            {
                // Resets the setting, the artifact and the ally even if an assert fails.
                HelldiversConfig.friendlyFireDisabled.Value = false;
                RunArtifactManager.instance.SetArtifactEnabled(TrueDemocracy.artifactDef, false);
                Object.Destroy(ally.gameObject);
                GameHost.Step(1);
            }
        }

        [Fact]
        public void StunsCountOnlyWhenFreshAndSentryDeploymentsCountPerRun()
        {
            Game.Start();
            UserProfile profile = GameHost.NewProfile();
            CharacterBody body = GameHost.SpawnSurvivor();
            CharacterBody enemy = GameHost.PlaceEnemy(body.corePosition + Vector3.forward * 20f);
            // SetStateOnHurt with its own state machine lets the enemy be stunned.
            var hurt = enemy.gameObject.AddComponent<SetStateOnHurt>();
            hurt.targetStateMachine = enemy.gameObject.AddComponent<EntityStateMachine>();
            StatDef stuns = HelldiversStats.For(Deed.Stunned);
            void Stun() => enemy.healthComponent.TakeDamage(new DamageInfo { attacker = body.gameObject, damage = 1f, damageType = DamageType.Stun1s, position = enemy.corePosition });
            // Two stuns in a row add only 1 to the stat.
            Stun();
            Stun();
            Object.Destroy(enemy.gameObject);
            Assert.Equal(1UL, profile.statSheet.GetStatValueULong(stuns));

            // Catch: 20 sentries in one run.
            UnlockableDef mortar = Variant(body, "StratagemSlot1", "HelldiversMortarTurret").unlockableDef;
            // One deployment short of Requirement.sentries in one run, and again in a new run,
            // still leaves the mortar locked, so the count starts over each run. One more in the
            // second run reaches the requirement.
            for (int i = 1; i < Requirement.sentries; i++) ServiceRecord.SentryDeployed(body.gameObject);
            body = GameHost.SpawnSurvivor();
            for (int i = 1; i < Requirement.sentries; i++) ServiceRecord.SentryDeployed(body.gameObject);
            Assert.False(profile.HasUnlockable(mortar));
            ServiceRecord.SentryDeployed(body.gameObject);
            Assert.True(profile.HasUnlockable(mortar));
        }
    }
}
