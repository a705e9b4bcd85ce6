using System.Collections.Generic;
using System.IO;
using System.Linq;
using BepInEx.Configuration;
using HelldiversMod.Survivors.Helldiver;
using HelldiversMod.Survivors.Helldiver.Components;
using Host;
using RoR2;
using RoR2.Skills;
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
    }
}
