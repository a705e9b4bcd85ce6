/*
 * Drives the mod's screens through the test host: the loadout panel's stratagem row, the stratagem
 * picker with its locked entries, the dial HUD, the crosshair bars, the shoulder camera setting,
 * the bazaar's Stratagem Hero cabinet and the lobby display. Each test calls Game.Start and then
 * finds its widgets by hierarchy names and tooltip titles through small helpers, so the names
 * those helpers look up are part of what is checked. Time passes only through GameHost.Step, and
 * many assertions hold only after enough steps for a change to show. Most tests undo what they
 * changed at their end: the profile loadout, unlockables, config values, the HUD or the stage.
 */
using System.Linq;
using HelldiversMod.Survivors.Helldiver;
using HelldiversMod.Survivors.Helldiver.Components;
using Host;
using R2API.Networking.Interfaces;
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
        /// <summary>
        /// The three colours of a dial code arrow: unlit, typed and flashing after a wrong key.
        /// They are compared exactly against Image.color, so they must match the HUD's own values.
        /// </summary>
        private static readonly Color CodeDim = new Color(1f, 1f, 1f, 0.55f);
        private static readonly Color CodeLit = new Color(1f, 0.85f, 0.2f, 1f);
        private static readonly Color CodeErr = new Color(1f, 0.25f, 0.2f, 1f);

        /// <summary>
        /// Finds the panel's direct child whose SlotLabel carries the stratagems token.
        /// SingleOrDefault gives null when no row has it and throws when there are two, which is
        /// how the first test proves a rebuild leaves one row.
        /// </summary>
        private static Transform StratagemRow(LoadoutPanelController panel)
        {
            return panel.transform.Cast<Transform>().SingleOrDefault(t => t.Find("SlotLabel")?.GetComponent<LanguageTextMeshController>().token == "CALDAREX_HELLDIVER_LOADOUT_STRATAGEMS");
        }

        /// <summary>
        /// Returns the HGButtons under ButtonContainer, inactive ones included, without the one
        /// named Edit. They come in hierarchy order, which the tests take as slot order, so index 1
        /// is slot 2.
        /// </summary>
        private static HGButton[] SlotButtons(Transform row)
        {
            return row.Find("ButtonContainer").GetComponentsInChildren<HGButton>(true).Where(b => b.name != "Edit").ToArray();
        }

        /// <summary>
        /// The SkillDef of a family variant by index, where the index comes from a loadout or from
        /// the family's default.
        /// </summary>
        private static SkillDef Variant(GenericSkill slot, uint variant) => slot.skillFamily.variants[variant].skillDef;

        /// <summary>
        /// Buttons carry their skill name in the tooltip title, so the tests tell entries apart by
        /// it.
        /// </summary>
        private static string Title(Component button) => button.GetComponent<TooltipProvider>().overrideTitleText;

        // The picker's entry row under the family's header label.
        private static Transform FamilyRow(GameObject picker, string family)
        {
            Transform column = picker.transform.Find("Column");
            // The row is the child right after the matching header. The loop stops one child short
            // of the end so that i + 1 stays in range, and an unknown family gives null.
            for (int i = 0; i < column.childCount - 1; i++)
            {
                var label = column.GetChild(i).GetComponent<LanguageTextMeshController>();
                if (label != null && label.token == "CALDAREX_HELLDIVER_LOADOUT_FAMILY_" + family) return column.GetChild(i + 1);
            }
            return null;
        }

        /// <summary>
        /// Opens the loadout panel and clicks the second slot button, so the picker opens for slot
        /// 2. The picker is then looked up by name on the panel's canvas, not under the panel.
        /// </summary>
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
            // Rebuilt twice: the row is cleared before each rebuild, so there is one. The panel shows the
            // survivor while the networked preference is still another body.
            NetworkUser user = LocalUserManager.GetFirstLocalUser().currentNetworkUser;
            user.bodyIndexPreference = BodyCatalog.FindBodyIndex(HelldiversAssets.mgTurretBodyPrefab);
            LoadoutPanelController panel = GameHost.OpenLoadoutPanel();
            panel.Rebuild();
            user.bodyIndexPreference = body.bodyIndex;
            GameHost.Step(1);

            Transform row = StratagemRow(panel);
            Assert.NotNull(row);
            Assert.Equal("Stratagems", Language.GetString(row.Find("SlotLabel").GetComponent<LanguageTextMeshController>().token));
            Assert.Equal("Set Stratagems", row.Find("ButtonContainer/Edit").GetComponent<TooltipProvider>().overrideTitleText);
            GenericSkill[] slots = GameHost.Survivor.bodyPrefab.GetComponent<StratagemSlots>().slots;
            HGButton[] buttons = SlotButtons(row);
            Assert.Equal(4, buttons.Length);
            // Each of the four buttons shows its slot's default variant: the tooltip title is the
            // localized skill name and the button graphic is that same icon sprite object.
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
            // SetSkillVariant takes the index among all GenericSkills on the body prefab, not the
            // index in StratagemSlots.slots, so the position of slot 3 is looked up there.
            int slot3 = System.Array.IndexOf(GameHost.Survivor.bodyPrefab.GetComponents<GenericSkill>(), slots[2]);
            loadout.bodyLoadoutManager.SetSkillVariant(body.bodyIndex, slot3, 0);
            profile.SetLoadout(loadout);
            // No step runs between SetLoadout and this read, so the row must repaint during the
            // SetLoadout call itself.
            Assert.Equal(Language.GetString(Variant(slots[2], 0).skillNameToken), Title(buttons[2]));
            // A fresh Loadout puts the profile back for later tests.
            profile.SetLoadout(new Loadout());
        }

        [Fact]
        public void PickerPicksAStratagemIntoTheClickedSlotAndClosesOnCancelOrBackdrop()
        {
            Game.Start();
            CharacterBody body = GameHost.SpawnSurvivor();
            GameObject picker = OpenPicker(out LoadoutPanelController panel);
            Assert.True(StratagemPicker.IsOpen);
            // All five family headers must be followed by a row that has at least one entry; the
            // family name is the failure message.
            foreach (string family in new[] { "ORBITAL", "EAGLE", "SENTRY", "SUPPORTWEAPON", "SUPPORT" })
                Assert.True(FamilyRow(picker, family).childCount > 0, family);

            // Slot 2 was clicked: picking Orbital Precision puts it in slot 2 of the loadout.
            GenericSkill[] slots = GameHost.Survivor.bodyPrefab.GetComponent<StratagemSlots>().slots;
            SkillDef precision = Variant(slots[0], slots[0].skillFamily.defaultVariantIndex);
            // The entry is picked by its title in the ORBITAL row while the picker belongs to slot
            // 2, the slot clicked in OpenPicker.
            HGButton entry = FamilyRow(picker, "ORBITAL").GetComponentsInChildren<HGButton>().Single(b => Title(b) == Language.GetString(precision.skillNameToken));
            entry.onClick.Invoke();
            UserProfile profile = LocalUserManager.GetFirstLocalUser().userProfile;
            var loadout = new Loadout();
            profile.CopyLoadout(loadout);
            int slot2 = System.Array.IndexOf(GameHost.Survivor.bodyPrefab.GetComponents<GenericSkill>(), slots[1]);
            // The pick is in slot 2's loadout entry and in the row's second button right after the
            // click, with no step between.
            Assert.Same(precision, Variant(slots[1], loadout.bodyLoadoutManager.GetSkillVariant(body.bodyIndex, slot2)));
            Assert.Equal(Language.GetString(precision.skillNameToken), Title(SlotButtons(StratagemRow(panel))[1]));

            // With a gamepad too, going back to slot 2 selects its pick inside the picker.
            MPEventSystem events = picker.GetComponent<MPEventSystemLocator>().eventSystem;
            events.currentInputSource = MPEventSystem.InputSource.Gamepad;
            SlotButtons(StratagemRow(panel))[1].onClick.Invoke();
            Assert.Same(entry.gameObject, events.currentSelectedGameObject);

            // The next spawn carries it.
            CharacterBody next = GameHost.SpawnSurvivor();
            Assert.Same(precision, next.GetComponent<StratagemSlots>().slots[1].skillDef);

            // Cancel closes it, and so does the backdrop.
            LocalUserManager.GetFirstLocalUser().inputPlayer.SetButton("UICancel", true);
            // The cancel button stays held across two steps before its release. Afterwards the
            // destroyed picker compares false under Unity's object check, which is what
            // Assert.False(picker) tests.
            GameHost.Step(2);
            LocalUserManager.GetFirstLocalUser().inputPlayer.SetButton("UICancel", false);
            Assert.False(StratagemPicker.IsOpen);
            Assert.False(picker);
            picker = OpenPicker(out panel);
            // The backdrop is the Button on the picker's root object.
            picker.GetComponent<Button>().onClick.Invoke();
            GameHost.Step(1);
            Assert.False(StratagemPicker.IsOpen);
            Assert.False(picker);
            profile.SetLoadout(new Loadout());
        }

        [Fact]
        public void LockedStratagemsShowHowToUnlockAndPickNothingUntilUnlocked()
        {
            Game.Start();
            GameHost.SpawnSurvivor();
            GameObject picker = OpenPicker(out _);
            GenericSkill[] slots = GameHost.Survivor.bodyPrefab.GetComponent<StratagemSlots>().slots;
            // Gatling is found by skill name and its achievement by the unlockable that
            // achievement rewards, so the test follows whichever unlockable the variant uses.
            SkillFamily.Variant gatling = slots[0].skillFamily.variants.Single(v => v.skillDef.skillName == "HelldiversOrbitalGatling");
            AchievementDef achievement = AchievementManager.achievementDefs.Single(a => a.unlockableRewardIdentifier == gatling.unlockableDef.cachedName);

            // Locked: the unlock icon, no name, the achievement that unlocks it, and no click.
            HGButton locked = FamilyRow(picker, "ORBITAL").GetComponentsInChildren<HGButton>()
                .Single(b => b.GetComponent<TooltipProvider>().overrideBodyText.Contains(Language.GetString(achievement.descriptionToken)));
            Assert.NotEqual(gatling.skillDef.icon, ((Image)locked.targetGraphic).sprite);
            Assert.DoesNotContain("CALDAREX", locked.GetComponent<TooltipProvider>().overrideBodyText);
            Assert.True(locked.disablePointerClick && locked.disableGamepadClick);
            // Exactly one ORBITAL entry accepts a pointer click in this profile.
            Assert.Equal(1, FamilyRow(picker, "ORBITAL").GetComponentsInChildren<HGButton>().Count(b => !b.disablePointerClick));
            // The picker is closed before the unlock, so the unlocked entry is checked in a newly
            // opened picker.
            picker.GetComponent<Button>().onClick.Invoke();
            GameHost.Step(1);

            // Unlocked on the profile, the next picker offers it.
            UserProfile profile = LocalUserManager.GetFirstLocalUser().userProfile;
            profile.unlockables.Add(gatling.unlockableDef);
            picker = OpenPicker(out _);
            HGButton entry = FamilyRow(picker, "ORBITAL").GetComponentsInChildren<HGButton>().Single(b => Title(b) == Language.GetString(gatling.skillDef.skillNameToken));
            Assert.False(entry.disablePointerClick);
            Assert.Same(gatling.skillDef.icon, ((Image)entry.targetGraphic).sprite);
            picker.GetComponent<Button>().onClick.Invoke();
            GameHost.Step(1);
            // The unlockable is removed again so that Gatling is locked for later tests.
            profile.unlockables.Remove(gatling.unlockableDef);
        }

        /// <summary>
        /// Returns the six code arrow Images of one row in the dial's Drawer, found with inactive
        /// objects included. slot is 1-based, as in Row1, and Code0 to Code5 must all exist even
        /// when the code is shorter.
        /// </summary>
        private static Image[] CodeRow(HUD hud, int slot)
        {
            Transform row = hud.GetComponentsInChildren<Transform>(true).Single(t => t.name == "Row" + slot && t.parent.name == "Drawer");
            return Enumerable.Range(0, 6).Select(j => row.Find("Code" + j).GetComponent<Image>()).ToArray();
        }

        /// <summary>
        /// The key is held for one step and released for four, so it counts as a single press and
        /// the next tap starts from key up.
        /// </summary>
        private static void Tap(KeyCode key)
        {
            Input.SetKey(key, true);
            GameHost.Step(1);
            Input.SetKey(key, false);
            GameHost.Step(4);
        }

        [Fact]
        public void DialHudOnTheHudShowsTheSlotsAndLightsTheTypedArrowsThenFlashesOnError()
        {
            Game.Start();
            CharacterBody body = GameHost.SpawnSurvivor();
            HUD hud = GameHost.ShowHud();
            Assert.NotNull(hud.GetComponent<StratagemDialHud>());
            // The HUD's StratagemIcon skill icons must target the body's slots in the same order,
            // and the first one's key label reads 1.
            SkillIcon[] icons = hud.GetComponentsInChildren<SkillIcon>(true).Where(i => i.name.StartsWith("StratagemIcon")).ToArray();
            Assert.Equal(body.GetComponent<StratagemSlots>().slots, icons.Select(i => i.targetSkill));
            Assert.Equal("1", icons[0].transform.parent.Find("Key").GetComponentInChildren<HGTextMeshProUGUI>().text);

            // Closed, the codes show only when the settings say always: the panel is rebuilt to follow them.
            Transform Drawer() => hud.GetComponentsInChildren<Transform>(true).Single(t => t.name == "Drawer");
            Assert.False(Drawer().gameObject.activeSelf);
            HelldiversConfig.dialShowCodesAlways.Value = true;
            GameHost.Step(2);
            Assert.True(Drawer().gameObject.activeSelf);
            HelldiversConfig.dialShowCodesAlways.Value = false;
            GameHost.Step(2);
            Assert.False(Drawer().gameObject.activeSelf);

            // The uplink opens the dial: slot 1 (Orbital Precision, right right up) lights as it is typed.
            body.inputBank.skill4.down = true;
            GameHost.Step(3);
            body.inputBank.skill4.down = false;
            Assert.True(body.GetComponent<StratagemDialer>().IsOpen);
            GameHost.Step(10);
            Image[] precision = CodeRow(hud, 1);
            // Orbital Precision's code has three arrows, so three of the six arrow objects are
            // active.
            Assert.Equal(new[] { true, true, true, false, false, false }, precision.Select(a => a.gameObject.activeSelf));
            Tap(KeyCode.RightArrow);
            // After one Right, the first arrow is lit and the next two stay dim. Slot 2's row
            // shows its first arrow dim and is faded to alpha 0.3.
            Assert.Equal(new[] { CodeLit, CodeDim, CodeDim }, precision.Take(3).Select(a => a.color));
            Assert.Equal(CodeDim, CodeRow(hud, 2)[0].color);
            Assert.Equal(0.3f, CodeRow(hud, 2)[0].transform.parent.GetComponent<CanvasGroup>().alpha, 3);

            // A wrong arrow flashes the code red, then shows it unlit.
            Tap(KeyCode.LeftArrow);
            Assert.Equal(CodeErr, precision[0].color);
            // Twenty steps outlast the red flash.
            GameHost.Step(20);
            Assert.Equal(CodeDim, precision[0].color);
            CloseHud(hud);
        }

        /// <summary>
        /// Destroys the camera rig, then the HUD. The single step lets Unity's deferred
        /// Object.Destroy take effect before the next test.
        /// </summary>
        private static void CloseHud(HUD hud)
        {
            Object.Destroy(hud.cameraRigController.gameObject);
            Object.Destroy(hud.gameObject);
            GameHost.Step(1);
        }

        [Fact]
        public void CrosshairBarsWidenWithTheRecoilOfFiring()
        {
            Game.Start();
            CharacterBody body = GameHost.SpawnSurvivor();
            HUD hud = GameHost.ShowHud();
            HelldiverReticle reticle = hud.GetComponentInChildren<HelldiverReticle>();
            RectTransform left = (RectTransform)reticle.transform.Find("BarLeft");
            // At rest the left bar sits at minus barRest.
            Assert.Equal(-HelldiverReticle.barRest, left.anchoredPosition.x, 3);

            body.inputBank.skill1.down = true;
            // Primary fire is held for fifteen steps and BarSpread is read right after release.
            // The bar must sit at the lerp from barRest to barWide by that spread, so a spread of
            // 0.5 puts it midway, and the right bar mirrors it.
            GameHost.Step(15);
            body.inputBank.skill1.down = false;
            float spread = body.GetComponent<HelldiverRecoil>().BarSpread;
            Assert.True(spread > 0f);
            Assert.Equal(-Mathf.Lerp(HelldiverReticle.barRest, HelldiverReticle.barWide, spread), left.anchoredPosition.x, 3);
            Assert.Equal(-left.anchoredPosition.x, ((RectTransform)reticle.transform.Find("BarRight")).anchoredPosition.x, 3);
            CloseHud(hud);
        }

        [Fact]
        public void ShoulderCameraFollowsItsSetting()
        {
            Game.Start();
            CharacterBody body = GameHost.SpawnSurvivor();
            HUD hud = GameHost.ShowHud();
            CameraRigController rig = hud.cameraRigController;
            var camera = body.GetComponent<CameraTargetParams>();
            // The parameters before the setting is turned on, kept to compare against once it is
            // off again.
            camera.CalcParams(out CharacterCameraParamsData before);

            HelldiversConfig.shoulderCamera.Value = true;
            camera.CalcParams(out CharacterCameraParamsData over);
            Assert.Equal(ShoulderCamera.offset, over.idealLocalCameraPos.value);
            // The expected fov treats a base below 1 as unset and counts it as 60 before adding
            // fovAdd. The switch applies with no step between.
            Assert.Equal((before.fov.value < 1f ? 60f : before.fov.value) + ShoulderCamera.fovAdd, over.fov.value, 3);
            Assert.Equal(ShoulderCamera.fadeStart, rig.fadeStartDistance);

            // A body spawned while it is on gets it too; turned off, the camera and the rig are as before.
            body = GameHost.SpawnSurvivor();
            body.GetComponent<CameraTargetParams>().CalcParams(out over);
            Assert.Equal(ShoulderCamera.offset, over.idealLocalCameraPos.value);
            HelldiversConfig.shoulderCamera.Value = false;
            body.GetComponent<CameraTargetParams>().CalcParams(out CharacterCameraParamsData after);
            Assert.Equal(before.idealLocalCameraPos.value, after.idealLocalCameraPos.value);
            // When the setting is off, the rig's fade start is back at 1.
            Assert.Equal(1f, rig.fadeStartDistance);
            CloseHud(hud);
        }

        /// <summary>
        /// Maps a code direction onto the W, A, S and D keys. Anything other than Up, Down or Left
        /// is D.
        /// </summary>
        private static KeyCode KeyFor(Direction d) =>
            d == Direction.Up ? KeyCode.W : d == Direction.Down ? KeyCode.S : d == Direction.Left ? KeyCode.A : KeyCode.D;

        // The bazaar loaded, the player at the cabinet with coins in hand.
        private static StratagemHeroInteractable EnterBazaar(CharacterBody body, uint coins)
        {
            GameHost.LoadStage("bazaar");
            // The coins are set on the network user, which is where the cabinet takes them from.
            LocalUserManager.GetFirstLocalUser().currentNetworkUser.lunarCoins = coins;
            return Object.FindObjectOfType<StratagemHeroInteractable>();
        }

        /// <summary>
        /// Adds up the body's effective count of every item of one tier, so any item of that tier
        /// counts.
        /// </summary>
        private static int ItemsOfTier(CharacterBody body, ItemTier tier) =>
            ItemCatalog.itemDefs.Where(i => i.tier == tier).Sum(i => body.inventory.GetItemCountEffective(i));

        [Fact]
        public void StratagemHeroInTheBazaarPlayedThroughEveryRoundEarnsAnItem()
        {
            Game.Start();
            CharacterBody body = GameHost.SpawnSurvivor();
            HUD hud = GameHost.ShowHud();
            // On Sky Meadow there is no cabinet; it is found only once the bazaar is loaded.
            GameHost.LoadStage("skymeadow");
            Assert.Null(Object.FindObjectOfType<StratagemHeroInteractable>());
            StratagemHeroInteractable cabinet = EnterBazaar(body, 1);
            Assert.NotNull(cabinet);
            var game = cabinet.GetComponent<StratagemHeroController>();

            body.GetComponent<Interactor>().AttemptInteraction(cabinet.gameObject);
            Assert.True(game.IsPlaying);
            // The single coin is spent when the game starts.
            Assert.Equal(0u, LocalUserManager.GetFirstLocalUser().currentNetworkUser.lunarCoins);
            Transform screen = hud.mainContainer.transform.Find("StratagemHeroScreen");
            Assert.True(screen.Find("Game").gameObject.activeSelf);
            Assert.Equal(12, game.TotalRounds);
            Assert.Equal("ROUND", screen.Find("Game/Contents/RoundLabel").GetComponent<HGTextMeshProUGUI>().text);

            // Every round is a code from the catalog, shown on the screen.
            int rounds = 0;
            // InputIndex 0 marks the start of a round, so each round is checked once. Every tap is
            // the right key of the current code, so the game ends won.
            while (game.IsPlaying)
            {
                if (game.InputIndex == 0)
                {
                    rounds++;
                    Assert.Contains(StratagemCatalog.All, p => p.Dial.SequenceEqual(game.CurrentSequence));
                    Assert.Equal(game.CurrentName.ToUpperInvariant(), screen.Find("Game/Contents/Name").GetComponent<HGTextMeshProUGUI>().text);
                    Assert.Equal(game.CurrentSequence.Length, screen.Find("Game/Contents").GetComponentsInChildren<Image>().Count(i => i.name.StartsWith("Arrow") && i.enabled));
                }
                Tap(KeyFor(game.CurrentSequence[game.InputIndex]));
            }
            Assert.True(game.GameWon);
            Assert.Equal(12, rounds);
            // A run with no mistakes must score at least 3000, which earns exactly one tier 1
            // item. The score shows in the last chat line and on the result screen.
            Assert.True(game.Score >= 3000, game.Score.ToString());
            Assert.Equal(1, ItemsOfTier(body, ItemTier.Tier1));
            Assert.Contains(game.Score.ToString(), Chat.log.Last());
            Assert.Contains(game.Score.ToString(), screen.Find("Result/Text").GetComponent<HGTextMeshProUGUI>().text);
            CloseHud(hud);
        }

        [Fact]
        public void StratagemHeroCostsALunarCoinAndPlaysOncePerStage()
        {
            Game.Start();
            CharacterBody body = GameHost.SpawnSurvivor();
            NetworkUser user = LocalUserManager.GetFirstLocalUser().currentNetworkUser;
            Interactor player = body.GetComponent<Interactor>();

            // No coin: refused, nothing taken.
            StratagemHeroInteractable cabinet = EnterBazaar(body, 0);
            Assert.Equal("Stratagem Hero: insert coin, 1 lunar coin", cabinet.GetContextString(player));
            player.AttemptInteraction(cabinet.gameObject);
            Assert.False(cabinet.GetComponent<StratagemHeroController>().IsPlaying);
            Assert.Equal(Language.GetString("CALDAREX_HELLDIVER_HERO_DENIED_COINS"), Chat.log.Last());

            // With a coin: one game, then refused for the rest of the stage, the coins kept.
            user.lunarCoins = 3;
            player.AttemptInteraction(cabinet.gameObject);
            var game = cabinet.GetComponent<StratagemHeroController>();
            Assert.True(game.IsPlaying);
            // The first key is deliberately wrong: W, unless the code starts with Up, in which
            // case S. One wrong key ends the game.
            Tap(KeyFor(game.CurrentSequence[0]) == KeyCode.W ? KeyCode.S : KeyCode.W);
            Assert.False(game.IsPlaying);
            Assert.Contains("No reward", Chat.log.Last());
            player.AttemptInteraction(cabinet.gameObject);
            Assert.False(game.IsPlaying);
            // Three coins, one spent on the only game this stage: the refused try leaves 2.
            Assert.Equal(2u, user.lunarCoins);
            Assert.Equal(Language.GetString("CALDAREX_HELLDIVER_HERO_DENIED_PLAYED"), Chat.log.Last());
            Assert.Equal(Language.GetString("CALDAREX_HELLDIVER_HERO_CONTEXT_PLAYED"), cabinet.GetContextString(player));

            // The next visit plays again.
            cabinet = EnterBazaar(body, 2);
            player.AttemptInteraction(cabinet.gameObject);
            Assert.True(cabinet.GetComponent<StratagemHeroController>().IsPlaying);
            Assert.Equal(1u, user.lunarCoins);
            // The test leaves the bazaar so later tests do not start there.
            GameHost.LoadStage("skymeadow");
        }

        [Fact]
        public void StratagemHeroScoreEarnsAnItemOfEachTierItsScoreReaches()
        {
            Game.Start();
            // The game's drop lists hold no tier 2 item here: the 6500 reward shows in the chat's count only.
            foreach ((int score, int tier1, int tier3, string chat) in new[] { (2999, 0, 0, "No reward"), (3000, 1, 0, "1 reward!"),
                (6500, 1, 0, "2 rewards!"), (8199, 1, 0, "2 rewards!"), (8200, 1, 1, "3 rewards!") })
            {
                CharacterBody body = GameHost.SpawnSurvivor();
                // The report names the user by this network id.
                uint netId = LocalUserManager.GetFirstLocalUser().currentNetworkUser.netId.Value;
                StratagemHeroInteractable cabinet = EnterBazaar(body, 1);
                body.GetComponent<Interactor>().AttemptInteraction(cabinet.gameObject);

                // The client reports its score; a second report for the same game earns nothing.
                new StratagemHeroNet.ScoreReport { userNetId = netId, score = score }.Send(R2API.Networking.NetworkDestination.Server);
                // The 9999 report comes second and must be ignored, so the counts match the first
                // score.
                new StratagemHeroNet.ScoreReport { userNetId = netId, score = 9999 }.Send(R2API.Networking.NetworkDestination.Server);
                Assert.Equal(tier1, ItemsOfTier(body, ItemTier.Tier1));
                Assert.Equal(tier3, ItemsOfTier(body, ItemTier.Tier3));
                // The chat line carries the score between a closing '>' and an opening '<'.
                Assert.Contains(">" + score + "<", Chat.log.Last());
                Assert.Contains(chat, Chat.log.Last());
            }
            GameHost.LoadStage("skymeadow");
        }

        [Fact]
        public void LobbyDisplayWearsTheSelectedSkinAndIdlesWithItsWeaponHidden()
        {
            Game.Start();
            GameObject display = GameHost.ShowLobbyDisplay(1);
            // Display index 1 wears skin 1, which must be the classic skin.
            SkinDef skin = display.GetComponent<ModelSkinController>().skins[1];
            Assert.Equal("CALDAREX_HELLDIVER_SKIN_CLASSIC_NAME", skin.nameToken);
            // A part the skin dresses in another material than the preview's own.
            string PathOf(Transform part) => part.parent == skin.rootObject.transform ? part.name : PathOf(part.parent) + "/" + part.name;
            // The first renderer that the skin gives a material different from the prefab's own,
            // so the check shows the skin was applied and not just the prefab's default.
            CharacterModel.RendererInfo dressed = skin.skinDefParams.rendererInfos.First(r => r.defaultMaterial
                && r.defaultMaterial != GameHost.Survivor.displayPrefab.transform.Find(PathOf(r.renderer.transform)).GetComponent<Renderer>().sharedMaterial);
            Assert.Same(dressed.defaultMaterial, display.transform.Find(PathOf(dressed.renderer.transform)).GetComponent<Renderer>().sharedMaterial);

            // The idle: after a full breath it may stretch, then it breathes again; the gun never shows.
            var idle = display.GetComponent<LobbyDisplayController>();
            Animator animator = display.GetComponent<Animator>();
            // With the stretch chance forced to 1 and Breath set past its end at 1.1, one step
            // must move to Stretch. Stretch set near its end at 0.95 returns to Breath.
            idle.stretchChanceOverride = 1f;
            animator.Play("Breath", 0, 1.1f);
            GameHost.Step(1);
            Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName("Stretch"));
            animator.Play("Stretch", 0, 0.95f);
            GameHost.Step(1);
            Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName("Breath"));
            // The weapon bone is scaled to zero, which hides the gun.
            Assert.Equal(Vector3.zero, WeaponModelSwapper.WeaponBone(display.transform).localScale);
            Object.Destroy(display);
        }
    }
}
