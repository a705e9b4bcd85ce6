/*
 * Blocks certain skills for this mod's own bodies by wrapping GenericSkill.CanExecute. Init
 * installs the hook and defers building a per-body lookup table until the game has loaded, since
 * body indices are known only then. For a Helldiver, primary and secondary are refused while its
 * StratagemDialer is open, and special is refused while a stratagem is armed. For a trooper,
 * primary is refused according to its fire discipline. Every other case falls through to the
 * original check.
 */
using HelldiversMod.Modules.Characters;
using RoR2;
using UnityEngine;

namespace HelldiversMod.Survivors.Helldiver.Components
{
    public static class SkillGate
    {
        // Indexed by BodyIndex. No dictionary, no hashing, no allocation on the hot skill path.
        private static Ours[] byBody;

        public static void Init()
        {
            On.RoR2.GenericSkill.CanExecute += CanExecute;
            RoR2Application.onLoad += MapBodies;
        }

        private static void MapBodies()
        {
            // Sized to the body count so every catalog index has a slot; unmarked entries stay
            // Ours.No, the enum's zero value.
            byBody = new Ours[BodyCatalog.bodyCount];
            Mark(HelldiversSurvivor.instance.bodyPrefab, Ours.Helldiver);
            foreach (var prefab in SEAFTrooper.Bodies) Mark(prefab, Ours.Trooper);
        }

        private static void Mark(GameObject prefab, Ours kind)
        {
            // A null or unregistered prefab yields BodyIndex.None and is skipped.
            var index = prefab != null ? BodyCatalog.FindBodyIndex(prefab) : BodyIndex.None;
            if (index != BodyIndex.None) byBody[(int)index] = kind;
        }

        private static bool CanExecute(On.RoR2.GenericSkill.orig_CanExecute orig, GenericSkill self)
        {
            var body = self.characterBody;
            var kind = Kind(body);
            if (kind == Ours.Helldiver && Dialing(self, body)) return false;
            if (kind == Ours.Trooper && HoldingFire(self, body)) return false;
            return orig(self);
        }

        private static Ours Kind(CharacterBody body)
        {
            // Before onLoad has run the table is null, so every body reads as not ours.
            if (body == null || byBody == null) return Ours.No;
            var index = (int)body.bodyIndex;
            if (index < 0 || index >= byBody.Length) return Ours.No;
            return byBody[index];
        }

        public static bool IsHelldiver(CharacterBody body) => Kind(body) == Ours.Helldiver;
        public static bool IsOurs(CharacterBody body) => Kind(body) != Ours.No;

        private enum Ours : byte { No, Helldiver, Trooper }

        private static bool Dialing(GenericSkill skill, CharacterBody body)
        {
            var dialer = body.GetComponent<StratagemDialer>();
            var locator = body.skillLocator;
            if (dialer == null || locator == null) return false;
            if (dialer.IsOpen && (skill == locator.primary || skill == locator.secondary)) return true;
            return dialer.IsArmed && skill == locator.special;
        }

        private static bool HoldingFire(GenericSkill skill, CharacterBody body)
        {
            var discipline = body.GetComponent<SEAFFireDiscipline>();
            if (discipline == null || body.skillLocator == null || skill != body.skillLocator.primary) return false;
            if (discipline.HoldFire) return true;
            if (discipline.Firing) return false;
            var sync = body.GetComponent<HelldiversPowerWeaponSync>();
            // When the trooper is neither holding nor firing, primary stays blocked unless a power
            // weapon sync reports the Recoilless weapon.
            return sync == null || sync.ActiveWeapon != PowerWeaponType.Recoilless;
        }
    }
}
