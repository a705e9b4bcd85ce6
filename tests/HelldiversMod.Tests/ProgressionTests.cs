using System.Collections.Generic;
using System.IO;
using System.Linq;
using BepInEx.Configuration;
using HelldiversMod.Survivors.Helldiver;
using HelldiversMod.Survivors.Helldiver.Components;
using Host;
using RoR2;
using RoR2.Skills;
using RoR2.UI;
using UnityEngine;
using Xunit;

namespace HelldiversMod.Tests
{
    public class ProgressionTests
    {
        private static UnlockableDef Unlock(string id) => UnlockableCatalog.GetUnlockableDef(id);

        private static SkillFamily.Variant Variant(CharacterBody body, string slot, string skillName) =>
            body.GetComponents<GenericSkill>().Single(s => s.skillName == slot).skillFamily.variants.Single(v => v.skillDef.skillName == skillName);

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
            GameHost.PlaceEnemy(body.corePosition + Vector3.forward * 3f, 1f);
            var deeds = new List<Deed>();
            System.Action<CharacterMaster, Deed, float> listen = (m, d, v) => { Assert.Same(body.master, m); deeds.Add(d); };
            ServiceRecord.onDeed += listen;
            Fire(body, Vector3.forward);
            ServiceRecord.onDeed -= listen;

            Assert.Equal(1, deeds.Count(d => d == Deed.CloseKill));
            int rounds = deeds.Count(d => d == Deed.RoundFired);
            Assert.True(rounds > 1);
            Assert.Equal("talvoTiaRoundsFired", HelldiversStats.For(Deed.RoundFired).name);
            Assert.Equal((ulong)rounds, profile.statSheet.GetStatValueULong(HelldiversStats.For(Deed.RoundFired)));
            Assert.Equal(1UL, body.master.playerStatsComponent.currentStats.GetStatValueULong(HelldiversStats.For(Deed.CloseKill)));
        }

        [Fact]
        public void AWonRunGrantsItsClearAchievementsAndTheirSkinsAndBraschTacticsNeedsTheArtifact()
        {
            Game.Start();
            UserProfile profile = GameHost.NewProfile();
            CharacterBody body = GameHost.SpawnSurvivor();
            Run.instance.ruleBook.difficulty = DifficultyIndex.Hard;
            GameHost.EndRun(true);
            Assert.True(profile.HasAchievement(HelldiversUnlockables.DecoratedVeteran));
            Assert.True(profile.HasAchievement(HelldiversUnlockables.HeroOfSuperEarth));
            Assert.False(profile.HasAchievement(HelldiversUnlockables.BraschTactics));
            SkinDef dp00 = body.GetComponentInChildren<ModelSkinController>(true).skins.Single(s => s.unlockableDef == Unlock(HelldiversUnlockables.SkinDP00));
            Assert.True(profile.HasUnlockable(dp00.unlockableDef));

            body = GameHost.SpawnSurvivor();
            RunArtifactManager.instance.SetArtifactEnabled(TrueDemocracy.artifactDef, true);
            Run.instance.ruleBook.difficulty = DifficultyIndex.Hard;
            GameHost.EndRun(true);
            RunArtifactManager.instance.SetArtifactEnabled(TrueDemocracy.artifactDef, false);
            Assert.True(profile.HasAchievement(HelldiversUnlockables.BraschTactics));
            Assert.True(profile.HasUnlockable(Variant(body, "StratagemSlot1", "HelldiversSEAFReinforcements").unlockableDef));
        }

        [Fact]
        public void ALifetimeMilestoneGrantsWhenItsStatReachesTheRequirement()
        {
            Game.Start();
            UserProfile profile = GameHost.NewProfile();
            CharacterBody body = GameHost.SpawnSurvivor();
            UnlockableDef supplyDrop = Variant(body, "StratagemSlot1", "HelldiversSupplyDrop").unlockableDef;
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
            Assert.Equal((2, 45f), (dive.baseMaxStock, strafing.SkillDef.baseRechargeInterval));

            RunArtifactManager.instance.SetArtifactEnabled(TrueDemocracy.artifactDef, true);
            Assert.True(TrueDemocracy.Active);
            Assert.Equal(typeof(HelldiversMod.Survivors.Helldiver.SkillStates.DiveRoll), dive.activationState.stateType);
            Assert.Equal((1, 3f, true), (dive.baseMaxStock, dive.baseRechargeInterval, dive.mustKeyPress));
            Assert.Equal((4, 4, 150f), (strafing.SkillDef.baseMaxStock, strafing.SkillDef.rechargeStock, strafing.SkillDef.baseRechargeInterval));

            // A new run without it ends it.
            GameHost.SpawnSurvivor();
            Assert.False(TrueDemocracy.Active);
            Assert.Equal((2, 3, 45f), (dive.baseMaxStock, strafing.SkillDef.baseMaxStock, strafing.SkillDef.baseRechargeInterval));
        }

        [Fact]
        public void TokensCarryTheTrueDemocracyChargesOnlyWhileTheArtifactIsOn()
        {
            Game.Start();
            GameHost.SpawnSurvivor();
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
            System.Action<uint> approved = id => heard.Add("approved " + (id == user.netId.Value));
            System.Action<uint, bool> denied = (id, again) => heard.Add("denied " + again);
            StratagemHeroNet.OnStartApproved += approved;
            StratagemHeroNet.OnStartDenied += denied;
            uint coins = user.lunarCoins;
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
            var landed = new ProjectileLandedNet.Landed { netId = grenade.GetComponent<UnityEngine.Networking.NetworkIdentity>().netId.Value, position = new Vector3(4f, 0f, 9f), rotation = Quaternion.identity };
            GameHost.Step(100);
            UnityEngine.Networking.NetworkServer.active = false;
            try
            {
                HelldiverVoice.Request(body, HelldiverVoice.SupportCallin, 0f);
                R2API.Networking.Interfaces.NetMessageExtensions.Send(landed, R2API.Networking.NetworkDestination.Clients);
            }
            finally { UnityEngine.Networking.NetworkServer.active = true; }
            Assert.False(HelldiverVoice.Say(body, HelldiverVoice.SupportCallin, 0f));
            Assert.Equal(new Vector3(4f, 0f, 9f), grenade.transform.position);
            Assert.True(grenade.GetComponent<BuffWard>().enabled);
            Object.Destroy(grenade);
        }

        [Fact]
        public void WithRiskOfOptionsEveryOptionIsOnTheSettingsScreenAndChangesItsEntry()
        {
            Game.Start();
            Assert.Equal("texHelldiversIcon", RiskOfOptions.ModSettingsManager.ModIcon.name);
            Assert.StartsWith("Remember, altering the Super Earth", RiskOfOptions.ModSettingsManager.ModDescription);

            int before = RiskOfOptions.ModSettingsManager.Options.Count;
            string path = Path.Combine(Game.ConfigFolder, "options.cfg");
            HelldiversConfig.Init(new ConfigFile(path, true));
            var added = RiskOfOptions.ModSettingsManager.Options.Skip(before).ToList();
            var entries = new ConfigEntryBase[] { HelldiversConfig.voiceVolume, HelldiversConfig.radioVolume, HelldiversConfig.podMusicVolume, HelldiversConfig.dialInput }
                .Concat(HelldiversConfig.quickKeys).Concat(new ConfigEntryBase[] { HelldiversConfig.dialShowCodesAlways, HelldiversConfig.customIntro,
                    HelldiversConfig.shoulderCamera, HelldiversConfig.unlockEverything, HelldiversConfig.friendlyFireDisabled });
            Assert.Equal(entries, added.Select(o => o.ConfigEntry));
            Assert.All(added, o => Assert.False(string.IsNullOrEmpty(o.ConfigEntry.Description.Description)));
            Assert.True(added.Single(o => o.ConfigEntry == HelldiversConfig.unlockEverything).Config.restartRequired);

            // The screen's checkbox writes the entry: the setting applies and is saved.
            ((RiskOfOptions.Options.CheckBoxOption)added.Single(o => o.ConfigEntry == HelldiversConfig.friendlyFireDisabled)).ConfigEntry.BoxedValue = true;
            Assert.True(HelldiversStaticValues.friendlyFireDisabled);
            Assert.Contains("Disable Friendly Fire = true", File.ReadAllText(path));
            HelldiversConfig.friendlyFireDisabled.Value = false;
        }

        [Fact]
        public void WithCleanestHudTheDialPanelRebuildsWhenItFinishes()
        {
            Game.Start();
            CharacterBody body = GameHost.SpawnSurvivor();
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
            GameHost.Step(3);
            Transform panel = bar.transform.Find("StratagemDialPanel");
            Assert.NotNull(panel);

            CleanestHud.HudChanges.HudStructure.FinishHudStructureEdits();
            GameHost.Step(3);
            Transform rebuilt = bar.transform.Find("StratagemDialPanel");
            Assert.False(panel);
            Assert.True(rebuilt);
            Object.Destroy(hudObject);
            GameHost.Step(1);
        }
    }
}
