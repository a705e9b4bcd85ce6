/*
 * Checks what Game.Start registers and how the settings file behaves. It counts the survivor's
 * skill families, skins and content pack entries, then checks that the config is written to disk,
 * read back from an edited copy, and reapplied and saved again when changed at runtime.
 */
using System.IO;
using System.Linq;
using BepInEx.Configuration;
using HelldiversMod.Survivors.Helldiver;
using Host;
using RoR2;
using RoR2.ContentManagement;
using Xunit;

namespace HelldiversMod.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartRegistersTheSurvivorWithItsSkillsSkinsAndContent()
        {
            Game.Start();
            SurvivorDef survivor = GameHost.Survivor;
            Assert.NotNull(survivor);
            Assert.Equal("Helldiver", Language.GetString(survivor.displayNameToken));

            // Families are keyed by each GenericSkill's skillName, so ToDictionary throws if two
            // slots share a name.
            var families = survivor.bodyPrefab.GetComponents<GenericSkill>().Where(s => s.skillFamily != null)
                .ToDictionary(s => s.skillName, s => s.skillFamily.variants.Select(v => v.skillDef.skillName).ToArray());
            Assert.Equal(6, families["Primary"].Length);
            Assert.Equal("HelldiversLiberator", families["Primary"][0]);
            Assert.Equal(3, families["Secondary"].Length);
            Assert.Equal(3, families["Utility"].Length);
            Assert.Equal(new[] { "HelldiversStratagemUplink" }, families["Special"]);
            // Each of the four stratagem slot families holds 18 variants.
            for (int i = 1; i <= 4; i++) Assert.Equal(18, families["StratagemSlot" + i].Length);

            var skins = survivor.bodyPrefab.GetComponentInChildren<ModelSkinController>(true).skins;
            Assert.Equal(7, skins.Length);
            // seafSkin is not among the body's skins, while the SEAF medic skin must still be
            // built.
            Assert.DoesNotContain(HelldiversSurvivor.seafSkin, skins);
            Assert.NotNull(HelldiversSurvivor.seafMedicSkin);

            // Single requires the mod's pack to be the only loaded content pack.
            ContentPack pack = ContentManager.allLoadedContentPacks.Single();
            Assert.Equal(5, pack.buffDefs.Count());
            Assert.Equal(35, pack.entityStateTypes.Count());
            Assert.Equal(28, pack.unlockableDefs.Count());
            Assert.Equal(28, AchievementManager.achievementDefs.Length);
            Assert.Same(TrueDemocracy.artifactDef, pack.artifactDefs.Single());
            Assert.Contains(BodyCatalog.bodyPrefabs, b => b.name == "HelldiversSEAFBody");
        }

        [Fact]
        public void SettingsAreWrittenReadBackAndReappliedWhenChanged()
        {
            Game.Start();
            string path = Path.Combine(Game.ConfigFolder, HelldiversPlugin.MODUID + ".cfg");
            Assert.Contains("Dial Input = QuickKeys", File.ReadAllText(path));

            // The next start reads a value edited in the file.
            string edited = Path.Combine(Game.ConfigFolder, "edited.cfg");
            // The edit goes into a copy, so the written file stays as Start left it. A volume of 0
            // turns voice lines off.
            File.WriteAllText(edited, File.ReadAllText(path).Replace("Voice Line Volume = 100", "Voice Line Volume = 0"));
            HelldiversConfig.Init(new ConfigFile(edited, true));
            Assert.False(HelldiversStaticValues.voiceLinesEnabled);

            // A change while running is reapplied and saved.
            HelldiversConfig.voiceVolume.Value = 40f;
            Assert.True(HelldiversStaticValues.voiceLinesEnabled);
            Assert.Equal(40f, HelldiversStaticValues.voiceVolume);
            // The change is saved to the copy that Init was given.
            Assert.Contains("Voice Line Volume = 40", File.ReadAllText(edited));
        }
    }
}
