/*
 * Plays the stratagem flow through the test host: opening the uplink, dialing a code, throwing the
 * beacon and each strike landing on placed enemies, then the dial modes, the True Democracy
 * artifact and the slots' cooldown rules. Spawn fills the loadout's stratagem slots by name and
 * seeds Unity's random state before spawning. Throw chains the uplink, the dial keys and primary
 * fire, and Call then hands the landing point to the host. Time moves in 0.02 s steps, which
 * Seconds converts from seconds, and strike timings are asserted just before and just after each
 * delay.
 */
using System;
using System.Collections.Generic;
using BepInEx.Configuration;
using HelldiversMod.Survivors.Helldiver;
using HelldiversMod.Survivors.Helldiver.Components;
using HelldiversMod.Survivors.Helldiver.SkillStates;
using Host;
using RoR2;
using R2API.Networking.Interfaces;
using RoR2.Projectile;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;
using Object = UnityEngine.Object;

namespace HelldiversMod.Tests
{
    public class StratagemTests : IDisposable
    {
        /// <summary>
        /// Enemies placed by this test, destroyed in Dispose. xUnit creates a new instance for
        /// every test, so the list starts empty each time.
        /// </summary>
        private readonly List<CharacterBody> enemies = new List<CharacterBody>();

        // Enemies, beacons and lasers of a test leave the scene with it, so no later test meets them.
        public void Dispose()
        {
            // The check on enemy skips bodies already destroyed. DestroyImmediate removes each
            // object at once, so FindObjectOfType does not return it again and each loop ends when
            // none are left.
            foreach (CharacterBody enemy in enemies) if (enemy) Object.DestroyImmediate(enemy.gameObject);
            for (StratagemOnImpact old; (old = Object.FindObjectOfType<StratagemOnImpact>()) != null;) Object.DestroyImmediate(old.gameObject);
            for (OrbitalLaserController old; (old = Object.FindObjectOfType<OrbitalLaserController>()) != null;) Object.DestroyImmediate(old.gameObject);
        }

        private CharacterBody Enemy(Vector3 at)
        {
            // Health of 100000 keeps the enemy alive, so the health it loses is the full damage
            // dealt.
            CharacterBody enemy = GameHost.PlaceEnemy(at, 100000f);
            enemies.Add(enemy);
            return enemy;
        }

        // The player's loadout: these stratagems in slots 1.., then a new run with the body spawned.
        private static CharacterBody Spawn(params string[] stratagems)
        {
            Game.Start();
            // The first spawn creates the local user when none exists yet, because its profile is
            // needed below.
            if (LocalUserManager.GetFirstLocalUser() == null) GameHost.SpawnSurvivor();
            GameObject prefab = GameHost.Survivor.bodyPrefab;
            GenericSkill[] skills = prefab.GetComponents<GenericSkill>();
            var loadout = new Loadout();
            for (int i = 0; i < stratagems.Length; i++)
            {
                // Slot i + 1 is found by skill name among all GenericSkills, and its variant by
                // Helldivers plus the given stratagem name.
                int slot = Array.FindIndex(skills, s => s.skillName == "StratagemSlot" + (i + 1));
                int variant = Array.FindIndex(skills[slot].skillFamily.variants, v => v.skillDef.skillName == "Helldivers" + stratagems[i]);
                loadout.bodyLoadoutManager.SetSkillVariant(BodyCatalog.FindBodyIndex(prefab), slot, (uint)variant);
            }
            LocalUserManager.GetFirstLocalUser().userProfile.SetLoadout(loadout);
            // Scatter and drift repeat from run to run.
            UnityEngine.Random.InitState(5);
            return GameHost.SpawnSurvivor();
        }

        private static void Press(KeyCode key)
        {
            Input.SetKey(key, true);
            GameHost.Step(1);
            Input.SetKey(key, false);
            GameHost.Step(4);
        }

        // A skill button, pressed a moment (0.16 s) after whatever came before.
        private static void Press(Action<bool> button)
        {
            // Eight steps of 0.02 s make the 0.16 s; the button is then held for two steps and
            // released for two.
            GameHost.Step(8);
            button(true);
            GameHost.Step(2);
            button(false);
            GameHost.Step(2);
        }

        private static void Special(CharacterBody body) => Press(d => body.inputBank.skill4.down = d);
        private static void Primary(CharacterBody body) => Press(d => body.inputBank.skill1.down = d);

        // Special again puts the armed beacon away; the uplink is ready again half a second later.
        private static void PutAway(CharacterBody body)
        {
            Special(body);
            GameHost.Step(25);
        }

        private static void Dial(string code)
        {
            foreach (char c in code)
                Press(c == 'U' ? KeyCode.UpArrow : c == 'D' ? KeyCode.DownArrow : c == 'L' ? KeyCode.LeftArrow : KeyCode.RightArrow);
        }

        // Uplink, code, throw: the beacon in flight.
        private static StratagemOnImpact Throw(CharacterBody body, string code)
        {
            Special(body);
            Dial(code);
            Primary(body);
            // Fifteen steps (0.3 s) let the thrown beacon appear. The first StratagemOnImpact
            // found is returned, or null if there is none.
            GameHost.Step(15);
            return Object.FindObjectOfType<StratagemOnImpact>();
        }

        // ... and the host reports its landing at the point.
        private static StratagemOnImpact Call(CharacterBody body, string code, Vector3 at)
        {
            StratagemOnImpact beacon = Throw(body, code);
            GameHost.ReportImpact(beacon.gameObject, at);
            return beacon;
        }

        /// <summary>
        /// Damage taken, as full health minus current health.
        /// </summary>
        private static float Lost(CharacterBody enemy) => enemy.healthComponent.fullHealth - enemy.healthComponent.health;

        /// <summary>
        /// Rounds to whole 0.02 s steps, so 3.8 s is 190 steps and 0.5 s is 25, and returns its
        /// argument.
        /// </summary>
        private static float Seconds(float s) { GameHost.Step(Mathf.RoundToInt(s / 0.02f)); return s; }

        /// <summary>
        /// Reads a non-public instance field declared on the object's own type, by reflection.
        /// </summary>
        private static T Private<T>(object o, string field) =>
            (T)o.GetType().GetField(field, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(o);

        [Fact]
        public void SpecialOpensTheUplinkACodeArmsTheBeaconAndPrimaryThrowsIt()
        {
            CharacterBody body = Spawn("OrbitalPrecision");
            var dialer = body.GetComponent<StratagemDialer>();
            GenericSkill slot = dialer.Slot(0);
            EntityStateMachine uplink = EntityStateMachine.FindByCustomName(body.gameObject, "Uplink");

            Special(body);
            Assert.IsType<StratagemUplinkState>(uplink.state);
            Assert.True(dialer.IsOpen);
            Assert.True(body.HasBuff(HelldiversBuffs.stratagemUplinkBuff));
            // The dial keys don't fire the guns.
            Assert.False(body.skillLocator.primary.CanExecute());
            Assert.False(body.skillLocator.secondary.CanExecute());

            Dial("RRU");
            Assert.IsType<StratagemArmedState>(uplink.state);
            Assert.False(dialer.IsOpen);
            Assert.False(body.HasBuff(HelldiversBuffs.stratagemUplinkBuff));
            // Armed, the primary skill is swapped for the stratagem's throw skill and a HeldBeacon
            // sits in the right hand.
            Assert.Same(StratagemCatalog.Get(StratagemType.OrbitalPrecision).ThrowSkillDef, body.skillLocator.primary.skillDef);
            Assert.NotNull(body.GetComponent<HelldiversAnimatorDriver>().HandR.Find("HeldBeacon"));
            // Armed, the uplink stays shut even once its stock is back.
            GameHost.Step(30);
            Assert.Equal(1, body.skillLocator.special.stock);
            Assert.False(body.skillLocator.special.CanExecute());

            Primary(body);
            // After the throw the slot's stock is 0, primary is the Liberator again, and the
            // beacon flies forward from the body, past z 5.
            GameHost.Step(25);
            Assert.Equal(0, slot.stock);
            Assert.Equal("HelldiversLiberator", body.skillLocator.primary.skillDef.skillName);
            Assert.IsNotType<StratagemArmedState>(uplink.state);
            Assert.Null(body.GetComponent<HelldiversAnimatorDriver>().HandR.Find("HeldBeacon"));
            StratagemOnImpact beacon = Object.FindObjectOfType<StratagemOnImpact>();
            Assert.Equal(StratagemType.OrbitalPrecision, beacon.stratagemType);
            Assert.Same(body.gameObject, beacon.GetComponent<ProjectileController>().owner);
            Assert.True(beacon.transform.position.z > 5f);
        }

        [Fact]
        public void TheBeaconLandsShowsItsBeamAndOrbitalPrecisionStrikesAfterTheDelay()
        {
            CharacterBody body = Spawn("OrbitalPrecision");
            // The enemy stands 2 m beyond the point where the beacon lands.
            CharacterBody enemy = Enemy(new Vector3(0f, 0f, 32f));
            StratagemOnImpact beacon = Call(body, "RRU", new Vector3(0f, 0f, 30f));

            // Once landed, the beacon stops its ProjectileSimple and the vertical beam stands at
            // the landing point.
            Assert.False(beacon.GetComponent<ProjectileSimple>().enabled);
            Assert.Equal(new Vector3(0f, 0f, 30f), beacon.LandPosition);
            GameObject beam = Private<GameObject>(beacon, "verticalBeam");
            Assert.Equal(new Vector3(0f, 0f, 30f), beam.transform.position);
            // Nothing has hit at 3.8 s; by 4.2 s the enemy has lost 60 times the body's damage and
            // the beam is gone, so the strike falls in between.
            Seconds(3.8f);
            Assert.Equal(0f, Lost(enemy));
            Assert.True(beam);
            Seconds(0.4f);
            Assert.Equal(60f * body.damage, Lost(enemy));
            Assert.False(beam);
        }

        [Fact]
        public void AClientsBeaconLandsWhereTheServerAnnouncesIt()
        {
            CharacterBody body = Spawn("OrbitalPrecision");
            StratagemOnImpact beacon = Throw(body, "RRU");
            Vector3 rest = new Vector3(3f, 1f, 12f);
            // With NetworkServer.active false, the game acts as a client while the landing is
            // announced. finally turns the server back on even if Send throws.
            NetworkServer.active = false;
            try
            {
                new ProjectileLandedNet.Landed { netId = beacon.GetComponent<NetworkIdentity>().netId.Value, position = rest, rotation = Quaternion.identity }
                    .Send(R2API.Networking.NetworkDestination.Clients);
            }
            finally
            {
                NetworkServer.active = true;
            }
            Assert.Equal(rest, beacon.LandPosition);
            Assert.False(beacon.GetComponent<ProjectileSimple>().enabled);
        }

        [Theory]
        [InlineData("Orbital120mm", "RRDLRD", 5f, 2.5f)]
        [InlineData("OrbitalGatling", "RDLUU", 4f, 6f)]
        public void OrbitalBarragesShellTheBeaconsArea(string stratagem, string code, float delay, float barrage)
        {
            CharacterBody body = Spawn(stratagem);
            CharacterBody enemy = Enemy(new Vector3(0f, 0f, 30f));
            Call(body, code, new Vector3(0f, 0f, 30f));
            // Nothing may hit before the delay, and within the barrage time after it the enemy on
            // the beacon has lost health; for the 120mm that is 5 s, then 2.5 s.
            Seconds(delay);
            Assert.Equal(0f, Lost(enemy));
            Seconds(barrage);
            Assert.True(Lost(enemy) > 0f);
        }

        [Fact]
        public void OrbitalEMSRootsEnemiesWithoutDamage()
        {
            CharacterBody body = Spawn("OrbitalEMS");
            CharacterBody enemy = Enemy(new Vector3(5f, 0f, 30f));
            Call(body, "RRLD", new Vector3(0f, 0f, 30f));
            // The root is absent at 3.9 s and present at 4.4 s. It lands on the enemy 5 m off the
            // beacon but not on the player, and deals no damage.
            Seconds(3.9f);
            Assert.False(enemy.HasBuff(HelldiversBuffs.emsRootBuff));
            Seconds(0.5f);
            Assert.True(enemy.HasBuff(HelldiversBuffs.emsRootBuff));
            Assert.False(body.HasBuff(HelldiversBuffs.emsRootBuff));
            Assert.Equal(0f, Lost(enemy));
        }

        [Fact]
        public void OrbitalLaserWalksToTheNearestEnemyAndBurnsIt()
        {
            CharacterBody body = Spawn("OrbitalLaser");
            CharacterBody enemy = Enemy(new Vector3(12f, 0f, 30f));
            Call(body, "RDURD", new Vector3(0f, 0f, 30f));
            // After 3.1 s the laser exists but has not yet hurt the enemy 12 m to the side. 1.5 s
            // later it has moved past x 8 toward the enemy and dealt at least 4 times the body's
            // damage.
            Seconds(3.1f);
            OrbitalLaserController laser = Object.FindObjectOfType<OrbitalLaserController>();
            Assert.Equal(0f, Lost(enemy));
            Seconds(1.5f);
            Assert.True(laser.transform.position.x > 8f);
            Assert.True(Lost(enemy) >= 4f * body.damage);
        }

        [Theory]
        [InlineData("EagleAirstrike", "URDR", 3f, 1f, 0f)]
        [InlineData("Eagle500kg", "URDDD", 5.5f, 2.2f, 0.4f)]
        [InlineData("EagleStrafing", "URR", 2.5f, 1f, 0f)]
        public void EaglesFlyInAndHitTheBeaconsArea(string stratagem, string code, float delay, float after, float bossShear)
        {
            CharacterBody body = Spawn(stratagem);
            // A champion 6 m beyond the beacon. bossShear is the share of its combined health it
            // must at least lose; the 500kg has to take more than 0.4 of it.
            CharacterBody boss = Enemy(new Vector3(0f, 0f, 36f));
            boss.isChampion = true;
            Call(body, code, new Vector3(0f, 0f, 30f));
            // 0.6 s before the delay the eagle is already flying and the boss is unhurt.
            Seconds(delay - 0.6f);
            Assert.NotNull(Object.FindObjectOfType<EagleFlight>());
            Assert.Equal(0f, Lost(boss));
            Seconds(0.6f + after);
            Assert.True(Lost(boss) > bossShear * boss.healthComponent.fullCombinedHealth);
        }

        private static void DialMode(DialInput mode)
        {
            // Setting the config entry must update HelldiversStaticValues at once, with no step.
            HelldiversConfig.dialInput.Value = mode;
            Assert.Equal(mode, HelldiversStaticValues.dialInput);
        }

        [Fact]
        public void CodesPickTheFirstMatchingSlotWithStockAndAWrongKeyIsAnError()
        {
            CharacterBody body = Spawn("OrbitalPrecision", "EagleStrafing", "EagleAirstrike", "OrbitalPrecision");
            var dialer = body.GetComponent<StratagemDialer>();
            EntityStateMachine uplink = EntityStateMachine.FindByCustomName(body.gameObject, "Uplink");

            Special(body);
            // After U only slots 2 and 3, the Eagles whose codes start with U, are candidates. L
            // matches neither, so it flashes an error and clears what was typed, and the uplink
            // stays open.
            Dial("U");
            Assert.Equal(new[] { false, true, true, false }, dialer.Candidate);
            Dial("L");
            Assert.True(dialer.ErrorFlashUntil > Time.time);
            Assert.Empty(dialer.Typed);
            Assert.IsType<StratagemUplinkState>(uplink.state);
            // URR completes slot 2's code. ArmedSlot is 0-based, so it reads 1.
            Dial("URR");
            Assert.Equal(1, dialer.ArmedSlot);
            PutAway(body);
            Assert.False(dialer.IsArmed);
            Assert.Equal("HelldiversLiberator", body.skillLocator.primary.skillDef.skillName);

            // The same code in slots 1 and 4: slot 1 first, slot 4 once slot 1 has no stock.
            Throw(body, "RRU");
            Assert.Equal(0, dialer.Slot(0).stock);
            Special(body);
            Dial("RRU");
            // With slot 1 spent, the same RRU arms slot 4, index 3.
            Assert.Equal(3, dialer.ArmedSlot);
            PutAway(body);

            // Jump puts the uplink away.
            Special(body);
            Press(d => body.inputBank.jump.down = d);
            Assert.False(dialer.IsOpen);
            Assert.False(body.HasBuff(HelldiversBuffs.stratagemUplinkBuff));
        }

        [Fact]
        public void QuickKeysPickASlotOnlyInQuickKeysModeAndMoveKeysDialWithTheMoveAxes()
        {
            CharacterBody body = Spawn("OrbitalPrecision", "EagleStrafing");
            var dialer = body.GetComponent<StratagemDialer>();
            try
            {
                // In the default QuickKeys mode, key 2 arms the second slot at once.
                Special(body);
                Press(KeyCode.Alpha2);
                Assert.Equal(1, dialer.ArmedSlot);
                PutAway(body);

                DialMode(DialInput.ArrowKeys);
                Special(body);
                // In ArrowKeys mode key 2 does nothing and the uplink stays open. Jump closes it,
                // and 25 steps let the uplink be used again.
                Press(KeyCode.Alpha2);
                Assert.False(dialer.IsArmed);
                Assert.True(dialer.IsOpen);
                Press(d => body.inputBank.jump.down = d);
                GameHost.Step(25);

                DialMode(DialInput.MoveKeys);
                Rewired.Player player = LocalUserManager.GetFirstLocalUser().inputPlayer;
                Special(body);
                // With the uplink open in MoveKeys mode, the body's movement input is cleared
                // every step. Up, right, right on the move axes then dial URR for slot 2, and once
                // armed the movement goes through again.
                body.inputBank.moveVector = Vector3.forward;
                GameHost.Step(1);
                Assert.Equal(Vector3.zero, body.inputBank.moveVector);
                foreach (var (axis, value) in new[] { ("MoveVertical", 1f), ("MoveHorizontal", 1f), ("MoveHorizontal", 1f) })
                {
                    player.SetAxis(axis, value);
                    GameHost.Step(4);
                    player.SetAxis(axis, 0f);
                    GameHost.Step(4);
                }
                Assert.Equal(1, dialer.ArmedSlot);
                body.inputBank.moveVector = Vector3.forward;
                GameHost.Step(1);
                Assert.Equal(Vector3.forward, body.inputBank.moveVector);
                PutAway(body);

                // A quick key on a slot with no stock is an error.
                DialMode(DialInput.QuickKeys);
                Throw(body, "RRU");
                // Twenty-five steps wait out the uplink after the throw, which leaves slot 1 with
                // no stock.
                GameHost.Step(25);
                Special(body);
                Press(KeyCode.Alpha1);
                Assert.False(dialer.IsArmed);
                Assert.True(dialer.ErrorFlashUntil > Time.time);
                PutAway(body);

                // True Democracy makes dialing mandatory: key 1 arms nothing, the code still arms.
                RunArtifactManager.instance.SetArtifactEnabled(TrueDemocracy.artifactDef, true);
                // Slot 1's stock is put back, so only the artifact can be what refuses key 1.
                dialer.Slot(0).stock = 1;
                Special(body);
                Press(KeyCode.Alpha1);
                Assert.False(dialer.IsArmed);
                Dial("RRU");
                Assert.Equal(0, dialer.ArmedSlot);
            }
            finally
            {
                // The artifact and the default dial mode are restored even when an assertion
                // fails.
                RunArtifactManager.instance.SetArtifactEnabled(TrueDemocracy.artifactDef, false);
                DialMode(DialInput.QuickKeys);
            }
        }

        [Fact]
        public void TrueDemocracySetsItsOwnCooldownsAndCharges()
        {
            CharacterBody body = Spawn("OrbitalPrecision", "EagleStrafing", "Eagle500kg");
            var dialer = body.GetComponent<StratagemDialer>();
            // Without the artifact the slots have 35 s, 3 charges and 210 s. With it, after
            // RecalculateStats, they have 80 s, 4 charges that are filled at once, and 150 s.
            Assert.Equal(35f, dialer.Slot(0).finalRechargeInterval);
            Assert.Equal(3, dialer.Slot(1).maxStock);
            Assert.Equal(210f, dialer.Slot(2).finalRechargeInterval);
            try
            {
                RunArtifactManager.instance.SetArtifactEnabled(TrueDemocracy.artifactDef, true);
                body.RecalculateStats();
                Assert.Equal(80f, dialer.Slot(0).finalRechargeInterval);
                Assert.Equal(4, dialer.Slot(1).maxStock);
                Assert.Equal(4, dialer.Slot(1).stock);
                Assert.Equal(150f, dialer.Slot(2).finalRechargeInterval);
                // SEAF has no value of its own: its usual cooldown stays.
                Assert.Equal(300f, StratagemCatalog.Get(StratagemType.SEAFReinforcements).SkillDef.baseRechargeInterval);
            }
            finally
            {
                RunArtifactManager.instance.SetArtifactEnabled(TrueDemocracy.artifactDef, false);
            }
            // Recalculated after the artifact is turned off, the usual values return.
            body.RecalculateStats();
            Assert.Equal(35f, dialer.Slot(0).finalRechargeInterval);
            Assert.Equal(3, dialer.Slot(1).maxStock);
        }

        [Fact]
        public void CooldownItemsScaleTheSlotsAndAmmoPacksAdvanceTheirRecharge()
        {
            CharacterBody body = Spawn("OrbitalPrecision", "EagleStrafing");
            var dialer = body.GetComponent<StratagemDialer>();
            body.inventory.GiveItemPermanent(RoR2Content.Items.AlienHead, 2);
            GameHost.Step(1);
            // Two Alien Heads give 0.75 × 0.75 = 0.5625 of the 35 s, about 19.69 s.
            Assert.Equal(35f * 0.5625f, dialer.Slot(0).finalRechargeInterval, 3);
            // The Afterburner's cut is the utility's own, not the stratagems'.
            body.inventory.GiveItemPermanent(RoR2Content.Items.UtilitySkillMagazine, 1);
            GameHost.Step(1);
            Assert.Equal(35f * 0.5625f, dialer.Slot(0).finalRechargeInterval, 3);
            body.inventory.GiveItemPermanent(DLC1Content.Items.EquipmentMagazineVoid, 2);
            GameHost.Step(1);
            // Two void equipment magazines multiply the interval by a further 0.81: 19.69 × 0.81 ≈
            // 15.95 s.
            Assert.Equal(35f * 0.5625f * 0.81f, dialer.Slot(0).finalRechargeInterval, 3);

            Throw(body, "RRU");
            GenericSkill slot = dialer.Slot(0);
            float before = slot.rechargeStopwatch;
            GameHost.PickUpAmmoPack(body);
            // The ammo pack moves the spent slot's stopwatch on by 5% of its interval, about 0.8 s
            // here, without giving back stock. Slot 2, which was never used, stays at 0.
            Assert.Equal(before + slot.finalRechargeInterval * 0.05f, slot.rechargeStopwatch, 4);
            Assert.Equal(0, slot.stock);
            Assert.Equal(0f, dialer.Slot(1).rechargeStopwatch);

            // The frenzy's no-cooldown buff runs the slots' recharge three times as fast.
            before = slot.rechargeStopwatch;
            body.AddBuff(RoR2Content.Buffs.NoCooldowns);
            GameHost.Step(10);
            body.RemoveBuff(RoR2Content.Buffs.NoCooldowns);
            // Ten steps of 0.02 s count three times over, 0.6 s instead of 0.2 s.
            Assert.Equal(before + 10 * 0.02f * 3f, slot.rechargeStopwatch, 3);
        }
    }
}
