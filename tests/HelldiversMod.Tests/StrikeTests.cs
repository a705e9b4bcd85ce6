/*
 * Integration tests that run the mod's stratagem call-ins end to end inside a hosted game. Each
 * call-in fires the stratagem's beacon from the player's body the way the throw skill does,
 * reports its impact at a chosen point, and then steps game time until the delivery shows up.
 * Shared helpers find what arrived (turret masters, weapon crates, the relay, SEAF troopers), make
 * every projectile those bodies fired hit their target, and advance time in coarse steps. Every
 * test starts with Game.Start. Tests that rely on targeting first kill all monsters, SEAF tests
 * kill the squad in a finally block, and the last test changes the local loadout and then restores
 * it.
 */
using System.Linq;
using HelldiversMod.Survivors.Helldiver;
using HelldiversMod.Survivors.Helldiver.Components;
using HelldiversMod.Survivors.Helldiver.SkillStates;
using Host;
using RoR2;
using RoR2.Projectile;
using UnityEngine;
using Xunit;

namespace HelldiversMod.Tests
{
    /// <summary>
    /// The strikes that deliver sentries, support weapons, supplies, the shield relay and the SEAF
    /// squad, from the stratagem's beacon thrown by the player's body to what lands.
    /// </summary>
    public class StrikeTests
    {
        /// <summary>The stratagem's beacon, fired by the player's body as ThrowBeacon fires it, lands at the point.</summary>
        private static void CallIn(CharacterBody body, StratagemType type, Vector3 at)
        {
            // The body is set as owner so the lookup below can find this beacon. The speed
            // override is the throw skill's own force, so the projectile starts out as a real
            // throw would.
            ProjectileManager.instance.FireProjectile(new FireProjectileInfo
            {
                projectilePrefab = StratagemCatalog.Get(type).Beacon(),
                position = body.aimOrigin,
                rotation = Quaternion.identity,
                owner = body.gameObject,
                damage = body.damage,
                speedOverride = ThrowBeacon.throwForce
            });
            // Single matches only this body's beacons whose LandPosition is still zero. If an
            // earlier beacon from the same body is still in that state, Single throws, so each
            // call-in must be reported before the next one from that body.
            StratagemOnImpact beacon = Object.FindObjectsOfType<StratagemOnImpact>()
                .Single(b => b.GetComponent<ProjectileController>().owner == body.gameObject && b.LandPosition == Vector3.zero);
            // The impact is reported at the requested point rather than wherever the throw would
            // come down, so each test decides exactly where its delivery arrives.
            GameHost.ReportImpact(beacon.gameObject, at);
        }

        /// <summary>Every projectile in flight that the body fired hits the ground at the target's feet.</summary>
        private static void LandShots(CharacterBody shooter, CharacterBody target)
        {
            // Every projectile the shooter owns, including ones left over from earlier steps, is
            // reported as hitting the target's core. Damage then comes from impacts and not from
            // aim or travel time, which keeps results repeatable.
            foreach (ProjectileController shot in Object.FindObjectsOfType<ProjectileController>().Where(p => p.owner == shooter.gameObject))
                GameHost.ReportImpact(shot.gameObject, target.corePosition);
        }

        /// <summary>Lets game time pass in coarse steps.</summary>
        private static void Wait(float seconds)
        {
            // The fixed step is saved, raised to 0.5 s for the bulk stepping, and then restored so
            // later GameHost.Step calls run at the normal rate. For example, Wait(110) makes 220
            // steps of 0.5 s, and a fraction of a step is truncated away.
            float fixedStep = Time.fixedDeltaTime;
            Time.fixedDeltaTime = 0.5f;
            GameHost.Step((int)(seconds / 0.5f), 0.5f);
            Time.fixedDeltaTime = fixedStep;
        }

        private static void Kill(params CharacterBody[] bodies)
        {
            // Health is set straight to zero with no damage event, so nothing is credited with the
            // kill.
            foreach (CharacterBody b in bodies) b.healthComponent.health = 0f;
        }

        /// <summary>The player's SEAF troopers die, so none is left to fight in a later test, passed or failed.</summary>
        private static void KillSquadOf(CharacterBody player)
        {
            // Only the player's minions that still have a body are included, because GetBody of a
            // bodiless master would hand Kill a null.
            Kill(CharacterMaster.readOnlyInstancesList.Where(m => m.minionOwnership && m.minionOwnership.ownerMaster == player.master && m.GetBody()).Select(m => m.GetBody()).ToArray());
        }

        /// <summary>No living monster left anywhere (AI picks the nearest at any distance).</summary>
        private static void ClearEnemies()
        {
            // Monsters whose body is gone or has no health component are dropped first, so Kill
            // never dereferences a null.
            Kill(TeamComponent.GetTeamMembers(TeamIndex.Monster).Select(t => t.body).Where(b => b && b.healthComponent).ToArray());
        }

        [Fact]
        public void SentriesLandShootTheirTargetAndEndAfterTheirLifetime()
        {
            Game.Start();
            ClearEnemies();
            CharacterBody player = GameHost.SpawnSurvivor();
            var types = new[] { StratagemType.MGTurret, StratagemType.ACTurret, StratagemType.MortarTurret, StratagemType.FlameTurret };
            var masters = new[] { HelldiversAssets.mgTurretMasterPrefab, HelldiversAssets.acTurretMasterPrefab, HelldiversAssets.mortarTurretMasterPrefab, HelldiversAssets.flameTurretMasterPrefab };
            var enemies = new CharacterBody[4];
            for (int i = 0; i < 4; i++)
            {
                // Lanes are 200 m apart (landings at 200, 400, 600 and 800 on x), and each enemy
                // stands 15 m further along +x. That way each sentry's nearest enemy is its own.
                // The 1e6 health keeps every enemy alive through the firing phase, and any damage
                // shows as health below 1e6.
                enemies[i] = GameHost.PlaceEnemy(new Vector3(200f * (i + 1) + 15f, 0f, 0f), 1e6f);
                CallIn(player, types[i], new Vector3(200f * (i + 1), 0f, 0f));
            }
            // Gives the four drops time to land and spawn their turret masters.
            GameHost.Step(200);

            var sentries = new CharacterBody[4];
            for (int i = 0; i < 4; i++)
            {
                // The name is matched by prefix because instantiated masters carry a "(Clone)"
                // suffix, and ownership keeps other players' turrets out. Single also checks that
                // exactly one turret of each type exists.
                CharacterMaster master = CharacterMaster.readOnlyInstancesList.Single(m => m.name.StartsWith(masters[i].name) && m.minionOwnership.ownerMaster == player.master);
                sentries[i] = master.GetBody();
                Assert.Equal(masters[i].GetComponent<CharacterMaster>().bodyPrefab.name + "(Clone)", sentries[i].name);
            }
            var shootStates = new[] { typeof(ShootMGTurret), typeof(ShootACTurret), typeof(ShootMortarTurret), typeof(ShootFlameTurret) };
            var seen = new bool[4];
            // The shoot state may be entered and left between checks, so each step ORs it into
            // seen instead of sampling once at the end.
            for (int s = 0; s < 150; s++)
            {
                GameHost.Step(1);
                for (int i = 0; i < 4; i++)
                {
                    // The sentry's "Weapon" state machine is checked against that turret's
                    // expected shoot state.
                    seen[i] |= shootStates[i].IsInstanceOfType(Weapon(sentries[i]).state);
                    LandShots(sentries[i], enemies[i]);
                }
            }
            for (int i = 0; i < 4; i++)
            {
                Assert.True(seen[i], types[i] + " never ran " + shootStates[i].Name);
                Assert.True(enemies[i].healthComponent.health < 1e6f, types[i] + " did no damage");
                // The turret's aim controller turned its gun onto the target.
                Assert.True(Vector3.Angle(sentries[i].GetComponent<TurretAimController>().CurrentFireDirection, Vector3.right) < 10f);
            }

            // With the targets dead the sentries go idle, and the two waits show they live past
            // 110 more seconds but not past 120.
            Kill(enemies);
            Wait(110f);
            Assert.All(sentries, s => Assert.True(s.healthComponent.alive));
            Wait(10f);
            Assert.All(sentries, s => Assert.False(s.healthComponent.alive));
        }

        /// <summary>The weapon crate the stratagem dropped: called in next to the player, landed, and lying there.</summary>
        private static PowerWeaponPickup DropWeapon(CharacterBody player, StratagemType type)
        {
            // The crate is called in 5 m along +x from the player, and 250 steps let it land.
            CallIn(player, type, player.transform.position + new Vector3(5f, 0f, 0f));
            GameHost.Step(250);
            // Single requires this crate to be the only one in the scene, so every caller must
            // pick up or destroy earlier crates first.
            return Object.FindObjectsOfType<PowerWeaponPickup>().Single();
        }

        /// <summary>
        /// Returns the body's state machine named "Weapon", which is where the shoot states run.
        /// </summary>
        private static EntityStateMachine Weapon(CharacterBody body) => EntityStateMachine.FindByCustomName(body.gameObject, "Weapon");

        [Fact]
        public void SupportWeaponsDropAsPickupsThatSwapThePrimaryForTheirShootState()
        {
            Game.Start();
            // Each case pairs a support-weapon stratagem with the skill it should install as
            // primary and the state that skill should enter.
            var cases = new (StratagemType type, RoR2.Skills.SkillDef def, System.Type state)[]
            {
                (StratagemType.RecoillessRifle, HelldiversAssets.recoillessSkillDef, typeof(ShootRecoilless)),
                (StratagemType.AutocannonWeapon, HelldiversAssets.autocannonSkillDef, typeof(ShootAutocannon)),
                (StratagemType.LexingtonWeapon, HelldiversAssets.lexingtonSkillDef, typeof(ShootLexington)),
            };
            foreach (var c in cases)
            {
                // Each case gets a fresh survivor so a weapon from the previous case can't carry
                // over.
                CharacterBody player = GameHost.SpawnSurvivor();
                PowerWeaponPickup pickup = DropWeapon(player, c.type);
                // One reported trigger stay plus one step is enough to pick the crate up. A
                // destroyed Unity object compares false, which is what Assert.False checks.
                GameHost.ReportTriggerStay(pickup.GetComponent<Collider>(), player);
                GameHost.Step(1);
                Assert.False(pickup);
                Assert.Same(c.def, player.skillLocator.primary.skillDef);

                // The primary is held for two steps and then released, so exactly one activation
                // reaches the weapon machine.
                player.inputBank.skill1.down = true;
                GameHost.Step(2);
                player.inputBank.skill1.down = false;
                Assert.IsType(c.state, Weapon(player).state);
                // Lets the shot play out before the next case spawns its survivor.
                GameHost.Step(100);
            }
        }

        [Fact]
        public void SupportWeaponRevertsToThePrimaryWhenDryAndAFullCarrierLeavesTheCrate()
        {
            Game.Start();
            CharacterBody player = GameHost.SpawnSurvivor();
            RoR2.Skills.SkillDef primary = player.skillLocator.primary.skillDef;
            // The first crate is taken up right away, which makes the player a carrier of this
            // weapon.
            GameHost.ReportTriggerStay(DropWeapon(player, StratagemType.RecoillessRifle).GetComponent<Collider>(), player);
            GameHost.Step(1);

            // A second crate of the same weapon stays for someone else while the carrier is full.
            PowerWeaponPickup second = DropWeapon(player, StratagemType.RecoillessRifle);
            // The same pickup path is tried on a second crate of the same weapon, and the crate
            // must survive it.
            GameHost.ReportTriggerStay(second.GetComponent<Collider>(), player);
            GameHost.Step(1);
            Assert.True(second);

            // Before each of four shots the support weapon must still be the primary, and each
            // shot is followed by 150 steps of recovery.
            for (int shot = 0; shot < 4; shot++)
            {
                Assert.Same(HelldiversAssets.recoillessSkillDef, player.skillLocator.primary.skillDef);
                player.inputBank.skill1.down = true;
                GameHost.Step(2);
                player.inputBank.skill1.down = false;
                GameHost.Step(150);
            }
            // Once the weapon is fired dry, the survivor's original primary is back and the
            // power-weapon sync no longer reports it active.
            Assert.Same(primary, player.skillLocator.primary.skillDef);
            Assert.False(player.GetComponent<HelldiversPowerWeaponSync>().IsPowerWeaponActive);
            // Removed so later DropWeapon calls in this run still find a single crate.
            Object.Destroy(second.gameObject);
        }

        [Fact]
        public void SupplyDropLandsAZoneThatBuffsAndHealsAllies()
        {
            Game.Start();
            CharacterBody player = GameHost.SpawnSurvivor();
            // Starts at 50% health so the zone's healing can be measured.
            player.healthComponent.health = player.healthComponent.fullHealth * 0.5f;
            CallIn(player, StratagemType.SupplyDrop, new Vector3(5f, 0f, 0f));
            // After 150 steps the drop hasn't arrived yet, and only after another 100 does the
            // buff appear with health above 55%.
            GameHost.Step(150);
            Assert.False(player.HasBuff(HelldiversBuffs.supplyDropBuff));

            GameHost.Step(100);
            Assert.True(player.HasBuff(HelldiversBuffs.supplyDropBuff));
            Assert.True(player.healthComponent.health > player.healthComponent.fullHealth * 0.55f);
            // The zone's BuffWard is gone within 60 s.
            Wait(60f);
            Assert.Empty(Object.FindObjectsOfType<BuffWard>());
        }

        [Fact]
        public void ShieldRelayLandsAndEndsAfterThirtySeconds()
        {
            Game.Start();
            CharacterBody player = GameHost.SpawnSurvivor();
            CallIn(player, StratagemType.ShieldRelay, new Vector3(5f, 0f, 0f));
            GameHost.Step(250);
            ShieldRelayController relay = Object.FindObjectsOfType<ShieldRelayController>().Single();
            // The relay stands exactly where the beacon was reported, with no offset, and it is in
            // its deployed state.
            Assert.Equal(new Vector3(5f, 0f, 0f), relay.transform.position);
            Assert.IsType<ShieldRelayDeployed>(relay.GetComponent<EntityStateMachine>().state);

            // A 30 s wait is enough for the relay to despawn, and its fake-null object compares
            // false.
            Wait(30f);
            Assert.False(relay);
        }

        /// <summary>SEAF Reinforcements called in by the player; the Pelican's squad once out of the bay and on the ground.</summary>
        private static CharacterMaster[] CallSquad(CharacterBody player, Vector3 at)
        {
            CallIn(player, StratagemType.SEAFReinforcements, at);
            // 400 steps cover the Pelican's flight, the drop and the troopers leaving the bay.
            GameHost.Step(400);
            // Only SEAF members owned by this player that still have a living body are counted.
            CharacterMaster[] squad = CharacterMaster.readOnlyInstancesList.Where(m => m.GetComponent<SEAFSquadMember>() && m.minionOwnership.ownerMaster == player.master
                && m.GetBody() && m.GetBody().healthComponent.alive).ToArray();
            // They come down in a row across the way from the landing spot, 2.5 m apart.
            for (int i = 0; i < squad.Length; i++)
            {
                // Four troopers are placed at z = -3.75, -1.25, 1.25 and 3.75, a row centred on
                // the landing point and 4 m along +x from it, and each is then grounded.
                squad[i].GetBody().transform.position = at + new Vector3(4f, 0f, 2.5f * i - 3.75f);
                GameHost.Land(squad[i].GetBody());
            }
            return squad;
        }

        /// <summary>
        /// Single checks that exactly one trooper of the squad carries the kit.
        /// </summary>
        private static CharacterBody Trooper(CharacterMaster[] squad, SEAFKit kit) => squad.Single(m => m.GetComponent<SEAFSquadMember>().kit == kit).GetBody();

        [Fact]
        public void SeafReinforcementsFlyInAPelicanThatDropsOneTrooperPerKit()
        {
            Game.Start();
            CharacterBody player = GameHost.SpawnSurvivor();
            try
            {
                CallIn(player, StratagemType.SEAFReinforcements, new Vector3(60f, 0f, 0f));
                // Ten steps after the call-in, a Pelican must already be found near the landing
                // point.
                GameHost.Step(10);
                PelicanFlight pelican = PelicanFlight.Nearest(new Vector3(60f, 0f, 0f));
                Assert.NotNull(pelican);
                // Where each trooper first touches down (they then run on and follow the leader).
                var touchdown = new System.Collections.Generic.Dictionary<CharacterMaster, Vector3>();
                bool ranOut = false;
                void Watch(int steps)
                {
                    for (int s = 0; s < steps; s++)
                    {
                        GameHost.Step(1);
                        foreach (CharacterMaster m in CharacterMaster.readOnlyInstancesList.Where(m => m.minionOwnership && m.minionOwnership.ownerMaster == player.master && m.GetBody()))
                        {
                            // Only the first grounded position is recorded, so the later running
                            // and following don't overwrite the drop point.
                            if (!touchdown.ContainsKey(m) && m.GetBody().characterMotor.isGrounded) touchdown[m] = m.GetBody().transform.position;
                            // Set once any trooper's "Body" machine is seen in the bay-run state.
                            ranOut |= EntityStateMachine.FindByCustomName(m.GetBody().gameObject, "Body").state is SEAFBayRun;
                        }
                    }
                }
                Watch(540);

                // All minions owned by the player are taken here, whether alive or not.
                var squad = CharacterMaster.readOnlyInstancesList.Where(m => m.minionOwnership && m.minionOwnership.ownerMaster == player.master).ToArray();
                // OrderBy sorts kits by their enum values, so the expected array must list them in
                // that order, one trooper per kit.
                Assert.Equal(new[] { SEAFKit.Rifleman, SEAFKit.MachineGunner, SEAFKit.AntiTank, SEAFKit.Medic }, squad.Select(m => m.GetComponent<SEAFSquadMember>().kit).OrderBy(k => k));
                // They run out of the bay.
                Assert.True(ranOut);
                foreach (CharacterMaster m in squad)
                {
                    CharacterBody trooper = m.GetBody();
                    Assert.Equal(SEAFTrooper.BodyFor(m.GetComponent<SEAFSquadMember>().kit).name + "(Clone)", trooper.name);
                    // Dropped from the hover point, they come down under it.
                    Vector3 off = touchdown[m] - new Vector3(60f, 0f, 0f);
                    // Only the horizontal distance from the hover point is compared, since the
                    // height at touchdown doesn't matter.
                    Assert.True(new Vector3(off.x, 0f, off.z).magnitude < 15f);
                }
            }
            finally
            {
                KillSquadOf(player);
            }
        }

        [Fact]
        public void SeafSquadFightsWithItsKitsStimsAWoundedAllyAndSalutesTheLeader()
        {
            Game.Start();
            ClearEnemies();
            CharacterBody player = GameHost.SpawnSurvivor();
            try
            {
                CharacterMaster[] squad = CallSquad(player, new Vector3(10f, 0f, 0f));
                CharacterBody gunner = Trooper(squad, SEAFKit.MachineGunner), antiTank = Trooper(squad, SEAFKit.AntiTank), medic = Trooper(squad, SEAFKit.Medic);
                Assert.Same(HelldiversAssets.lexingtonSkillDef, gunner.skillLocator.primary.skillDef);
                // A freshly dropped gunner starts with a full belt, which is the baseline the
                // stock check further down compares against.
                Assert.Equal(SEAFSquadMember.lexingtonBelt, gunner.skillLocator.primary.stock);
                Assert.Same(HelldiversAssets.recoillessSkillDef, antiTank.skillLocator.primary.skillDef);
                Assert.Equal(SEAFSquadMember.recoillessRounds, antiTank.skillLocator.primary.stock);

                // The anti-tank trooper turns its rockets on a boss (its priority target).
                CharacterBody boss = GameHost.PlaceEnemy(antiTank.transform.position + new Vector3(0f, 0f, 30f), 1e6f);
                boss.isBoss = true;
                for (int s = 0; s < 100; s++)
                {
                    // The boss keeps its distance as the trooper moves.
                    boss.transform.position = antiTank.transform.position + new Vector3(0f, 0f, 30f);
                    GameHost.Step(2);
                    LandShots(antiTank, boss);
                }
                // The AI's custom target confirms the trooper chose the boss rather than just
                // firing at whatever was nearest.
                Assert.Same(boss.gameObject, antiTank.master.GetComponent<RoR2.CharacterAI.BaseAI>().customTarget.gameObject);
                Assert.True(boss.healthComponent.health < 1e6f);
                ClearEnemies();

                // The squad's fire reaches an enemy, in bursts.
                CharacterBody enemy = GameHost.PlaceEnemy(new Vector3(20f, 0f, 0f), 1e6f);
                for (int s = 0; s < 60; s++)
                {
                    // Five steps between checks let bursts start and stop, and every squad
                    // projectile is landed on the enemy.
                    GameHost.Step(5);
                    foreach (CharacterMaster m in squad) LandShots(m.GetBody(), enemy);
                }
                Assert.True(enemy.healthComponent.health < 1e6f);
                // Stock below a full belt shows the gunner really fired its weapon rather than
                // another squad member's shots doing all the damage.
                Assert.True(gunner.skillLocator.primary.stock < SEAFSquadMember.lexingtonBelt);
                ClearEnemies();

                // The medic stims the wounded leader.
                player.transform.position = medic.transform.position + new Vector3(3f, 0f, 0f);
                GameHost.Land(player);
                // The leader is dropped to 30% health, and later it must rise above 50% with the
                // stim buff applied.
                player.healthComponent.health = player.healthComponent.fullHealth * 0.3f;
                for (int s = 0; s < 100; s++)
                {
                    // The leader stays beside the medic as it moves.
                    player.transform.position = medic.transform.position + new Vector3(3f, 0f, 0f);
                    GameHost.Step(1);
                }
                Assert.True(player.HasBuff(HelldiversBuffs.stimBuff));
                Assert.True(player.healthComponent.health > player.healthComponent.fullHealth * 0.5f);

                // The leader's emote (key 5) is saluted.
                Input.SetKey(KeyCode.Alpha5, true);
                GameHost.Step(1);
                Input.SetKey(KeyCode.Alpha5, false);
                bool saluted = false;
                // The loop stops early once any trooper's "Body" machine is in the salute state,
                // with at most 100 steps.
                for (int s = 0; s < 100 && !saluted; s++)
                {
                    GameHost.Step(1);
                    saluted = squad.Any(m => EntityStateMachine.FindByCustomName(m.GetBody().gameObject, "Body").state is SEAFSalute);
                }
                Assert.True(saluted);
            }
            finally
            {
                KillSquadOf(player);
            }
        }

        [Fact]
        public void AFullSquadBlocksTheSeafCallInAndOnlyLostKitsAreReplaced()
        {
            Game.Start();
            // SEAF Reinforcements in the first stratagem slot, as the loadout picks it.
            Loadout.BodyLoadoutManager loadout = LocalUserManager.GetFirstLocalUser().userProfile.loadout.bodyLoadoutManager;
            // The slot index is the position of "StratagemSlot1" among the body prefab's
            // GenericSkill components, which is the index the loadout uses.
            BodyIndex helldiver = BodyCatalog.FindBodyIndex("HelldiversBody");
            GenericSkill[] skills = GameHost.Survivor.bodyPrefab.GetComponents<GenericSkill>();
            int slot = System.Array.FindIndex(skills, g => g.skillName == "StratagemSlot1");
            uint before = loadout.GetSkillVariant(helldiver, slot);
            // Selects the variant in that slot's family whose skill def maps to SEAF
            // Reinforcements.
            loadout.SetSkillVariant(helldiver, slot, (uint)System.Array.FindIndex(skills[slot].skillFamily.variants,
                v => StratagemCatalog.FromSkillDef(v.skillDef)?.Type == StratagemType.SEAFReinforcements));
            try
            {
                CharacterBody player = GameHost.SpawnSurvivor();
                StratagemDialer dialer = player.GetComponent<StratagemDialer>();
                // Slot 0 can be armed while the player has no squad.
                Assert.True(dialer.CanArm(0));
                CharacterMaster[] squad = CallSquad(player, new Vector3(-60f, 0f, 0f));
                Assert.True(SEAFTrooper.SquadFull(player.master));
                // With all four kits alive, the squad is full and the same slot can no longer be
                // armed.
                Assert.False(dialer.CanArm(0));

                Kill(Trooper(squad, SEAFKit.Medic));
                Assert.False(SEAFTrooper.SquadFull(player.master));
                Assert.True(dialer.CanArm(0));
                // Losing the medic frees the slot, and the second call-in goes to a new spot.
                CharacterMaster[] again = CallSquad(player, new Vector3(-120f, 0f, 0f));
                // Except leaves only the masters that weren't in the first squad, and that single
                // newcomer must be a medic.
                Assert.Equal(SEAFKit.Medic, again.Except(squad).Single().GetComponent<SEAFSquadMember>().kit);
                Assert.True(SEAFTrooper.SquadFull(player.master));
                foreach (CharacterMaster m in again) Kill(m.GetBody());
            }
            finally
            {
                // Restores the previous variant so later tests spawn with the loadout they expect.
                loadout.SetSkillVariant(helldiver, slot, before);
            }
        }
    }
}
