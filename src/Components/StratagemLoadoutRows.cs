using HelldiversMod.Modules;
using RoR2;
using RoR2.UI;
using UnityEngine;

namespace HelldiversMod.Survivors.Helldiver.Components {

    // Adds the stratagem pickers to every screen that has a loadout panel in it, rather than only
    // the Helldiver's one in the character select screen.
    //
    // Each loadout panel rebuilds its rows from scratch every time it is rebuilt, so the picker is
    // rebuilt alongside it - clearing the old ones first - rather than once when the panel first
    // appears, so the rows always match whichever body the panel is now showing.
    public static class StratagemLoadoutRows {
        private static GameObject rowPrefab;
        private static GameObject buttonPrefab;

        public static void Init() {
            // Hooks every LoadoutPanelController, so the rows are added wherever such a panel is
            // rebuilt.
            On.RoR2.UI.LoadoutPanelController.Rebuild += OnRebuild;
        }

        private static void OnRebuild(On.RoR2.UI.LoadoutPanelController.orig_Rebuild orig, LoadoutPanelController self) {
            StratagemLoadoutPanel existing = self.GetComponent<StratagemLoadoutPanel>();
            if (existing != null) {
                // Cleared before orig runs, so the old stratagem rows are gone before the game
                // rebuilds its own.
                existing.Clear();
            }

            orig(self);

            // The local user is found through the event system this panel belongs to
            MPEventSystemLocator locator = self.GetComponent<MPEventSystemLocator>();
            LocalUser localUser = locator != null && locator.eventSystem != null ? locator.eventSystem.localUser : null;
            NetworkUser networkUser = localUser?.currentNetworkUser;
            // With no profile or network user there is nowhere to save a choice, so no rows are
            // added.
            if (localUser == null || localUser.userProfile == null || networkUser == null) {
                return;
            }

            // Only the Helldiver gets stratagems to choose from.
            // The body prefab the panel shows is the one that actually owns its StratagemSlots
            BodyIndex bodyIndex = self.currentDisplayData.bodyIndex;
            CharacterBody body = BodyCatalog.GetBodyPrefabBodyComponent(bodyIndex);
            StratagemSlots slots = body != null ? body.GetComponent<StratagemSlots>() : null;
            if (slots == null) {
                return;
            }

            // Borrow the game's own loadout row layout rather than building one from scratch.
            if (rowPrefab == null) {
                rowPrefab = LegacyResourcesAPI.Load<GameObject>("Prefabs/UI/Loadout/Row");
            }
            if (buttonPrefab == null) {
                buttonPrefab = LegacyResourcesAPI.Load<GameObject>("Prefabs/UI/Loadout/LoadoutButton");
            }

            // If either prefab fails to load, no rows are added; loading is tried again on the
            // next rebuild.
            if (rowPrefab == null || buttonPrefab == null) {
                return;
            }

            // The same StratagemLoadoutPanel is reused across rebuilds, so there is only ever one
            // on each panel.
            if (existing == null) {
                existing = self.gameObject.AddComponent<StratagemLoadoutPanel>();
            }
            existing.Build(self, localUser.userProfile, bodyIndex, body, slots, rowPrefab,
                buttonPrefab);
        }
    }
}
