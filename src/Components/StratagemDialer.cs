/*
 * Lets a character dial a directional code to choose one of its stratagem slots and then arm it.
 * Open snapshots each slot's code, Update polls input on the authoritative machine, and Push
 * narrows the candidate slots by prefix until one code is complete, which sets PendingFire. Arm
 * swaps the primary skill for the stratagem's throw skill and puts a static copy of the beacon in
 * the right hand; Disarm reverses both and restores the saved primary stock. A static move lock,
 * applied through a hook on the player controller, zeroes movement while the move keys are used
 * for dialing.
 */
using System;
using System.Collections.Generic;
using BepInEx.Configuration;
using HelldiversMod.Modules;
using Rewired;
using RoR2;
using RoR2.Projectile;
using RoR2.Skills;
using UnityEngine;
using HG;
using static HelldiversMod.Survivors.Helldiver.Components.StratagemHeroController;
using HelldiversMod.Survivors.Helldiver;
using Direction = HelldiversMod.Survivors.Helldiver.Components.StratagemHeroController.Direction;

namespace HelldiversMod.Survivors.Helldiver.Components
{
    public static class DialInputMode
    {
        /// <summary>
        /// With True Democracy active, a configured QuickKeys mode becomes ArrowKeys, so the code
        /// must be dialed; every other setting is returned unchanged.
        /// </summary>
        public static DialInput Current =>
            HelldiversStaticValues.dialInput != DialInput.QuickKeys || !TrueDemocracy.Active
                ? HelldiversStaticValues.dialInput : DialInput.ArrowKeys;
    }

    public class StratagemDialer : MonoBehaviour
    {
        private CharacterBody body;
        private StratagemSlots slots;
        private Player player;

        /// <summary>
        /// Primary skill def and stock at arming time, restored by Disarm.
        /// </summary>
        private SkillDef savedPrimaryDef;
        private int savedPrimaryStock;
        private GameObject heldBeacon;
        public const float heldScale = 0.4f;
        private GameObject hiddenGun;

        /// <summary>
        /// Axis values from the previous poll, used to detect a threshold crossing.
        /// </summary>
        private float prevH;
        private float prevV;

        private float inputCooldown;
        private const float InputCooldownTime = 0.05f;
        private const float Threshold = 0.5f;
        /// <summary>
        /// Shared by every dialer and read by the controller hook installed in Init.
        /// </summary>
        private static readonly HashSet<CharacterBody> moveLocked = new HashSet<CharacterBody>();

        public bool IsOpen { get; private set; }
        public bool IsArmed => ArmedSlot >= 0;
        public int ArmedSlot { get; private set; } = -1;
        public bool Threw;
        public float ErrorFlashUntil { get; private set; }

        public readonly List<Direction> Typed = new List<Direction>();
        /// <summary>
        /// Codes are refreshed on Open; Candidate marks the slots that still match what has been
        /// typed.
        /// </summary>
        public readonly Direction[][] Codes = new Direction[StratagemSlots.Count][];
        public readonly bool[] Candidate = new bool[StratagemSlots.Count];
        /// <summary>
        /// Slot chosen by a completed code or a quick key, or -1 when none; Open and Close reset
        /// it.
        /// </summary>
        public int PendingFire = -1;

        public event Action OnOpened;
        public event Action OnClosed;
        public event Action OnInputChanged;
        public event Action OnError;

        public static Direction[] CodeFor(SkillDef def)
        {
            var profile = StratagemCatalog.FromSkillDef(def);
            return profile != null ? profile.Dial : null;
        }

        public static void SetMoveLock(CharacterBody b, bool on)
        {
            if (b == null) return;
            if (on) moveLocked.Add(b);
            else moveLocked.Remove(b);
        }

        public static void Init()
        {
            On.RoR2.PlayerCharacterMasterController.Update += (orig, self) =>
            {
                // Runs after the original update so the zeroed move vector replaces the input it
                // just wrote; the empty check keeps the common case cheap.
                orig(self);
                if (moveLocked.Count == 0) return;
                var b = self.body;
                if (b != null && b.inputBank != null && moveLocked.Contains(b)) b.inputBank.moveVector = Vector3.zero;
            };
        }

        private void Awake()
        {
            body = GetComponent<CharacterBody>();
            slots = GetComponent<StratagemSlots>();
        }

        public GenericSkill Slot(int i) => slots != null ? slots.Slot(i) : null;

        /// <summary>
        /// A slot is armable only with stock left, a catalog profile that has a beacon, and, for
        /// SEAF reinforcements, a squad that is not full.
        /// </summary>
        public bool CanArm(int i)
        {
            var skill = Slot(i);
            if (skill == null || skill.stock <= 0) return false;
            var profile = StratagemCatalog.FromSkillDef(skill.skillDef);
            if (profile == null || profile.Beacon() == null) return false;
            if (profile.Type == StratagemType.SEAFReinforcements && body != null
                && SEAFTrooper.SquadFull(body.master)) return false;
            return true;
        }

        public void Open()
        {
            for (var i = 0; i < StratagemSlots.Count; i++)
            {
                var skill = Slot(i);
                Codes[i] = skill != null ? CodeFor(skill.skillDef) : null;
            }
            ResetCandidates();
            Typed.Clear();
            PendingFire = -1;
            ErrorFlashUntil = 0f;
            IsOpen = true;
            prevH = prevV = 0f;
            // Stays null unless the body's master has a local user; without one, Poll reads only
            // arrow keys.
            player = null;
            var pcmc = body != null && body.master != null ? body.master.playerCharacterMasterController : null;
            if (pcmc != null && pcmc.networkUser != null && pcmc.networkUser.localUser != null)
                player = pcmc.networkUser.localUser.inputPlayer;
            // In MoveKeys mode the movement axes dial the code, so the body is held still until
            // Close.
            if (DialInputMode.Current == DialInput.MoveKeys) SetMoveLock(body, true);
            OnOpened?.Invoke();
        }

        public void Close()
        {
            if (!IsOpen) return;
            IsOpen = false;
            Typed.Clear();
            PendingFire = -1;
            // Released whatever the mode, since releasing an absent lock does nothing.
            SetMoveLock(body, false);
            OnClosed?.Invoke();
        }

        public void Arm(int slot)
        {
            // Only one stratagem is armed at a time; the old override is removed first.
            if (IsArmed) Disarm();
            var skill = Slot(slot);
            var p = StratagemCatalog.FromSkillDef(skill != null ? skill.skillDef : null);
            var primary = body != null && body.skillLocator != null ? body.skillLocator.primary : null;
            // On a missing profile, throw skill or primary, nothing is armed and ArmedSlot stays
            // -1.
            if (p == null || p.ThrowSkillDef == null || primary == null) return;
            savedPrimaryDef = primary.skillDef;
            savedPrimaryStock = primary.stock;
            // The override is keyed by this dialer, which Disarm passes again to remove it.
            primary.SetSkillOverride(this, p.ThrowSkillDef, GenericSkill.SkillOverridePriority.Contextual);
            ArmedSlot = slot;
            Threw = false;
            ShowBeacon(p.Beacon());
        }

        public void Disarm()
        {
            if (!IsArmed) return;
            var skill = Slot(ArmedSlot);
            var p = StratagemCatalog.FromSkillDef(skill != null ? skill.skillDef : null);
            var primary = body != null && body.skillLocator != null ? body.skillLocator.primary : null;
            ArmedSlot = -1;
            if (primary != null && p != null && p.ThrowSkillDef != null)
            {
                primary.UnsetSkillOverride(this, p.ThrowSkillDef, GenericSkill.SkillOverridePriority.Contextual);
                // Stock is restored only when the primary is back on the saved def; for example, a
                // primary with 3 charges gets 3 back after the throw skill is removed.
                if (primary.skillDef == savedPrimaryDef) primary.stock = savedPrimaryStock;
            }
            savedPrimaryDef = null;
            HideBeacon();
        }

        public static readonly Vector3 heldOffset = new Vector3(0f, 0.05f, -0.05f);

        private void ShowBeacon(GameObject beaconPrefab)
        {
            HideBeacon();
            var drv = body != null ? body.GetComponent<HelldiversAnimatorDriver>() : null;
            var handR = drv != null ? drv.HandR : null;
            if (handR == null) return;
            var model = body.modelLocator != null ? body.modelLocator.modelTransform : null;
            var locator = model != null ? model.GetComponent<ChildLocator>() : null;
            if (locator != null)
            {
                var gunName = WeaponModelSwapper.GunAt(
                    model.GetComponent<Animator>().GetInteger("weaponIndex")).model;
                var gun = locator.FindChild(gunName).gameObject;
                // Only an active gun is hidden, so HideBeacon re-enables just the one it hid.
                if (gun.activeSelf) { hiddenGun = gun; hiddenGun.SetActive(false); }
            }
            var beacon = beaconPrefab != null ? beaconPrefab.GetComponent<ProjectileController>() : null;
            var ghost = beacon != null ? beacon.ghostPrefab : null;
            if (ghost == null) return;
            heldBeacon = UnityEngine.Object.Instantiate(ghost, handR);
            heldBeacon.name = "HeldBeacon";
            heldBeacon.transform.localPosition = heldOffset;
            heldBeacon.transform.localRotation = UnityEngine.Quaternion.identity;
            heldBeacon.transform.localScale *= heldScale;
            var gc = heldBeacon.GetComponent<ProjectileGhostController>();
            // Stripping the ghost controller, network identity and colliders turns the copy into a
            // static prop held in the hand.
            if (gc != null) UnityEngine.Object.DestroyImmediate(gc);
            var ni = heldBeacon.GetComponent<UnityEngine.Networking.NetworkIdentity>();
            if (ni != null) UnityEngine.Object.DestroyImmediate(ni);
            foreach (var c in heldBeacon.GetComponentsInChildren<Collider>(true)) UnityEngine.Object.Destroy(c);
        }

        private void HideBeacon()
        {
            if (heldBeacon != null) { UnityEngine.Object.Destroy(heldBeacon); heldBeacon = null; }
            if (hiddenGun != null) { hiddenGun.SetActive(true); hiddenGun = null; }
        }

        private void OnDisable()
        {
            // Releases the move lock and the primary override if the component is switched off
            // mid-dial.
            SetMoveLock(body, false);
            if (IsArmed) Disarm();
        }

        private void Update()
        {
            if (!IsOpen || body == null || !body.hasEffectiveAuthority) return;
            // A press starts a 0.05 s cooldown in which the whole update is skipped.
            if (inputCooldown > 0f) { inputCooldown -= Time.deltaTime; return; }
            if (DialInputMode.Current == DialInput.QuickKeys && PendingFire < 0)
            {
                int key = PollQuickKey();
                // Quick keys pick a slot outright, skipping the code, in QuickKeys mode when no
                // fire is pending.
                if (key >= 0 && !Config.Typing()) { PendingFire = key; inputCooldown = InputCooldownTime; return; }
            }
            var d = Poll();
            // Input is ignored while Config.Typing() reports true, and the cooldown starts only
            // after an accepted direction.
            if (d == null || Config.Typing()) return;
            inputCooldown = InputCooldownTime;
            Push(d.Value);
        }

        private static int PollQuickKey()
        {
            var keys = HelldiversStaticValues.quickKeys;
            if (keys == null) return -1;
            for (var i = 0; i < keys.Length; i++)
                if (Config.GetKeyPressed(keys[i])) return i;
            return -1;
        }

        // Step presses on rising edge only.
        private Direction? Poll()
        {
            // Arrow keys work alongside the active input mode.
            if (Input.GetKeyDown(KeyCode.UpArrow)) return Direction.Up;
            if (Input.GetKeyDown(KeyCode.DownArrow)) return Direction.Down;
            if (Input.GetKeyDown(KeyCode.LeftArrow)) return Direction.Left;
            if (Input.GetKeyDown(KeyCode.RightArrow)) return Direction.Right;
            // The movement axes are read only in MoveKeys mode with a known player; an arrow key
            // returning earlier leaves prevH and prevV unchanged.
            if (DialInputMode.Current != DialInput.MoveKeys || player == null) return null;
            float h = player.GetAxisRaw("MoveHorizontal");
            float v = player.GetAxisRaw("MoveVertical");
            Direction? pressed = null;
            // Each axis counts only on the frame it crosses 0.5: v going from 0.3 to 0.8 gives one
            // Up, and holding 0.8 gives nothing more. When several axes cross in one frame, Up,
            // Down, Right, Left is the order of preference.
            if (v >= Threshold && prevV < Threshold) pressed = Direction.Up;
            else if (v <= -Threshold && prevV > -Threshold) pressed = Direction.Down;
            else if (h >= Threshold && prevH < Threshold) pressed = Direction.Right;
            else if (h <= -Threshold && prevH > -Threshold) pressed = Direction.Left;
            prevH = h;
            prevV = v;
            return pressed;
        }

        public enum PushResult { None, Progress, Fired, Error }

        public PushResult Push(Direction d)
        {
            Typed.Add(d);
            int winner = -1, survivors = 0;
            for (var i = 0; i < StratagemSlots.Count; i++)
            {
                var code = Codes[i];
                // A slot survives when its code is at least as long as the input, it is still
                // armable, and it matches on every typed step.
                bool s = code != null && code.Length >= Typed.Count && CanArm(i);
                if (s) for (var j = 0; j < Typed.Count; j++) if (code[j] != Typed[j]) { s = false; break; }
                Candidate[i] = s;
                if (s)
                {
                    survivors++;
                    // The lowest slot whose whole code matches wins, even if a longer code shares
                    // the prefix: with Up,Down and Up,Down,Left, typing Up,Down fires the first.
                    if (code.Length == Typed.Count && winner < 0) winner = i;
                }
            }
            if (winner >= 0)
            {
                Util.PlaySound("Play_Dial_Tone", gameObject);
                PendingFire = winner;
                Typed.Clear();
                ResetCandidates();
                OnInputChanged?.Invoke();
                return PushResult.Fired;
            }
            // With no slot left matching, the input is cleared and flagged as an error.
            if (survivors == 0) { Fail(); return PushResult.Error; }
            Util.PlaySound("Play_Dial_Tone", gameObject);
            OnInputChanged?.Invoke();
            return PushResult.Progress;
        }

        public void Fail()
        {
            // The error flash lasts 0.3 s from now.
            ErrorFlashUntil = Time.time + 0.3f;
            Typed.Clear();
            ResetCandidates();
            OnInputChanged?.Invoke();
            OnError?.Invoke();
        }

        private void ResetCandidates()
        {
            // Every armable slot with a code is a candidate again.
            for (var i = 0; i < StratagemSlots.Count; i++) Candidate[i] = Codes[i] != null && CanArm(i);
        }
    }
}
