/*
 * Plays each of the survivor's skills through the started game host and checks what they do to
 * placed enemies, to skill stocks and to the named entity state machines. Spawn picks loadout
 * variants by skill name, spawns the body, points its aim along Aim, then puts those slots back to
 * their defaults, so a later Spawn() with no names gets the default kit. Press, Thrown, Damage and
 * State are the helpers every test drives. Time only moves through GameHost.Step, and the frame
 * counts below are read at 0.02 s a frame, as the stim and jump-pack checks do. Each test that
 * places an enemy destroys it at its end.
 */
using System.Linq;
using EntityStates;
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
    /// <summary>The survivor's own skills, played through the started plug-in: J1.5, J1.9, J2.1-J2.9, J3.1-J3.3, J4.1-J4.3.</summary>
    public class WeaponsTests
    {
        /// <summary>Where the diver aims and the enemies stand: a way of its own, clear of other tests' leftovers.</summary>
        private static readonly Vector3 Aim = -Vector3.right;

        /// <summary>A new run with the named variants picked in the loadout for their slots; the loadout is put back to the defaults.</summary>
        private static CharacterBody Spawn(params string[] skillNames)
        {
            // A local user only exists once a survivor has been spawned, so one is spawned here
            // when needed; the loadout lookup below reads that user's profile.
            Game.Start();
            if (LocalUserManager.GetFirstLocalUser() == null) GameHost.SpawnSurvivor();
            GameObject prefab = GameHost.Survivor.bodyPrefab;
            // The body index keys the loadout's per-body skill choices.
            BodyIndex bodyIndex = BodyCatalog.FindBodyIndex(prefab);
            Loadout.BodyLoadoutManager loadout = LocalUserManager.GetFirstLocalUser().userProfile.loadout.bodyLoadoutManager;
            // A slot's position in this array is used as the slot index that SetSkillVariant
            // takes.
            GenericSkill[] slots = prefab.GetComponents<GenericSkill>();
            // For each requested name, finds the first slot whose family has a variant with that
            // skill name; slots without a family are skipped by the null check. Names must match
            // an existing variant, since a FindIndex result of -1 would fail the array lookups
            // below.
            int[] picked = skillNames.Select(name => System.Array.FindIndex(slots, s => s.skillFamily && s.skillFamily.variants.Any(v => v.skillDef.skillName == name))).ToArray();
            for (int i = 0; i < picked.Length; i++)
            {
                // The variant index is the named variant's position within its family. For
                // example, Spawn("HelldiversPunisher") selects the Punisher in the slot whose
                // family holds it.
                loadout.SetSkillVariant(bodyIndex, picked[i], (uint)System.Array.FindIndex(slots[picked[i]].skillFamily.variants, v => v.skillDef.skillName == skillNames[i]));
            }
            // The body reads the loadout when it spawns, so the choices have to be set before this
            // call.
            CharacterBody body = GameHost.SpawnSurvivor();
            // The aim belongs to the new body's input bank, so it can only be set after the spawn.
            // Every shot and throw in these tests goes along -x.
            body.inputBank.aimDirection = Aim;
            // Restores the default variants, so Spawn() with no names yields the default kit, such
            // as the Liberator.
            foreach (int slot in picked) loadout.SetSkillVariant(bodyIndex, slot, slots[slot].skillFamily.defaultVariantIndex);
            return body;
        }

        /// <summary>Holds the button for that many frames, then lets go.</summary>
        private static void Press(ref InputBankTest.ButtonState button, int held = 1)
        {
            // The button state is written through ref into the body's input bank, so the body sees
            // it during the steps that follow.
            button.down = true;
            GameHost.Step(held);
            // Releasing before returning means a held-fire weapon stops after `held` frames.
            button.down = false;
        }

        /// <summary>Steps until the thrown projectile that carries T is in the scene.</summary>
        private static T Thrown<T>() where T : Component
        {
            // Gives up after 200 steps (4 s) and returns null, so a throw that never appears makes
            // the caller fail rather than loop forever.
            for (int i = 0; i < 200; i++)
            {
                // FindObjectOfType returns one match from the whole scene, so only one such
                // projectile should be present at a time.
                T found = Object.FindObjectOfType<T>();
                if (found) return found;
                GameHost.Step(1);
            }
            return null;
        }

        /// <summary>
        /// Damage taken is full health minus current health. A fresh enemy hit once by the
        /// Liberator shows body.damage × 1.2.
        /// </summary>
        private static float Damage(CharacterBody enemy) => enemy.healthComponent.fullHealth - enemy.healthComponent.health;

        /// <summary>
        /// Finds the state machine by its custom name, such as "Weapon", "Body" or "JumpPack", and
        /// gives its current state.
        /// </summary>
        private static EntityState State(CharacterBody body, string machine) => EntityStateMachine.FindByCustomName(body.gameObject, machine).state;

        [Fact]
        public void LiberatorShotHitsForItsCoefficientCountsAndKicks()
        {
            CharacterBody body = Spawn();
            // Twenty units out along the aim line.
            CharacterBody enemy = GameHost.PlaceEnemy(Aim * 20f);
            Press(ref body.inputBank.skill1);
            Assert.IsType<Shoot>(State(body, "Weapon"));
            // Two further steps pass before the results are read.
            GameHost.Step(2);

            // 1.2 is the Liberator's damage coefficient, checked to three decimals.
            Assert.Equal(body.damage * 1.2f, Damage(enemy), 3);
            // One round spent from the 45-round magazine leaves 44.
            Assert.Equal(44, body.skillLocator.primary.stock);
            // The first shot of a string counts as one.
            Assert.Equal(1, body.GetComponent<HelldiversWeaponComponent>().ConsecutiveShots);
            // The shot left a non-zero recoil kick.
            Assert.True(body.GetComponent<HelldiverRecoil>().Kick.sqrMagnitude > 0f);
            Object.Destroy(enemy.gameObject);
        }

        [Fact]
        public void CoyoteShotsHitAndSomeIgnite()
        {
            CharacterBody body = Spawn("HelldiversCoyote");
            // Near enough that the burst's climbing kick (at most 12 degrees) keeps every shot on the enemy, and long enough for some shot to ignite.
            CharacterBody enemy = GameHost.PlaceEnemy(Aim * 5f, 100000f);
            // The trigger is held for 120 frames, which is 2.4 s.
            body.inputBank.skill1.down = true;
            GameHost.Step(120);
            body.inputBank.skill1.down = false;
            // Rounds fired are the 45-round magazine minus what is left.
            int shots = 45 - body.skillLocator.primary.stock;

            Assert.True(shots > 5);
            // Each counted shot is expected to deal 1.1 × damage, so the total is shots × 1.1 ×
            // damage, checked to one decimal.
            Assert.Equal(shots * body.damage * 1.1f, Damage(enemy), 1);
            // At least one shot set the enemy alight.
            Assert.True(enemy.HasBuff(RoR2Content.Buffs.OnFire));
            Object.Destroy(enemy.gameObject);
        }

        [Fact]
        public void PunisherFiresNinePelletsOnAPress()
        {
            CharacterBody body = Spawn("HelldiversPunisher");
            CharacterBody enemy = GameHost.PlaceEnemy(Aim * 10f);
            // Even with the trigger held for 40 frames, a single shell is spent, taking the tube
            // from 16 to 15.
            Press(ref body.inputBank.skill1, 40);

            Assert.Equal(15, body.skillLocator.primary.stock);
            // All nine pellets land at 10 units, each at 0.8 × damage: 9 × 0.8 = 7.2 × damage.
            Assert.Equal(9 * body.damage * 0.8f, Damage(enemy), 2);
            Object.Destroy(enemy.gameObject);
        }

        [Fact]
        public void BreakerFiresElevenPellets()
        {
            CharacterBody body = Spawn("HelldiversBreaker");
            CharacterBody enemy = GameHost.PlaceEnemy(Aim * 5f);
            Press(ref body.inputBank.skill1);
            GameHost.Step(2);

            // One press leaves 15 in the stock.
            Assert.Equal(15, body.skillLocator.primary.stock);
            // Eleven pellets at 0.55 each give 6.05 × damage.
            Assert.Equal(11 * body.damage * 0.55f, Damage(enemy), 2);
            Object.Destroy(enemy.gameObject);
        }

        [Fact]
        public void DominatorBoltFliesAndBurstsOnTheEnemy()
        {
            CharacterBody body = Spawn("HelldiversDominator");
            // The very high health keeps the enemy alive, so the full damage stays measurable.
            CharacterBody enemy = GameHost.PlaceEnemy(Aim * 30f, 100000f);
            // The capsule gives the reported impact a collider on the enemy.
            Collider hull = enemy.gameObject.AddComponent<CapsuleCollider>();
            Press(ref body.inputBank.skill1);
            // The bolt already exists right after the press and is found through its
            // DominatorProjectile component.
            ProjectileController bolt = Object.FindObjectOfType<DominatorProjectile>().GetComponent<ProjectileController>();
            GameHost.Step(5);
            // After five frames it is more than 10 units out along the aim, so it travels through
            // the scene rather than hitting instantly.
            Assert.True(Vector3.Dot(bolt.transform.position, Aim) > 10f);

            // The hit is reported at the enemy's core directly, rather than waiting for the bolt
            // to fly the whole 30 units.
            GameHost.ReportImpact(bolt.gameObject, enemy.corePosition, hull);
            GameHost.Step(1);
            // Unity's bool conversion is false for a destroyed object, so this shows the bolt was
            // removed on impact.
            Assert.False(bolt);
            // The 3x blast, then the 8 shrapnel pellets at 15% of the bolt's damage.
            Assert.Equal(3f * body.damage * (1f + 8 * 0.15f), Damage(enemy), 2);
            Object.Destroy(enemy.gameObject);
        }

        [Fact]
        public void DiligenceReachesPastTheLiberatorsRange()
        {
            CharacterBody body = Spawn("HelldiversDiligenceCS");
            // 500 units out, far along the aim line.
            CharacterBody enemy = GameHost.PlaceEnemy(Aim * 500f);
            Press(ref body.inputBank.skill1);
            GameHost.Step(2);

            // A coefficient of 4 gives 4 × damage from one shot.
            Assert.Equal(body.damage * 4f, Damage(enemy), 3);
            Assert.Equal(1, body.GetComponent<HelldiversWeaponComponent>().ConsecutiveShots);
            Object.Destroy(enemy.gameObject);
        }
            [Fact]
        public void AnEmptiedGunReloadsItsWholeMagazine()
        {
            CharacterBody body = Spawn();
            GenericSkill gun = body.skillLocator.primary;
            // Empties the magazine without firing.
            gun.stock = 0;
            // 110 frames is 2.2 s, past the grace period, so the reload is under way.
            GameHost.Step(110);
            Assert.IsType<Reload>(State(body, "Weapon"));
            // Another 2.2 s finishes the reload: the magazine is back at 45 and the weapon is
            // idle.
            GameHost.Step(110);

            Assert.Equal(45, gun.stock);
            Assert.IsType<Idle>(State(body, "Weapon"));
        }

        [Fact]
        public void ReloadWaitsForTheGraceAfterTheLastShotAndAShotCutsIt()
        {
            CharacterBody body = Spawn();
            GenericSkill gun = body.skillLocator.primary;
            body.inputBank.skill1.down = true;
            // Ten frames of fire.
            GameHost.Step(10);
            body.inputBank.skill1.down = false;
            int left = gun.stock;
            Assert.True(left < 45);

            // 2 s of grace from the last shot: not yet at 1.9 s, then the reload.
            GameHost.Step(95);
            // 95 frames is 1.9 s, still inside the 2 s grace period.
            Assert.IsType<Idle>(State(body, "Weapon"));
            GameHost.Step(10);
            // 105 frames (2.1 s) have now passed, so the reload has begun.
            Assert.IsType<Reload>(State(body, "Weapon"));

            // A shot cuts the reload; the magazine was not refilled.
            Press(ref body.inputBank.skill1);
            // Pressing fire during the reload goes straight back to Shoot.
            Assert.IsType<Shoot>(State(body, "Weapon"));
            // Stock still below 45 shows the interrupted reload did not refill anything.
            Assert.True(gun.stock < 45);
        }

        [Fact]
        public void ShellsGoInOneAtATimeUntilTheTubeIsFull()
        {
            CharacterBody body = Spawn("HelldiversPunisher");
            GenericSkill gun = body.skillLocator.primary;
            // Four shells short of the 16-shell tube.
            gun.stock = 12;
            GameHost.Step(2);
            // ReloadShells has started within two frames.
            Assert.IsType<ReloadShells>(State(body, "Weapon"));

            // The first shell after 1.5 s, each later one at four times the pace.
            GameHost.Step(77);
            // 77 frames is 1.54 s, just past the 1.5 s wait for the first shell.
            Assert.Equal(13, gun.stock);
            // `loaded` counts the shells put in during this reload.
            Assert.Equal(1, ((ReloadShells)State(body, "Weapon")).loaded);
            // 21 more frames is 0.42 s, past the 1.5 / 4 = 0.375 s gap before the next shell.
            GameHost.Step(21);
            Assert.Equal(14, gun.stock);
            // 60 frames (1.2 s) covers the last two shells at 0.375 s each, after which the full
            // tube returns to Idle.
            GameHost.Step(60);
            Assert.Equal(16, gun.stock);
            Assert.IsType<Idle>(State(body, "Weapon"));

            // Under the stim the later shells come at attack speed times the pace.
            body.AddBuff(HelldiversBuffs.stimBuff);
            // Recalculating at once makes the stim's attack speed apply before the next reload.
            body.RecalculateStats();
            gun.stock = 12;
            // Steps until the second shell is in, so the count below starts at the beginning of a
            // later-shell gap.
            for (int i = 0; i < 100 && gun.stock < 14; i++) GameHost.Step(1);
            int frames = 0;
            for (; frames < 100 && gun.stock < 15; frames++) GameHost.Step(1);
            // The stim multiplies attack speed by 1.3 (as the stim test checks), so the gap is 1.5
            // / (1.3 × 4) ≈ 0.288 s, about 14.4 frames, checked to within one frame.
            Assert.Equal(1.5f / (1.3f * 4f), frames * 0.02f, 0.02f);
        }

        [Fact]
        public void BackupMagazinesAddAThirdOfTheMagazineEach()
        {
            CharacterBody body = Spawn();
            GenericSkill gun = body.skillLocator.primary;
            // Each backup magazine adds a third of 45, which is 15, so two of them make 45 + 30 =
            // 75.
            body.inventory.GiveItemPermanent(RoR2Content.Items.SecondarySkillMagazine, 2);
            // One step lets the new size take effect.
            GameHost.Step(1);
            // A full magazine grows with its size.
            Assert.Equal(75, gun.maxStock);
            Assert.Equal(75, gun.stock);

            // A magazine that is not full keeps its rounds when it grows.
            body.inventory.GiveItemPermanent(RoR2Content.Items.SecondarySkillMagazine, 1);
            // A third magazine raises the size to 90. The stock is set to 50 before the step, and
            // that count is kept.
            gun.stock = 50;
            GameHost.Step(1);
            Assert.Equal(90, gun.maxStock);
            Assert.Equal(50, gun.stock);
            // Dropping back to 75 leaves 50, which still fits.
            body.inventory.GiveItemPermanent(RoR2Content.Items.SecondarySkillMagazine, -1);
            GameHost.Step(1);
            Assert.Equal(50, gun.stock);

            // Taking them away cuts a fuller magazine down.
            body.inventory.GiveItemPermanent(RoR2Content.Items.SecondarySkillMagazine, -2);
            // The size falls to 45, so the 50 rounds are cut to 45.
            GameHost.Step(1);
            Assert.Equal(45, gun.maxStock);
            Assert.Equal(45, gun.stock);

            // The Punisher's 16 shells gain RoundToInt(16 / 3) = 5 per magazine.
            body = Spawn("HelldiversPunisher");
            body.inventory.GiveItemPermanent(RoR2Content.Items.SecondarySkillMagazine, 1);
            GameHost.Step(1);
            Assert.Equal(21, body.skillLocator.primary.maxStock);
            // Takes the magazine back off this body again.
            body.inventory.GiveItemPermanent(RoR2Content.Items.SecondarySkillMagazine, -1);
        }

        [Fact]
        public void AnAmmoPackFillsAMagazineGunButNotTheShellTube()
        {
            CharacterBody body = Spawn();
            body.skillLocator.primary.stock = 3;
            // A magazine gun is refilled from 3 to its full 45.
            body.skillLocator.primary.ApplyAmmoPack();
            Assert.Equal(45, body.skillLocator.primary.stock);

            body = Spawn("HelldiversPunisher");
            body.skillLocator.primary.stock = 3;
            body.skillLocator.primary.ApplyAmmoPack();
            // The Punisher gains a single shell, going from 3 to 4.
            Assert.Equal(4, body.skillLocator.primary.stock);
        }
            [Fact]
        public void FragGrenadeLandsAndBlowsUpWhenItsFuseRunsOut()
        {
            CharacterBody body = Spawn();
            CharacterBody enemy = GameHost.PlaceEnemy(Aim * 12f);
            // Held for 10 frames (0.2 s), so the frag is slightly cooked.
            Press(ref body.inputBank.skill2, 10);
            // One charge is left after the throw.
            Assert.Equal(1, body.skillLocator.secondary.stock);
            ProjectileStickOnImpact grenade = Thrown<ProjectileStickOnImpact>();
            // The clone's name shows the thrown object is the frag grenade.
            Assert.Equal("HelldiversFragGrenadeProjectile(Clone)", grenade.name);

            // Reports a hit on the ground 10 units out, which makes the grenade stick there.
            GameHost.ReportImpact(grenade.gameObject, Aim * 10f, GameHost.Ground);
            GameHost.Step(10);
            // Ten frames later it has not moved from the point where it stuck.
            Assert.Equal(Aim * 10f, grenade.transform.position);
            // 150 frames (3 s) is enough for the remaining fuse to run out.
            GameHost.Step(150);

            Assert.False(grenade);
            // The blast, 2 units from the enemy, deals 20 × damage.
            Assert.Equal(body.damage * 20f, Damage(enemy), 2);
            Object.Destroy(enemy.gameObject);
        }

        [Fact]
        public void CookingShortensTheFuseByTheTimeHeld()
        {
            // Held for 1 s: the fuse is 2 s.
            Spawn();
            // Cooking for 50 frames (1 s) takes 3 s down to 2 s, with a margin of two frames.
            Assert.InRange(FuseAfterCooking(50), 1.96f, 2.04f);
            // A tap leaves it at nearly 3 s; holding past 2.5 s throws it anyway with 0.5 s left.
            Assert.InRange(FuseAfterCooking(1), 2.9f, 3f);
            // Holding for 200 frames (4 s) passes the 2.5 s limit, so the frag is thrown with 3 −
            // 2.5 = 0.5 s left.
            Assert.InRange(FuseAfterCooking(200), 0.46f, 0.54f);
        }

        /// <summary>Cooks a frag for that many frames and gives the seconds from its throw to its blast.</summary>
        private static float FuseAfterCooking(int frames)
        {
            // A fresh default body is spawned for each call, so each measurement starts with a
            // charge ready.
            CharacterBody body = GameHost.SpawnSurvivor();
            body.inputBank.skill2.down = true;
            float thrown = -1f;
            // 400 frames (8 s) is enough to cover the longest hold plus the fuse.
            for (int i = 0; i < 400; i++)
            {
                // Lets go once the requested number of frames has passed.
                if (i == frames) body.inputBank.skill2.down = false;
                GameHost.Step(1);
                // A stick-on-impact projectile in the scene means the frag is in flight.
                bool flying = Object.FindObjectOfType<ProjectileStickOnImpact>();
                // Records the first frame on which the frag is seen.
                if (flying && thrown < 0f) thrown = Time.fixedTime;
                // When the frag disappears after having been seen, the elapsed game time is its
                // fuse, accurate to one frame.
                if (!flying && thrown >= 0f) return Time.fixedTime - thrown;
            }
            // Returns -1 when the frag never appeared or never blew up, which fails the range
            // checks.
            return -1f;
        }

        [Fact]
        public void SmokeCloaksTheDiverOnceItLandsAndShootingBreaksTheCloak()
        {
            CharacterBody body = Spawn("HelldiversSmokeGrenade");
            Press(ref body.inputBank.skill2);
            // The zone travels with the thrown projectile.
            SmokeZone smoke = Thrown<SmokeZone>();
            GameHost.Step(10);
            // There is no cloak while the grenade is still in flight.
            Assert.False(body.hasCloakBuff);

            // The smoke lands 4 units away from the diver.
            GameHost.ReportImpact(smoke.gameObject, Aim * 4f, GameHost.Ground);
            GameHost.Step(3);
            // The cloak is on three frames after landing.
            Assert.True(body.hasCloakBuff);

            // The throw is over; the first shot breaks the cloak.
            GameHost.Step(20);
            CharacterBody enemy = GameHost.PlaceEnemy(Aim * 20f);
            Press(ref body.inputBank.skill1);
            GameHost.Step(1);
            // The shot still hits the enemy even though the diver is cloaked.
            Assert.True(Damage(enemy) > 0f);
            // Firing removed the Cloak buff.
            Assert.False(body.HasBuff(RoR2Content.Buffs.Cloak));
            // The smoke is destroyed so that later FindObjectOfType lookups cannot find it.
            Object.Destroy(smoke.gameObject);
            Object.Destroy(enemy.gameObject);
        }

        [Fact]
        public void StunGrenadeStunsAndSlowsTheEnemiesAroundWhereItLands()
        {
            CharacterBody body = Spawn("HelldiversStunGrenade");
            CharacterBody near = GameHost.PlaceEnemy(Aim * 15f);
            // The near enemy stands 5 units from where the grenade will land, the far one 30 units
            // from it.
            CharacterBody far = GameHost.PlaceEnemy(Aim * 40f);
            foreach (CharacterBody enemy in new[] { near, far })
            {
                // A "Body" machine with GenericCharacterMain as its main state, plus
                // SetStateOnHurt aimed at it, gives each enemy a state for the stun to change.
                EntityStateMachine machine = enemy.gameObject.AddComponent<EntityStateMachine>();
                machine.customName = "Body";
                machine.mainStateType = new SerializableEntityStateType(typeof(GenericCharacterMain));
                enemy.gameObject.AddComponent<SetStateOnHurt>().targetStateMachine = machine;
            }
            Press(ref body.inputBank.skill2);
            StunZone stun = Thrown<StunZone>();

            // The grenade lands 10 units out, between the two enemies.
            GameHost.ReportImpact(stun.gameObject, Aim * 10f, GameHost.Ground);
            GameHost.Step(2);
            BuffDef slow = RoR2Content.Buffs.Slow80;
            // The near enemy is stunned, the far one keeps its main state, and only the near one
            // gets Slow80, while the thrower gets none.
            Assert.IsType<StunState>(State(near, "Body"));
            Assert.IsType<GenericCharacterMain>(State(far, "Body"));
            Assert.True(near.HasBuff(slow));
            Assert.False(far.HasBuff(slow));
            Assert.False(body.HasBuff(slow));
            Object.Destroy(stun.gameObject);
            Object.Destroy(near.gameObject);
            Object.Destroy(far.gameObject);
        }
            [Fact]
        public void CombatDiveLaunchesWithArmourAndInvincibilityThenSlows()
        {
            CharacterBody body = Spawn();
            // The base speed, read before any buff.
            float speed = body.moveSpeed;
            // Moving along +x sets the direction of the dive.
            body.inputBank.moveVector = Vector3.right;
            Press(ref body.inputBank.skill3);
            GameHost.Step(2);
            Assert.IsType<Roll>(State(body, "Body"));
            // One of the two charges is left.
            Assert.Equal(1, body.skillLocator.utility.stock);
            // The launch is faster than four times the move speed.
            Assert.True(body.characterMotor.velocity.x > body.moveSpeed * 4f);
            Assert.True(body.transform.position.y > 0f);
            // Armour during the dive is 300.
            Assert.Equal(300f, body.armor);
            Assert.True(body.HasBuff(RoR2Content.Buffs.HiddenInvincibility));

            // 36 frames (0.72 s) after the press, the Roll has finished.
            GameHost.Step(34);
            Assert.IsType<GenericCharacterMain>(State(body, "Body"));
            Assert.True(body.HasBuff(RoR2Content.Buffs.Slow50));
            GameHost.Step(1);
            // Slow50 divides speed by 1.5; for example, 7 becomes about 4.667.
            Assert.Equal(speed / 1.5f, body.moveSpeed, 3);
            Assert.False(body.HasBuff(RoR2Content.Buffs.HiddenInvincibility));
            // 70 frames (1.4 s) later, the armour is back to 0 and the slow has worn off.
            GameHost.Step(70);
            Assert.Equal(0f, body.armor);
            Assert.Equal(speed, body.moveSpeed);
            // Clears the move input that was set for the dive.
            body.inputBank.moveVector = Vector3.zero;
        }

        [Fact]
        public void UnderTrueDemocracyTheDiveIsARollWithOneAirDivePerJump()
        {
            Spawn();
            // Enabled after Spawn, because it needs the run that Spawn started.
            RunArtifactManager.instance.SetArtifactEnabled(TrueDemocracy.artifactDef, true);
            // High up, so he is still falling when the charge is back.
            CharacterBody body = LocalUserManager.GetFirstLocalUser().cachedMaster.SpawnBody(new Vector3(0f, 500f, 0f), Quaternion.identity);
            // A few steps let the new body settle.
            GameHost.Step(5);
            GenericSkill dive = body.skillLocator.utility;
            // Under the artifact the dive has a single charge.
            Assert.Equal(1, dive.maxStock);

            // In the air: one dive, then none until he lands, even once the charge is back.
            Press(ref body.inputBank.skill3);
            GameHost.Step(1);
            // The air dive is a DiveRoll rather than a Roll.
            Assert.IsType<DiveRoll>(State(body, "Body"));
            // Fall damage is ignored after the dive.
            Assert.True(body.HasBuff(JunkContent.Buffs.IgnoreFallDamage));
            // 400 frames (8 s) is long enough for the charge to come back while he is still
            // falling.
            GameHost.Step(400);
            Assert.Equal(1, dive.stock);
            Press(ref body.inputBank.skill3);
            GameHost.Step(1);
            // With a charge ready, a second air dive still does not start.
            Assert.IsType<GenericCharacterMain>(State(body, "Body"));

            // Touching the ground makes the air dive available again.
            GameHost.Land(body);
            Press(ref body.inputBank.skill3);
            GameHost.Step(1);
            Assert.IsType<DiveRoll>(State(body, "Body"));

            // The artifact off: the two-charge dive again.
            RunArtifactManager.instance.SetArtifactEnabled(TrueDemocracy.artifactDef, false);
            // These checks read the slot's skill def, which is back to the Roll state with two
            // charges.
            Assert.Equal(typeof(Roll), dive.skillDef.activationState.stateType);
            Assert.Equal(2, dive.skillDef.baseMaxStock);
        }

        [Fact]
        public void StimHealsAThirdAndQuickensTheDiver()
        {
            CharacterBody body = Spawn("HelldiversStim");
            float move = body.moveSpeed, attack = body.attackSpeed;
            // 60 damage is taken before the stim.
            body.healthComponent.TakeDamage(new DamageInfo { damage = 60f });
            Press(ref body.inputBank.skill3);
            GameHost.Step(2);

            // Heals 30% of max health on top of what remains; with 110 max that is 110 − 60 + 33 =
            // 83.
            Assert.Equal(body.maxHealth - 60f + 0.3f * body.maxHealth, body.healthComponent.health, 3);
            Assert.True(body.HasBuff(HelldiversBuffs.stimBuff));
            // The stim raises both move and attack speed by 1.3×.
            Assert.Equal(move * 1.3f, body.moveSpeed, 3);
            Assert.Equal(attack * 1.3f, body.attackSpeed, 3);
            // The stim's single charge is spent.
            Assert.Equal(0, body.skillLocator.utility.stock);
        }

        [Fact]
        public void JumpPackLiftsFallsBrakesNearTheGroundAndLandsWithoutFallDamage()
        {
            CharacterBody body = Spawn("HelldiversJumpPack");
            Press(ref body.inputBank.skill3);
            GameHost.Step(1);
            // The jump pack runs on its own "JumpPack" machine, separate from "Body".
            Assert.IsType<JumpPack>(State(body, "JumpPack"));

            // Up, then down fast, then slowed by the brake for the touchdown.
            float top = 0f, fastest = 0f, last = 0f, y = body.transform.position.y;
            // Steps frame by frame while the jump pack state lasts, up to 8 s.
            for (int i = 0; i < 400 && State(body, "JumpPack") is JumpPack; i++)
            {
                GameHost.Step(1);
                // Speed is the drop in height per 0.02 s frame, positive while falling.
                float speed = (y - body.transform.position.y) / 0.02f;
                y = body.transform.position.y;
                top = Mathf.Max(top, y);
                fastest = Mathf.Max(fastest, speed);
                // Only readings above the ground are kept, so `last` is the speed just before
                // touchdown.
                if (y > 0f) last = speed;
            }
            Assert.True(top > 15f);
            Assert.True(fastest > 12f);
            // The brake slows him to within 2 of landSpeed at touchdown.
            Assert.InRange(last, JumpPack.landSpeed, JumpPack.landSpeed + 2f);

            // On the floor, the state over, still covered against fall damage at the touchdown.
            Assert.IsNotType<JumpPack>(State(body, "JumpPack"));
            Assert.True(body.characterMotor.isGrounded);
            // He stands exactly on the floor at height 0.
            Assert.Equal(0f, body.transform.position.y);
            // The fall-damage cover is still on at touchdown.
            Assert.True(body.HasBuff(JunkContent.Buffs.IgnoreFallDamage));
        }
            [Fact]
        public void TheBodysPerFrameComponentsRunWithoutErrorAndShowTheEquippedGun()
        {
            System.IO.TextWriter console = System.Console.Out;
            var log = new System.IO.StringWriter();
            // Console output is captured so that anything logged during these frames can be
            // searched afterwards.
            System.Console.SetOut(log);
            CharacterBody body;
            try
            {
                body = Spawn("HelldiversCoyote");
                body.inputBank.moveVector = Vector3.forward;
                body.inputBank.sprint.down = true;
                GameHost.Step(30);
                body.inputBank.sprint.down = false;
                body.inputBank.skill1.down = true;
                GameHost.Step(30);
                body.inputBank.skill1.down = false;
                Press(ref body.inputBank.skill3);
                // Sprinting, firing and then a dive take the body through its movement, shooting
                // and dive per-frame paths.
                GameHost.Step(150);
                body.inputBank.moveVector = Vector3.zero;
            }
            finally
            {
                // The console is restored in finally, so a failing step does not leave it captured
                // for later tests.
                System.Console.SetOut(console);
            }

            // Any logged text containing "Exception" fails the test.
            Assert.DoesNotContain("Exception", log.ToString());
            Transform model = body.modelLocator.modelTransform;
            foreach (Behaviour part in new Behaviour[]
            {
                body.GetComponent<HelldiversWeaponComponent>(), body.GetComponent<HelldiverRecoil>(), body.GetComponent<WeaponModelSwapper>(),
                body.GetComponent<HelldiversAnimatorDriver>(), body.GetComponent<ShoulderCamera>(), body.GetComponent<CapeOverrideDriver>(),
                body.GetComponent<DiveRollTracker>(), model.GetComponent<WeaponHide>(), model.GetComponent<SprintArmsOverlay>(),
                model.GetComponent<LocoRateDriver>(), model.GetComponent<GestureFade>(), model.GetComponent<LexingtonSpinDriver>(),
                model.GetComponentInChildren<HelldiverCapeSim>(),
            })
            {
                // Unity's bool check fails for a missing component as well as for one that is
                // inactive or disabled.
                Assert.True(part && part.isActiveAndEnabled);
            }
            // The Coyote is the gun in his hands.
            ChildLocator guns = model.GetComponent<ChildLocator>();
            // The Coyote's model is shown, the Liberator's is hidden, and the animator's
            // weaponIndex is 2.
            Assert.True(guns.FindChild("GunModel_Coyote").gameObject.activeSelf);
            Assert.False(guns.FindChild("GunModel_Liberator").gameObject.activeSelf);
            Assert.Equal(2, model.GetComponent<Animator>().GetInteger("weaponIndex"));
        }
            [Fact]
        public void TheDiversBuffsChangeHisStats()
        {
            CharacterBody body = Spawn();
            float move = body.moveSpeed, attack = body.attackSpeed;
            body.AddBuff(HelldiversBuffs.armorBuff);
            body.AddBuff(HelldiversBuffs.stratagemUplinkBuff);
            body.AddBuff(HelldiversBuffs.supplyDropBuff);
            body.AddBuff(HelldiversBuffs.stimBuff);
            // One step lets the buffs feed into the stats.
            GameHost.Step(1);
            // The buffs' armour adds up to 300 + 100 + 30 = 430.
            Assert.Equal(300f + 100f + 30f, body.armor);
            // Together the buffs give 1.6× attack speed.
            Assert.Equal(attack * 1.6f, body.attackSpeed, 3);
            // Move speed rises 1.3×, the same as the stim alone.
            Assert.Equal(move * 1.3f, body.moveSpeed, 3);

            // The EMS root holds him still whatever the stim adds.
            body.AddBuff(HelldiversBuffs.emsRootBuff);
            GameHost.Step(1);
            // The root brings speed to zero despite the stim.
            Assert.Equal(0f, body.moveSpeed);
            Assert.True(HelldiversBuffs.emsRootBuff.isDebuff);
        }
            [Fact]
        public void SupportWeaponsFireInPlaceOfThePrimaryUntilTheyRunDry()
        {
            CharacterBody body = Spawn();
            CharacterBody enemy = GameHost.PlaceEnemy(Aim * 20f, 100000f);
            // The sync component puts a support weapon in place of the primary.
            HelldiversPowerWeaponSync sync = body.GetComponent<HelldiversPowerWeaponSync>();
            ChildLocator guns = body.modelLocator.modelTransform.GetComponent<ChildLocator>();

            // The Lexington: 3.3x rounds from its own 300-round belt.
            sync.Activate(PowerWeaponType.Lexington);
            // One shot takes the 300-round belt down to 299.
            Press(ref body.inputBank.skill1);
            GameHost.Step(1);
            Assert.IsType<ShootLexington>(State(body, "Weapon"));
            Assert.Equal(299, body.skillLocator.primary.stock);
            // A Lexington round deals 3.3 × damage.
            Assert.Equal(body.damage * 3.3f, Damage(enemy), 2);
            Assert.True(guns.FindChild("GunModel_Lexington").gameObject.activeSelf);
            // Ten frames pass before the next weapon is handed over.
            GameHost.Step(10);

            // The Recoilless, handed over with two rockets: its rocket, then the Liberator again when dry.
            sync.Activate(PowerWeaponType.Recoilless, 2);
            Press(ref body.inputBank.skill1);
            Assert.IsType<ShootRecoilless>(State(body, "Weapon"));
            Assert.Equal(1, body.skillLocator.primary.stock);
            // 80 frames (1.6 s) pass before the second shot.
            GameHost.Step(80);
            Press(ref body.inputBank.skill1);
            // The last rocket is fired, and the power weapon ends straight away, bringing back the
            // Liberator's skill and model.
            Assert.IsType<ShootRecoilless>(State(body, "Weapon"));
            Assert.False(sync.IsPowerWeaponActive);
            Assert.Equal("HelldiversLiberator", body.skillLocator.primary.skillDef.skillName);
            Assert.True(guns.FindChild("GunModel_Liberator").gameObject.activeSelf);
            Object.Destroy(enemy.gameObject);
        }
    }
}
