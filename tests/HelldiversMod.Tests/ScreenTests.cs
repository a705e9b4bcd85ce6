using System.Linq;
using HelldiversMod.Survivors.Helldiver;
using HelldiversMod.Survivors.Helldiver.Components;
using Host;
using RoR2;
using RoR2.Skills;
using RoR2.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Direction = HelldiversMod.Survivors.Helldiver.Components.StratagemHeroController.Direction;

namespace HelldiversMod.Tests
{
    public class ScreenTests
    {
        private static readonly Color CodeDim = new Color(1f, 1f, 1f, 0.55f);
        private static readonly Color CodeLit = new Color(1f, 0.85f, 0.2f, 1f);
        private static readonly Color CodeErr = new Color(1f, 0.25f, 0.2f, 1f);

        private static Transform StratagemRow(LoadoutPanelController panel)
        {
            return panel.transform.Cast<Transform>().SingleOrDefault(t => t.Find("SlotLabel")?.GetComponent<LanguageTextMeshController>().token == "CALDAREX_HELLDIVER_LOADOUT_STRATAGEMS");
        }

        private static HGButton[] SlotButtons(Transform row)
        {
            return row.Find("ButtonContainer").GetComponentsInChildren<HGButton>(true).Where(b => b.name != "Edit").ToArray();
        }

        private static SkillDef Variant(GenericSkill slot, uint variant) => slot.skillFamily.variants[variant].skillDef;

        private static string Title(Component button) => button.GetComponent<TooltipProvider>().overrideTitleText;

        // The picker's entry row under the family's header label.
        private static Transform FamilyRow(GameObject picker, string family)
        {
            Transform column = picker.transform.Find("Column");
            for (int i = 0; i < column.childCount - 1; i++)
            {
                var label = column.GetChild(i).GetComponent<LanguageTextMeshController>();
                if (label != null && label.token == "CALDAREX_HELLDIVER_LOADOUT_FAMILY_" + family) return column.GetChild(i + 1);
            }
            return null;
        }

        private static GameObject OpenPicker(out LoadoutPanelController panel)
        {
            panel = GameHost.OpenLoadoutPanel();
            SlotButtons(StratagemRow(panel))[1].onClick.Invoke();
            return panel.GetComponentInParent<Canvas>().transform.Find("StratagemPicker").gameObject;
        }

        [Fact]
        public void RebuiltLoadoutPanelShowsTheStratagemsRowWithFourSlotButtonsAndRepaints()
        {
            Game.Start();
            CharacterBody body = GameHost.SpawnSurvivor();
            LoadoutPanelController panel = GameHost.OpenLoadoutPanel();
            panel.Rebuild();
            GameHost.Step(1);

            Transform row = StratagemRow(panel);
            Assert.NotNull(row);
            Assert.Equal("Stratagems", Language.GetString(row.Find("SlotLabel").GetComponent<LanguageTextMeshController>().token));
            Assert.NotNull(row.Find("ButtonContainer/Edit"));
            GenericSkill[] slots = GameHost.Survivor.bodyPrefab.GetComponent<StratagemSlots>().slots;
            HGButton[] buttons = SlotButtons(row);
            Assert.Equal(4, buttons.Length);
            for (int i = 0; i < 4; i++)
            {
                SkillDef shown = Variant(slots[i], slots[i].skillFamily.defaultVariantIndex);
                Assert.Equal(Language.GetString(shown.skillNameToken), Title(buttons[i]));
                Assert.Same(shown.icon, ((Image)buttons[i].targetGraphic).sprite);
            }

            // A change to the loadout repaints the row.
            UserProfile profile = LocalUserManager.GetFirstLocalUser().userProfile;
            var loadout = new Loadout();
            profile.CopyLoadout(loadout);
            int slot3 = System.Array.IndexOf(GameHost.Survivor.bodyPrefab.GetComponents<GenericSkill>(), slots[2]);
            loadout.bodyLoadoutManager.SetSkillVariant(body.bodyIndex, slot3, 0);
            profile.SetLoadout(loadout);
            Assert.Equal(Language.GetString(Variant(slots[2], 0).skillNameToken), Title(buttons[2]));
            profile.SetLoadout(new Loadout());
        }

        [Fact]
        public void PickerPicksAStratagemIntoTheClickedSlotAndClosesOnCancelOrBackdrop()
        {
            Game.Start();
            CharacterBody body = GameHost.SpawnSurvivor();
            GameObject picker = OpenPicker(out LoadoutPanelController panel);
            Assert.True(StratagemPicker.IsOpen);
            foreach (string family in new[] { "ORBITAL", "EAGLE", "SENTRY", "SUPPORTWEAPON", "SUPPORT" })
                Assert.True(FamilyRow(picker, family).childCount > 0, family);

            // Slot 2 was clicked: picking Orbital Precision puts it in slot 2 of the loadout.
            GenericSkill[] slots = GameHost.Survivor.bodyPrefab.GetComponent<StratagemSlots>().slots;
            SkillDef precision = Variant(slots[0], slots[0].skillFamily.defaultVariantIndex);
            HGButton entry = FamilyRow(picker, "ORBITAL").GetComponentsInChildren<HGButton>().Single(b => Title(b) == Language.GetString(precision.skillNameToken));
            entry.onClick.Invoke();
            UserProfile profile = LocalUserManager.GetFirstLocalUser().userProfile;
            var loadout = new Loadout();
            profile.CopyLoadout(loadout);
            int slot2 = System.Array.IndexOf(GameHost.Survivor.bodyPrefab.GetComponents<GenericSkill>(), slots[1]);
            Assert.Same(precision, Variant(slots[1], loadout.bodyLoadoutManager.GetSkillVariant(body.bodyIndex, slot2)));
            Assert.Equal(Language.GetString(precision.skillNameToken), Title(SlotButtons(StratagemRow(panel))[1]));

            // The next spawn carries it.
            CharacterBody next = GameHost.SpawnSurvivor();
            Assert.Same(precision, next.GetComponent<StratagemSlots>().slots[1].skillDef);

            // Cancel closes it, and so does the backdrop.
            LocalUserManager.GetFirstLocalUser().inputPlayer.SetButton("UICancel", true);
            GameHost.Step(2);
            LocalUserManager.GetFirstLocalUser().inputPlayer.SetButton("UICancel", false);
            Assert.False(StratagemPicker.IsOpen);
            Assert.False(picker);
            picker = OpenPicker(out panel);
            picker.GetComponent<Button>().onClick.Invoke();
            GameHost.Step(1);
            Assert.False(StratagemPicker.IsOpen);
            Assert.False(picker);
            profile.SetLoadout(new Loadout());
        }
    }
}
