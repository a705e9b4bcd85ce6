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
            ProjectileManager.instance.FireProjectile(new FireProjectileInfo
            {
                projectilePrefab = StratagemCatalog.Get(type).Beacon(),
                position = body.aimOrigin,
                rotation = Quaternion.identity,
                owner = body.gameObject,
                damage = body.damage,
                speedOverride = ThrowBeacon.throwForce
            });
            StratagemOnImpact beacon = Object.FindObjectsOfType<StratagemOnImpact>()
                .Single(b => b.GetComponent<ProjectileController>().owner == body.gameObject && b.LandPosition == Vector3.zero);
            GameHost.ReportImpact(beacon.gameObject, at);
        }

        /// <summary>Every projectile in flight that the body fired hits the ground at the target's feet.</summary>
        private static void LandShots(CharacterBody shooter, CharacterBody target)
        {
            foreach (ProjectileController shot in Object.FindObjectsOfType<ProjectileController>().Where(p => p.owner == shooter.gameObject))
                GameHost.ReportImpact(shot.gameObject, target.corePosition);
        }

        /// <summary>Lets game time pass in coarse steps.</summary>
        private static void Wait(float seconds)
        {
            float fixedStep = Time.fixedDeltaTime;
            Time.fixedDeltaTime = 0.5f;
            GameHost.Step((int)(seconds / 0.5f), 0.5f);
            Time.fixedDeltaTime = fixedStep;
        }

        private static void Kill(params CharacterBody[] bodies)
        {
            foreach (CharacterBody b in bodies) b.healthComponent.health = 0f;
        }

        [Fact]
        public void SentriesLandShootTheirTargetAndEndAfterTheirLifetime()
        {
            Game.Start();
            CharacterBody player = GameHost.SpawnSurvivor();
            var types = new[] { StratagemType.MGTurret, StratagemType.ACTurret, StratagemType.MortarTurret, StratagemType.FlameTurret };
            var masters = new[] { HelldiversAssets.mgTurretMasterPrefab, HelldiversAssets.acTurretMasterPrefab, HelldiversAssets.mortarTurretMasterPrefab, HelldiversAssets.flameTurretMasterPrefab };
            var enemies = new CharacterBody[4];
            for (int i = 0; i < 4; i++)
            {
                enemies[i] = GameHost.PlaceEnemy(new Vector3(200f * (i + 1) + 15f, 0f, 0f), 1e6f);
                CallIn(player, types[i], new Vector3(200f * (i + 1), 0f, 0f));
            }
            GameHost.Step(200);

            var sentries = new CharacterBody[4];
            for (int i = 0; i < 4; i++)
            {
                CharacterMaster master = CharacterMaster.readOnlyInstancesList.Single(m => m.name.StartsWith(masters[i].name));
                Assert.Same(player.master, master.minionOwnership.ownerMaster);
                sentries[i] = master.GetBody();
                Assert.Equal(masters[i].GetComponent<CharacterMaster>().bodyPrefab.name + "(Clone)", sentries[i].name);
            }
            for (int s = 0; s < 30; s++)
            {
                GameHost.Step(5);
                for (int i = 0; i < 4; i++) LandShots(sentries[i], enemies[i]);
            }
            for (int i = 0; i < 4; i++)
                Assert.True(enemies[i].healthComponent.health < 1e6f, types[i] + " did no damage");

            Kill(enemies);
            Wait(110f);
            Assert.All(sentries, s => Assert.True(s.healthComponent.alive));
            Wait(10f);
            Assert.All(sentries, s => Assert.False(s.healthComponent.alive));
        }

        /// <summary>The weapon crate the stratagem dropped: called in next to the player, landed, and lying there.</summary>
        private static PowerWeaponPickup DropWeapon(CharacterBody player, StratagemType type)
        {
            CallIn(player, type, player.transform.position + new Vector3(5f, 0f, 0f));
            GameHost.Step(250);
            return Object.FindObjectsOfType<PowerWeaponPickup>().Single();
        }

        private static EntityStateMachine Weapon(CharacterBody body) => EntityStateMachine.FindByCustomName(body.gameObject, "Weapon");

        [Fact]
        public void SupportWeaponsDropAsPickupsThatSwapThePrimaryForTheirShootState()
        {
            Game.Start();
            var cases = new (StratagemType type, RoR2.Skills.SkillDef def, System.Type state)[]
            {
                (StratagemType.RecoillessRifle, HelldiversAssets.recoillessSkillDef, typeof(ShootRecoilless)),
                (StratagemType.AutocannonWeapon, HelldiversAssets.autocannonSkillDef, typeof(ShootAutocannon)),
                (StratagemType.LexingtonWeapon, HelldiversAssets.lexingtonSkillDef, typeof(ShootLexington)),
            };
            foreach (var c in cases)
            {
                CharacterBody player = GameHost.SpawnSurvivor();
                PowerWeaponPickup pickup = DropWeapon(player, c.type);
                GameHost.ReportTriggerStay(pickup.GetComponent<Collider>(), player);
                GameHost.Step(1);
                Assert.False(pickup);
                Assert.Same(c.def, player.skillLocator.primary.skillDef);

                player.inputBank.skill1.down = true;
                GameHost.Step(2);
                player.inputBank.skill1.down = false;
                Assert.IsType(c.state, Weapon(player).state);
                GameHost.Step(100);
            }
        }

        [Fact]
        public void SupportWeaponRevertsToThePrimaryWhenDryAndAFullCarrierLeavesTheCrate()
        {
            Game.Start();
            CharacterBody player = GameHost.SpawnSurvivor();
            RoR2.Skills.SkillDef primary = player.skillLocator.primary.skillDef;
            GameHost.ReportTriggerStay(DropWeapon(player, StratagemType.RecoillessRifle).GetComponent<Collider>(), player);
            GameHost.Step(1);

            // A second crate of the same weapon stays for someone else while the carrier is full.
            PowerWeaponPickup second = DropWeapon(player, StratagemType.RecoillessRifle);
            GameHost.ReportTriggerStay(second.GetComponent<Collider>(), player);
            GameHost.Step(1);
            Assert.True(second);

            for (int shot = 0; shot < 4; shot++)
            {
                Assert.Same(HelldiversAssets.recoillessSkillDef, player.skillLocator.primary.skillDef);
                player.inputBank.skill1.down = true;
                GameHost.Step(2);
                player.inputBank.skill1.down = false;
                GameHost.Step(150);
            }
            Assert.Same(primary, player.skillLocator.primary.skillDef);
            Assert.False(player.GetComponent<HelldiversPowerWeaponSync>().IsPowerWeaponActive);
            Object.Destroy(second.gameObject);
        }

        [Fact]
        public void SupplyDropLandsAZoneThatBuffsAndHealsAllies()
        {
            Game.Start();
            CharacterBody player = GameHost.SpawnSurvivor();
            player.healthComponent.health = player.healthComponent.fullHealth * 0.5f;
            CallIn(player, StratagemType.SupplyDrop, new Vector3(5f, 0f, 0f));
            GameHost.Step(150);
            Assert.False(player.HasBuff(HelldiversBuffs.supplyDropBuff));

            GameHost.Step(100);
            Assert.True(player.HasBuff(HelldiversBuffs.supplyDropBuff));
            Assert.True(player.healthComponent.health > player.healthComponent.fullHealth * 0.55f);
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
            Assert.Equal(new Vector3(5f, 0f, 0f), relay.transform.position);
            Assert.IsType<ShieldRelayDeployed>(relay.GetComponent<EntityStateMachine>().state);
            Assert.True(relay.GetComponent<ChildLocator>().FindChild("Bubble").gameObject.activeSelf);

            Wait(30f);
            Assert.False(relay);
        }
    }
}
