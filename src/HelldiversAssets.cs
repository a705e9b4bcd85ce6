/*
 * Builds and registers every runtime asset for the Helldiver survivor at load time. It covers
 * explosion and tracer effects, networked sound events, grenade and weapon projectiles, stratagem
 * beacons, three kinds of sentry turret, power-weapon pickups, and the supply-drop, EMS,
 * shield-relay and orbital-laser objects. Init is the single entry point: it stores the asset
 * bundle in a static field and then calls the Create* builders in a fixed order. Later builders
 * read prefabs that earlier ones stored in the public static fields, such as explosion effects,
 * shell ghosts and the beacon ghost. Every prefab is cloned from the bundle or from base-game
 * assets, adjusted, then registered through Content. HookAmmoPacks separately patches ammo-pack
 * pickups so stratagem skills get a partial cooldown refund instead of stock.
 */
using BepInEx.Bootstrap;
using HelldiversMod.Modules;
using HelldiversMod.Survivors.Helldiver.Components;
using HelldiversMod.Survivors.Helldiver.SkillStates;
using R2API;
using R2API.Networking.Interfaces;
using RoR2;
using RoR2.Projectile;
using System;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.AddressableAssets;
using HelldiversMod.Survivors.Helldiver;
using RoR2.Skills;
using RoR2BepInExPack;
using System.Collections.Generic;
using EntityStates;

namespace HelldiversMod.Survivors.Helldiver
{
    /// <summary>
    /// Static holder for every prefab, skill and sound built at load; other code reads these fields
    /// after Init has run, and they stay null until then.
    /// </summary>
    public static class HelldiversAssets
    {
        public static GameObject fragGrenadeProjectilePrefab;
        public static GameObject smokeGrenadeProjectilePrefab;
        public static GameObject stunGrenadeProjectilePrefab;
        /// <summary>
        /// Each of these sound definitions is created and registered in Init from a sound event
        /// name; they are null before Init runs.
        /// </summary>
        public static NetworkSoundEventDef stratagemExplosionSound;
        public static NetworkSoundEventDef eagle500kgSound;
        public static NetworkSoundEventDef precisionImpactSound;
        public static NetworkSoundEventDef precisionWhistleSound;
        public static NetworkSoundEventDef orbital120ImpactSound;
        public static NetworkSoundEventDef orbital120WhistleSound;
        public static NetworkSoundEventDef eagleFlybySound;
        public static NetworkSoundEventDef eagle500kgWhistleSound;
        public static NetworkSoundEventDef eagle500kgThumpSound;
        public static NetworkSoundEventDef gatlingDroneSound;
        public static NetworkSoundEventDef gatlingImpactSound;
        public static NetworkSoundEventDef strafingStartSound;
        public static NetworkSoundEventDef strafingEndSound;
        public static NetworkSoundEventDef strafingRoundSound;
        public static NetworkSoundEventDef hellpodStreakSound;
        public static NetworkSoundEventDef hellpodSlamSound;
        public static NetworkSoundEventDef podDoorSound;
        public static NetworkSoundEventDef weaponPickupSound;
        public static NetworkSoundEventDef smokePopSound;
        public static NetworkSoundEventDef stunBurstSound;
        public static NetworkSoundEventDef emsImpactSound;
        public static NetworkSoundEventDef emsWhistleSound;
        public static NetworkSoundEventDef emsFieldSound;
        public static NetworkSoundEventDef laserEndSound;
        public static NetworkSoundEventDef airstrikeWhistleSound;
        public static NetworkSoundEventDef airstrikeImpactSound;
        /// <summary>
        /// Beacon prefabs are lobbed projectiles built by CreateBeacon; each carries a
        /// StratagemOnImpact set to one StratagemType plus a strike delay and scatter radius.
        /// </summary>
        public static GameObject orbitalPrecisionBeaconPrefab;
        public static GameObject orbital120mmBeaconPrefab;
        public static GameObject orbitalGatlingBeaconPrefab;
        public static GameObject orbitalEMSBeaconPrefab;
        public static GameObject eagleAirstrikeBeaconPrefab;
        public static GameObject eagleStrafingBeaconPrefab;
        public static GameObject eagle500kgBeaconPrefab;
        public static GameObject mgTurretBeaconPrefab;
        public static GameObject mgTurretBodyPrefab;
        public static GameObject mgTurretMasterPrefab;
        public static GameObject acTurretBodyPrefab;
        public static GameObject acTurretMasterPrefab;
        public static GameObject acTurretBeaconPrefab;
        public static GameObject mortarTurretBodyPrefab;
        public static GameObject mortarTurretMasterPrefab;
        public static GameObject mortarShellPrefab;
        public static GameObject mortarTurretBeaconPrefab;
        public static GameObject flameTurretBodyPrefab;
        public static GameObject flameTurretMasterPrefab;
        public static GameObject flameTurretBeaconPrefab;
        public static GameObject flameImpactVFXPrefab;
        public static GameObject acTurretProjectilePrefab;
        public static GameObject supplyDropPrefab;
        public static GameObject emsFieldPrefab;
        public static GameObject supplyDropBeaconPrefab;
        public static GameObject seafBeaconPrefab;
        public static GameObject pelicanPrefab;
        public static GameObject eaglePrefab;
        public static GameObject eagleBombPrefab;
        public static GameObject eagleFlaresPrefab;
        public static GameObject shieldRelayPrefab;
        public static GameObject shieldRelayEndEffect;
        public static GameObject shieldRelayBeaconPrefab;
        public static GameObject orbitalLaserPrefab;
        public static GameObject orbitalLaserBeaconPrefab;
        public static GameObject smokeFxPrefab;
        public static GameObject stunSmokeFxPrefab;
        public static GameObject dominatorBoltPrefab;
        public static SkillDef recoillessSkillDef;
        public static SkillDef autocannonSkillDef;
        public static SkillDef lexingtonSkillDef;
        public static GameObject recoillessProjectilePrefab;
        public static GameObject recoillessBeaconPrefab;
        public static GameObject recoillessPickupPrefab;
        public static GameObject autocannonProjectilePrefab;
        public static GameObject autocannonBeaconPrefab;
        public static GameObject autocannonPickupPrefab;
        public static GameObject lexingtonBeaconPrefab;
        public static GameObject lexingtonPickupPrefab;
        /// <summary>
        /// Set the first time HookAmmoPacks runs, so the On hook is attached at most once per
        /// process.
        /// </summary>
        private static bool ammoPackHooked;
        /// <summary>
        /// A 55 degree roll about Z that is shared by every weapon pickup display; the recoilless
        /// pickup composes it with an extra -90 degree X rotation.
        /// </summary>
        private static readonly Quaternion PickupTilt = Quaternion.Euler(0f, 0f, 55f);
        /// <summary>
        /// Target hue for TintRelay; its RGB channels are scaled by each material's brightest tint
        /// channel, and the material keeps its own alpha.
        /// </summary>
        private static readonly Color RelayYellow = new Color(1f, 0.82f, 0.15f, 1f);
        /// <summary>
        /// Set by Init before any builder runs; SwapTurretModel, BuildSentry, the pickup builders
        /// and the relay builders all load from it, so calling those before Init fails on a null
        /// bundle.
        /// </summary>
        private static AssetBundle assetBundle;
        public static GameObject stratagemBeamRedPrefab;
        public static GameObject stratagemBeamBluePrefab;
        public static GameObject dangerSpherePrefab;
        public static GameObject stratagemLandingVFXPrefab;
        public static GameObject eagle500kgLandingVFXPrefab;
        public static GameObject eagle500kgExplosionVFXPrefab;
        /// <summary>
        /// Three explosion variants loaded in Init and indexed 0 to 2; they also serve as clone
        /// sources for the small, medium, large, frag and gatling explosions.
        /// </summary>
        public static GameObject[] randomExplosionVFXPrefabs;
        public static GameObject smallShellExplosionVFXPrefab;
        public static GameObject mediumShellExplosionVFXPrefab;
        public static GameObject largeShellExplosionVFXPrefab;
        public static GameObject fragExplosionVFXPrefab;
        public static GameObject gatlingExplosionVFXPrefab;
        public static GameObject gatlingTracerPrefab;
        public static GameObject bulletTracerPrefab;
        public static GameObject beaconGhostPrefab;
        public static GameObject shellGhostACPrefab;
        public static GameObject shellGhostDominatorPrefab;
        public static GameObject shellGhostRRPrefab;
        public static GameObject shellFallPrefab;
        public const float shellSizePrecision = 7f;
        public const float shellSize120mm = 5f;
        public const float shellSizeGatling = 2.2f;
        /// <summary>
        /// Cache of the skull material taken from the first turret model that has one; every later
        /// turret reuses this same instance rather than copying its own.
        /// </summary>
        private static Material pristineSkullMat;
        /// <summary>
        /// Used in CreateSupplyDropPrefabs to multiply both the pod body's scale and its local
        /// offset.
        /// </summary>
        public const float supplyPodScale = 1.15f;
        /// <summary>
        /// Used as the relay model's world size in AddRelayModel and also as the size multiplier
        /// for the recoilless rocket ghost.
        /// </summary>
        public const float relayModelScale = 1.4f;
        public static bool IsStratagemSkillDef(SkillDef skillDef)
        {
            // Delegates to StratagemCatalog; the ammo-pack hook uses the result to pick between a
            // stock refill and a cooldown refund.
            return StratagemCatalog.IsStratagem(skillDef);
        }

        internal static void HookAmmoPacks()
        {
            // Without this guard each extra call would add another delegate, so one ammo pack
            // would run the refill or the refund several times.
            if (ammoPackHooked)
            {
                return;
            }
            ammoPackHooked = true;
            On.RoR2.GenericSkill.ApplyAmmoPack += delegate(On.RoR2.GenericSkill.orig_ApplyAmmoPack orig, GenericSkill self)
            {
                // Non-stratagem skills get the game's normal ammo-pack behaviour first.
                // GunSkillDef skills whose reload state is exactly Reload are then topped up to
                // maxStock, even if orig added less.
                if (!IsStratagemSkillDef(self.skillDef))
                {
                    orig(self);
                    GunSkillDef gun = self.skillDef as GunSkillDef;
                    // The cast yields null for any other SkillDef type, so plain skills keep
                    // whatever orig gave them; a reloadState of any other type is also left alone.
                    if (gun != null && gun.reloadState.stateType == typeof(Reload))
                    {
                        self.stock = self.maxStock;
                    }
                }
                else if (self.stock < self.maxStock)
                {
                    // Worked case: with a finalRechargeInterval of 60 seconds and a refund
                    // fraction of 0.25, 15 seconds are added, so a charge that was 10 seconds in
                    // reads 25 seconds.
                    self.rechargeStopwatch += self.finalRechargeInterval * HelldiversStaticValues.ammoPackStratagemRefundFraction;
                }
            };
        }

        public static void Init(AssetBundle assetBundle)
        {
            // Stored first because every Create* method and helper below reads the static field,
            // not the parameter.
            HelldiversAssets.assetBundle = assetBundle;

            // Must run first: it fills beaconGhostPrefab and the shell ghosts that CreateBeacon
            // and the projectile builders later pass to Projectiles.New.
            CreateShellsAndBall();
            stratagemBeamRedPrefab = HelldiversAssets.assetBundle.LoadAsset<GameObject>("stratagem_beamred_part");
            stratagemBeamBluePrefab = HelldiversAssets.assetBundle.LoadAsset<GameObject>("stratagem_beamblue_part");
            dangerSpherePrefab = HelldiversAssets.assetBundle.LoadAsset<GameObject>("StratagemAOE_Ind");
            smokeFxPrefab = HelldiversAssets.assetBundle.LoadAsset<GameObject>("HelldiverSmokeFX");
            stunSmokeFxPrefab = HelldiversAssets.assetBundle.LoadAsset<GameObject>("HelldiverStunSmokeFX");
            // The icon is handed to RoOCompat only when that plugin ID appears in the BepInEx
            // chainloader's PluginInfos; otherwise the sprite is never loaded.
            if (Chainloader.PluginInfos.ContainsKey("com.rune580.riskofoptions"))
            {
                RoOCompat.SetIcon(HelldiversAssets.assetBundle.LoadAsset<Sprite>("texHelldiversIcon"));
            }
            stratagemLandingVFXPrefab = Asset.LoadEffect(HelldiversAssets.assetBundle, "Stratagem_Landing_VFX", "", false, delegate(GameObject fx)
            {
                ScorchDecal.Install(fx, 9f, 5f, 0.8f);
            });
            // Find returns null when the effect has no Hellpod_mesh child, and the chained
            // .gameObject would then throw during load.
            stratagemLandingVFXPrefab.transform.Find("Hellpod_mesh").gameObject.AddComponent<HideRendererAfterDelay>().delay = 0.8f;

            eagle500kgLandingVFXPrefab = Asset.LoadEffect(HelldiversAssets.assetBundle, "500kg_landing_VFX", "", false, null);
            eagle500kgExplosionVFXPrefab = Asset.LoadEffect(HelldiversAssets.assetBundle, "500kg_Explosion_VFX", "", false, delegate(GameObject fx)
            {
                ScorchDecal.Install(fx, 56f, 5f, 0f);
            });
            // The same kind of component is put on the 500kg landing effect's "500kg" child, here
            // with a 2 second delay and a showAfter of 1.02 seconds.
            HideRendererAfterDelay hideRendererAfterDelay = eagle500kgLandingVFXPrefab.transform.Find("500kg").gameObject.AddComponent<HideRendererAfterDelay>();
            hideRendererAfterDelay.delay = 2f;
            hideRendererAfterDelay.showAfter = 1.02f;
            randomExplosionVFXPrefabs = new GameObject[]
            {
                Asset.LoadEffect(HelldiversAssets.assetBundle, "Orbital_Explosion_1", "", false, null),
                Asset.LoadEffect(HelldiversAssets.assetBundle, "Orbital_Explosion_2", "", false, null),
                Asset.LoadEffect(HelldiversAssets.assetBundle, "Orbital_Explosion_3", "", false, null)
            };
            // The three shell sizes come from the three random-explosion variants. Smaller ones
            // are scaled down more and played faster, for example 0.12 scale at 1.8x speed versus
            // 0.48 at 1.2x.
            smallShellExplosionVFXPrefab = ShellExplosion(randomExplosionVFXPrefabs[0], "Shell_Explosion_S", 0.12f, 1.8f, "Play_Shell_Impact");
            mediumShellExplosionVFXPrefab = ShellExplosion(randomExplosionVFXPrefabs[1], "Shell_Explosion_M", 0.24f, 1.5f, "Play_Shell_Impact");
            largeShellExplosionVFXPrefab = ShellExplosion(randomExplosionVFXPrefabs[2], "Shell_Explosion_L", 0.48f, 1.2f, "Play_Shell_Impact");
            // The frag effect reuses the large shell's source, scale and speed, and differs only
            // in its sound name.
            fragExplosionVFXPrefab = ShellExplosion(randomExplosionVFXPrefabs[2], "Frag_Explosion", 0.48f, 1.2f, "Play_Frag_Explosion");
            // The gatling explosion is only rescaled; it keeps the source's particle speed and
            // sound, unlike the ShellExplosion clones.
            gatlingExplosionVFXPrefab = PrefabAPI.InstantiateClone(randomExplosionVFXPrefabs[0], "Gatling_Explosion", false);
            gatlingExplosionVFXPrefab.transform.localScale = Vector3.one * 0.12f;
            Content.CreateAndAddEffectDef(gatlingExplosionVFXPrefab);
            flameImpactVFXPrefab = LegacyResourcesAPI.Load<GameObject>("Prefabs/Effects/ImpactEffects/ImpactMageFire");
            bulletTracerPrefab = LegacyResourcesAPI.Load<GameObject>("Prefabs/Effects/Tracers/TracerCommandoDefault");
            // If this base-game tracer fails to load, gatlingTracerPrefab stays null and no effect
            // def is registered for it.
            GameObject gatlingTracerSource = LegacyResourcesAPI.Load<GameObject>("Prefabs/Effects/Tracers/TracerToolbotRebar");
            if (gatlingTracerSource != null)
            {
                gatlingTracerPrefab = PrefabAPI.InstantiateClone(gatlingTracerSource, "GatlingSkyTracer", false);
                // Removing the mesh renderers and disabling mesh-mode particle renderers leaves
                // only the tracer's non-mesh visuals. Object.Destroy is deferred to the end of the
                // frame, so the components still exist while this method runs.
                foreach (MeshRenderer core in gatlingTracerPrefab.GetComponentsInChildren<MeshRenderer>(true))
                {
                    UnityEngine.Object.Destroy(core);
                }
                foreach (ParticleSystemRenderer particleRenderer in gatlingTracerPrefab.GetComponentsInChildren<ParticleSystemRenderer>(true))
                {
                    if (particleRenderer.renderMode == ParticleSystemRenderMode.Mesh)
                    {
                        particleRenderer.enabled = false;
                    }
                }
                // Always priority keeps this tracer from being dropped by the game's
                // effect-priority culling.
                gatlingTracerPrefab.AddComponent<VFXAttributes>().vfxPriority = VFXAttributes.VFXPriority.Always;
                Content.CreateAndAddEffectDef(gatlingTracerPrefab);
            }

            stratagemExplosionSound = Content.CreateAndAddNetworkSoundEventDef("Play_item_proc_missile_explo");
            eagle500kgSound = Content.CreateAndAddNetworkSoundEventDef("Play_Eagle500kg_Explosion");
            precisionImpactSound = Content.CreateAndAddNetworkSoundEventDef("Play_Precision_Impact");
            precisionWhistleSound = Content.CreateAndAddNetworkSoundEventDef("Play_Precision_Whistle");
            orbital120ImpactSound = Content.CreateAndAddNetworkSoundEventDef("Play_Orbital120_Impact");
            orbital120WhistleSound = Content.CreateAndAddNetworkSoundEventDef("Play_Orbital120_Whistle");
            eagleFlybySound = Content.CreateAndAddNetworkSoundEventDef("Play_Eagle_Flyby");
            eagle500kgWhistleSound = Content.CreateAndAddNetworkSoundEventDef("Play_Eagle500kg_Whistle");
            eagle500kgThumpSound = Content.CreateAndAddNetworkSoundEventDef("Play_Eagle500kg_Thump");
            gatlingDroneSound = Content.CreateAndAddNetworkSoundEventDef("Play_Gatling_Drone");
            gatlingImpactSound = Content.CreateAndAddNetworkSoundEventDef("Play_Gatling_Impact");
            strafingStartSound = Content.CreateAndAddNetworkSoundEventDef("Play_Strafing_Start");
            strafingEndSound = Content.CreateAndAddNetworkSoundEventDef("Play_Strafing_End");
            strafingRoundSound = Content.CreateAndAddNetworkSoundEventDef("Play_Strafing_Round");
            hellpodStreakSound = Content.CreateAndAddNetworkSoundEventDef("Play_Hellpod_Streak");
            hellpodSlamSound = Content.CreateAndAddNetworkSoundEventDef("Play_Hellpod_Slam");
            podDoorSound = Content.CreateAndAddNetworkSoundEventDef("Play_Pod_Door");
            weaponPickupSound = Content.CreateAndAddNetworkSoundEventDef("Play_Weapon_Pickup");
            smokePopSound = Content.CreateAndAddNetworkSoundEventDef("Play_Smoke_Pop");
            stunBurstSound = Content.CreateAndAddNetworkSoundEventDef("Play_Stun_Burst");
            emsImpactSound = Content.CreateAndAddNetworkSoundEventDef("Play_EMS_Impact");
            emsWhistleSound = Content.CreateAndAddNetworkSoundEventDef("Play_EMS_Whistle");
            emsFieldSound = Content.CreateAndAddNetworkSoundEventDef("Play_EMS_Field");
            laserEndSound = Content.CreateAndAddNetworkSoundEventDef("Play_Laser_End");
            airstrikeWhistleSound = Content.CreateAndAddNetworkSoundEventDef("Play_Airstrike_Whistle");
            airstrikeImpactSound = Content.CreateAndAddNetworkSoundEventDef("Play_Airstrike_Impact");
            // Voice events are registered after the shared sounds, but before any builder that
            // might reference them.
            HelldiverVoice.RegisterSoundEvents();
            // The projectile and beacon builders come after the explosion effects above, because
            // they copy those effect references into ProjectileImpactExplosion.explosionEffect;
            // built earlier, the references would be null.
            CreateProjectiles();
            CreateDominatorPrefabs();
            CreateMGTurretPrefabs();
            CreateACTurretPrefabs();
            CreateMortarTurretPrefabs();
            CreateFlameTurretPrefabs();
            CreateRecoillessPrefabs();
            CreateAutocannonWeaponPrefabs();
            CreateLexingtonWeaponPrefabs();
            CreateEMSFieldPrefab();
            CreateSupplyDropPrefabs();
            CreateShieldRelayPrefabs();
            CreateOrbitalLaserPrefabs();
        }
        /// <summary>
        /// Clones source under a new name, scales it uniformly, sets simulationSpeed on every
        /// particle system including inactive ones, sets the sound, and registers the result. The
        /// source must carry an EffectComponent or the soundName line throws.
        /// </summary>
        private static GameObject ShellExplosion(GameObject source, string name, float scale, float speed, string sound)
        {
            GameObject fx = PrefabAPI.InstantiateClone(source, name, false);
            fx.transform.localScale = Vector3.one * scale;
            foreach (ParticleSystem particle in fx.GetComponentsInChildren<ParticleSystem>(true))
            {
                var main = particle.main;
                main.simulationSpeed = speed;
            }
            fx.GetComponent<EffectComponent>().soundName = sound;
            Content.CreateAndAddEffectDef(fx);
            return fx;
        }

        /// <summary>
        /// Every ward built here refreshes every 0.5 seconds. Callers set buffDuration, normally
        /// above 0.5, so the buff stays on between pulses; the ward is returned so callers can set
        /// team inversion, expiry or enabled.
        /// </summary>
        private static BuffWard AddWard(GameObject prefab, BuffDef buff, float radius, float buffDuration)
        {
            BuffWard ward = prefab.AddComponent<BuffWard>();
            ward.buffDef = buff;
            ward.radius = radius;
            ward.interval = 0.5f;
            ward.buffDuration = buffDuration;
            return ward;
        }


        /// <summary>
        /// Each grenade is registered right after it is built. The stratagem beacons register
        /// themselves inside CreateStratagemBeacons.
        /// </summary>
        private static void CreateProjectiles()
        {
            CreateFragGrenadeProjectile();
            Content.AddProjectilePrefab(fragGrenadeProjectilePrefab);
            CreateSmokeGrenadeProjectile();
            Content.AddProjectilePrefab(smokeGrenadeProjectilePrefab);
            CreateStunGrenadeProjectile();
            Content.AddProjectilePrefab(stunGrenadeProjectilePrefab);
            CreateStratagemBeacons();
        }

        private static void CreateFragGrenadeProjectile()
        {
            // The frag grenade is a lobbed projectile on the shared grenade ghost. Its explosion
            // uses the frag effect, which must already exist.
            fragGrenadeProjectilePrefab = Projectiles.New("HelldiversFragGrenadeProjectile", Projectiles.GrenadeGhost, Projectiles.Flight.Lobbed, 50f, 5f, 0.3f);
            ProjectileImpactExplosion grenade = fragGrenadeProjectilePrefab.AddComponent<ProjectileImpactExplosion>();
            grenade.explosionEffect = fragExplosionVFXPrefab;
            grenade.blastRadius = 15f;
            grenade.blastDamageCoefficient = 1f;
            grenade.falloffModel = BlastAttack.FalloffModel.SweetSpot;
            // The grenade does not detonate on contact. Because timerAfterImpact is false, the
            // fuse from fragGrenadeFuse counts from launch, and the explosion happens when that
            // lifetime ends.
            grenade.destroyOnEnemy = false;
            grenade.destroyOnWorld = false;
            grenade.timerAfterImpact = false;
            grenade.lifetime = HelldiversStaticValues.fragGrenadeFuse;
            // The grenade sticks to world geometry but not to characters, so it lands and waits
            // for its fuse instead of riding an enemy.
            ProjectileStickOnImpact stickOnImpact = fragGrenadeProjectilePrefab.AddComponent<ProjectileStickOnImpact>();
            stickOnImpact.ignoreCharacters = true;
            stickOnImpact.ignoreWorld = false;
        }

        private static void CreateSmokeGrenadeProjectile()
        {
            smokeGrenadeProjectilePrefab = Projectiles.New("HelldiversSmokeGrenadeProjectile", Projectiles.GrenadeGhost, Projectiles.Flight.Lobbed, 50f, 15f, 0.3f);
            ProjectileImpactExplosion grenade = smokeGrenadeProjectilePrefab.AddComponent<ProjectileImpactExplosion>();
            // There is no blast: radius, damage and effect are all zeroed, so on its 8 second
            // lifetime the grenade ends without dealing damage.
            grenade.explosionEffect = null;
            grenade.blastRadius = 0f;
            grenade.blastDamageCoefficient = 0f;
            grenade.falloffModel = BlastAttack.FalloffModel.None;
            grenade.destroyOnEnemy = false;
            grenade.destroyOnWorld = false;
            grenade.timerAfterImpact = false;
            grenade.lifetime = 8f;
            SmokeZone smokeZone = smokeGrenadeProjectilePrefab.AddComponent<SmokeZone>();
            smokeZone.radius = 12f;
            RoR2.BuffDef cloakBuff = Addressables.LoadAssetAsync<RoR2.BuffDef>(GameAssetPathsBetter.RoR2_Base_Common.bdCloak_asset).WaitForCompletion();
            // The cloak ward copies the SmokeZone radius so both cover the same 12 units. It
            // starts disabled, so it grants nothing until something enables it.
            AddWard(smokeGrenadeProjectilePrefab, cloakBuff, smokeZone.radius, 2f).enabled = false;
        }

        private static void CreateStunGrenadeProjectile()
        {
            stunGrenadeProjectilePrefab = Projectiles.New("HelldiversStunGrenadeProjectile", Projectiles.GrenadeGhost, Projectiles.Flight.Lobbed, 50f, 15f, 0.3f);
            ProjectileImpactExplosion grenade = stunGrenadeProjectilePrefab.AddComponent<ProjectileImpactExplosion>();
            grenade.explosionEffect = null;
            grenade.blastRadius = 0f;
            grenade.blastDamageCoefficient = 0f;
            grenade.falloffModel = BlastAttack.FalloffModel.None;
            grenade.destroyOnEnemy = false;
            grenade.destroyOnWorld = false;
            grenade.timerAfterImpact = false;
            grenade.lifetime = 10f;
            // The stun zone covers 18 units with a 4 second stun, and the slow ward below reuses
            // that radius.
            StunZone stunZone = stunGrenadeProjectilePrefab.AddComponent<StunZone>();
            stunZone.radius = 18f;
            stunZone.stunDuration = 4f;
            RoR2.BuffDef slowBuff = Addressables.LoadAssetAsync<RoR2.BuffDef>(GameAssetPathsBetter.RoR2_Base_Common.bdSlow80_asset).WaitForCompletion();
            BuffWard debuffWard = AddWard(stunGrenadeProjectilePrefab, slowBuff, stunZone.radius, 0.7f);
            // With an inverted team filter, the slow goes to teams other than the ward's own team.
            // A 0.7 second duration refreshed every 0.5 seconds keeps it on while a target stays
            // inside.
            debuffWard.invertTeamFilter = true;
            debuffWard.enabled = false;
        }

        private static void CreateStratagemBeacons()
        {
            // The third argument is the strike delay after impact and the fourth is the scatter
            // radius. Only the 120mm (20) and gatling (15) strikes scatter; the rest hit the
            // beacon point.
            orbitalPrecisionBeaconPrefab = CreateBeacon("HelldiversOrbitalPrecisionBeacon", StratagemType.OrbitalPrecision, 4f, 0f);
            orbital120mmBeaconPrefab = CreateBeacon("HelldiversOrbital120mmBeacon", StratagemType.Orbital120mm, 5f, 20f);
            orbitalGatlingBeaconPrefab = CreateBeacon("HelldiversOrbitalGatlingBeacon", StratagemType.OrbitalGatling, 4f, 15f);
            eagleAirstrikeBeaconPrefab = CreateBeacon("HelldiversEagleAirstrikeBeacon", StratagemType.EagleAirstrike, 3f, 0f);
            orbitalEMSBeaconPrefab = CreateBeacon("HelldiversOrbitalEMSBeacon", StratagemType.OrbitalEMS, 4f, 0f);
            eagleStrafingBeaconPrefab = CreateBeacon("HelldiversEagleStrafingBeacon", StratagemType.EagleStrafing, 2.5f, 0f);
            eagle500kgBeaconPrefab = CreateBeacon("HelldiversEagle500kgBeacon", StratagemType.Eagle500kg, 5.5f, 0f);
            Content.AddProjectilePrefab(orbitalPrecisionBeaconPrefab);
            Content.AddProjectilePrefab(orbital120mmBeaconPrefab);
            Content.AddProjectilePrefab(orbitalGatlingBeaconPrefab);
            Content.AddProjectilePrefab(orbitalEMSBeaconPrefab);
            Content.AddProjectilePrefab(eagleAirstrikeBeaconPrefab);
            Content.AddProjectilePrefab(eagleStrafingBeaconPrefab);
            Content.AddProjectilePrefab(eagle500kgBeaconPrefab);
        }

        private static void CreateShellsAndBall()
        {
            // The stratagem ball becomes the ghost for every beacon built by CreateBeacon.
            beaconGhostPrefab = Asset.CreateProjectileGhostPrefab(assetBundle, "StratagemBall");
            // The shell ghost is a local template only; it is never stored, and the three ghosts
            // below plus the falling shell are built from it.
            GameObject shell = Asset.CreateProjectileGhostPrefab(assetBundle, "PrimitiveShell");

            shellGhostACPrefab = ShellGhost(shell, "HelldiversACShellGhost", 0.9f, new Color(0.6f, 0.55f, 0.45f), new Color(1f, 0.9f, 0.55f), 0.22f, 0.12f);
            shellGhostDominatorPrefab = ShellGhost(shell, "HelldiversDominatorBoltGhost", 0.6f, new Color(1f, 0.55f, 0.25f), new Color(1f, 0.5f, 0.15f), 0.18f, 0.14f);
            shellGhostRRPrefab = ShellGhost(shell, "HelldiversRRRocketGhost", relayModelScale, new Color(0.45f, 0.5f, 0.4f), new Color(1f, 0.75f, 0.4f), 0.5f, 0.45f);

            // The root is deactivated before components are added, so none of them run on this
            // temporary object.
            GameObject fallRoot = new GameObject("HelldiversShellFall");
            fallRoot.SetActive(false);
            // The falling shell copies the template's first child with its local position,
            // rotation and scale; a template with no children would throw here.
            Transform model = shell.transform.GetChild(0);
            GameObject falling = UnityEngine.Object.Instantiate(model.gameObject);
            falling.name = "Shell";
            falling.transform.SetParent(fallRoot.transform, false);
            falling.transform.localPosition = model.localPosition;
            falling.transform.localRotation = model.localRotation;
            falling.transform.localScale = model.localScale;
            fallRoot.AddComponent<DestroyOnTimer>().duration = 3f;
            fallRoot.AddComponent<UnityEngine.Networking.NetworkIdentity>();
            fallRoot.AddComponent<VFXAttributes>().vfxPriority = VFXAttributes.VFXPriority.Always;
            // applyScale is false, so the spawned shell keeps its authored size whatever scale the
            // effect data carries.
            EffectComponent fallEffect = fallRoot.AddComponent<EffectComponent>();
            fallEffect.applyScale = false;
            fallEffect.effectIndex = EffectIndex.Invalid;
            fallEffect.positionAtReferencedTransform = true;
            fallRoot.AddComponent<ShellFall>();
            // The inactive root is cloned into a registered prefab and the temporary scene object
            // is then destroyed.
            shellFallPrefab = PrefabAPI.InstantiateClone(fallRoot, "HelldiversShellFall", false);
            UnityEngine.Object.Destroy(fallRoot);
            Content.CreateAndAddEffectDef(shellFallPrefab);
        }

        /// <summary>
        /// Each ghost gets a ShellSpin unless it already has one, a model scaled by size, a private
        /// tinted material, and an optional trail. For example, the dominator ghost's model is
        /// scaled by 0.6 with a 0.18 wide trail lasting 0.14 seconds.
        /// </summary>
        private static GameObject ShellGhost(GameObject shell, string name, float size, Color tint, Color trailColor, float trailWidth, float trailTime)
        {
            GameObject ghost = PrefabAPI.InstantiateClone(shell, name, false);
            if (!ghost.GetComponent<ShellSpin>())
            {
                ghost.AddComponent<ShellSpin>();
            }
            Transform model = ghost.transform.GetChild(0);
            // This multiplies the template's existing scale rather than replacing it, so a
            // template model at scale 2 with size 0.9 ends at 1.8.
            model.localScale *= size;
            Renderer r = model.GetComponent<Renderer>();
            if (r && r.sharedMaterial)
            {
                // The shared material is copied before tinting; setting _Color on the shared one
                // would recolour every ghost cloned from the same shell.
                Material m = new Material(r.sharedMaterial);
                m.name = name + "Mat";
                m.SetColor("_Color", tint);
                r.sharedMaterial = m;
            }
            Material tracerMat = TracerMaterial(trailColor);
            if (tracerMat != null)
            {
                GameObject trailObj = new GameObject("Trail");
                trailObj.transform.SetParent(ghost.transform, false);
                TrailRenderer trail = trailObj.AddComponent<TrailRenderer>();
                trail.material = tracerMat;
                trail.time = trailTime;
                trail.startWidth = trailWidth;
                trail.endWidth = 0f;
                trail.startColor = trailColor;
                // The trail narrows from trailWidth to 0 and fades from the trail colour to the
                // same RGB with alpha 0.
                trail.endColor = new Color(trailColor.r, trailColor.g, trailColor.b, 0f);
                trail.minVertexDistance = 0.1f;
                trail.autodestruct = false;
                trail.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
                trail.receiveShadows = false;
            }
            return ghost;
        }

        internal static Material TracerMaterial(Color color)
        {
            // Each call blocks on the addressable load and returns a new material, so callers with
            // different colours never share a material.
            return new Material(Addressables.LoadAssetAsync<Material>(GameAssetPathsBetter.RoR2_Base_Common_VFX.matTracer_mat).WaitForCompletion())
            {
                color = color
            };
        }

        /// <summary>
        /// All beacons use the same lobbed flight and ghost. The caller must register the returned
        /// prefab with Content.AddProjectilePrefab, since this method does not.
        /// </summary>
        private static GameObject CreateBeacon(string prefabName, StratagemType type, float delayBeforeStrike, float scatterRadius)
        {
            GameObject beacon = Projectiles.New(prefabName, beaconGhostPrefab, Projectiles.Flight.Lobbed, 50f, 30f, 0.3f);
            StratagemOnImpact impact = beacon.AddComponent<StratagemOnImpact>();
            impact.stratagemType = type;
            impact.delayBeforeStrike = delayBeforeStrike;
            impact.scatterRadius = scatterRadius;
            return beacon;
        }

        private static void CreateDominatorPrefabs()
        {
            // The dominator bolt flies straight on its ghost and explodes with the small shell
            // effect on any enemy or world contact.
            dominatorBoltPrefab = Projectiles.New("HelldiversDominatorBolt", shellGhostDominatorPrefab, Projectiles.Flight.Straight, 200f, 8f, 0.3f);
            ProjectileImpactExplosion impact = dominatorBoltPrefab.AddComponent<ProjectileImpactExplosion>();
            impact.explosionEffect = smallShellExplosionVFXPrefab;
            impact.blastRadius = 5f;
            impact.blastDamageCoefficient = 1f;
            impact.falloffModel = BlastAttack.FalloffModel.SweetSpot;
            impact.destroyOnEnemy = true;
            impact.destroyOnWorld = true;
            impact.timerAfterImpact = false;
            impact.lifetime = 8f;
            // The proc coefficient is copied from ShootDominator, so the bolt and the firing state
            // stay in step.
            dominatorBoltPrefab.GetComponent<ProjectileController>().procCoefficient = ShootDominator.procCoefficient;
            dominatorBoltPrefab.AddComponent<DominatorProjectile>();
            Content.AddProjectilePrefab(dominatorBoltPrefab);
        }

        /// <summary>
        /// Gives the turret AI full vision and fast, tight aiming, then reloads the driver list
        /// from the master's current components. It must run after BuildSentry has added its own
        /// drivers, which take the order in which they were added.
        /// </summary>
        private static void TuneTurretAI(GameObject masterPrefab)
        {
            var ai = masterPrefab.GetComponent<RoR2.CharacterAI.BaseAI>();
            ai.fullVision = true;
            ai.aimVectorDampTime = 0.03f;
            ai.aimVectorMaxSpeed = 720f;
            ai.skillDrivers = masterPrefab.GetComponents<RoR2.CharacterAI.AISkillDriver>();
        }

        // The shared cloned skull material is restored from a snapshot taken before the
        // shader conversion and re-applied per clone.
        private static bool IsSkull(Renderer r)
        {
            return r.name.EndsWith("Skull");
        }

        /// <summary>
        /// Replaces the cloned Engi turret's model with a bundle model. It then rebuilds the
        /// muzzle, aim origin, hurtbox, aim controller and CharacterModel on the new model.
        /// </summary>
        private static void SwapTurretModel(GameObject bodyPrefab, string modelName, string pitchPath)
        {
            GameObject model = assetBundle.LoadAsset<GameObject>(modelName);
            ModelLocator locator = bodyPrefab.GetComponent<ModelLocator>();
            // DestroyImmediate takes the old model out at once, so the renderer and hurtbox
            // searches below see only the new clone.
            UnityEngine.Object.DestroyImmediate(locator.modelTransform.gameObject);
            GameObject clone = UnityEngine.Object.Instantiate(model, locator.modelBaseTransform);
            clone.transform.localPosition = Vector3.zero;
            // Rotation on the bundle model's root is moved onto its children, so the root itself
            // stays identity under modelBaseTransform.
            Quaternion metaCorrection = model.transform.localRotation;
            clone.transform.localRotation = Quaternion.identity;
            if (metaCorrection != Quaternion.identity)
            {
                // Bake the root's local rotation correction into its direct children.
                foreach (Transform child in clone.transform)
                {
                    // Example: with a root correction of -90 degrees about X, a child at local
                    // (0,1,0) moves to (0,0,1) and gets the same rotation applied, so the model
                    // looks as authored.
                    child.localPosition = metaCorrection * child.localPosition;
                    child.localRotation = metaCorrection * child.localRotation;
                }
            }
            // This 3.5 scale also scales the hurtbox below, so its 0.8 height and 0.32 radius
            // become about 2.8 and 1.12 units before any parent scale.
            clone.transform.localScale = Vector3.one * 3.5f;
            locator.modelTransform = clone.transform;
            foreach (SkinnedMeshRenderer skinned in clone.GetComponentsInChildren<SkinnedMeshRenderer>(true))
            {
                // Keeps skinned bones updating when the renderer is off screen, so the yaw and
                // pitch aim stays current wherever the camera points.
                skinned.updateWhenOffscreen = true;
            }

            // pitchPath must name an existing child of the model; otherwise pitch is null and the
            // next line throws.
            Transform pitch = clone.transform.Find(pitchPath);
            Transform muzzle = pitch.Find("MuzzleGun");
            // Models without a MuzzleGun bone get an empty one under Pitch_end, so the muzzle
            // follows the barrel as it pitches.
            if (muzzle == null)
            {
                muzzle = new GameObject("MuzzleGun").transform;
                muzzle.SetParent(pitch.Find("Pitch_end"), false);
            }
            ChildLocator childLocator = clone.AddComponent<ChildLocator>();
            childLocator.transformPairs = new ChildLocator.NameTransformPair[]
            {
                new ChildLocator.NameTransformPair { name = "MuzzleGun", transform = muzzle }
            };
            // The body aims from a child of the muzzle, so aim rays start where shots leave the
            // barrel.
            Transform aimOrigin = new GameObject("AimOrigin").transform;
            aimOrigin.SetParent(muzzle, false);
            bodyPrefab.GetComponent<CharacterBody>().aimOriginTransform = aimOrigin;

            HealthComponent health = bodyPrefab.GetComponent<HealthComponent>();
            GameObject hurtBoxObject = new GameObject("MainHurtbox");
            hurtBoxObject.transform.SetParent(clone.transform, false);
            hurtBoxObject.transform.localPosition = Vector3.zero;
            // The hurtbox sits on the entityPrecise layer and is the group's only hurtbox and its
            // only bullseye, so targeting and damage both resolve to this one capsule.
            hurtBoxObject.layer = LayerIndex.entityPrecise.intVal;
            CapsuleCollider collider = hurtBoxObject.AddComponent<CapsuleCollider>();
            collider.direction = 1;// y-axis
            collider.center = new Vector3(0f, 0.4f, 0f);
            collider.height = 0.8f;
            collider.radius = 0.32f;
            HurtBox hurtBox = hurtBoxObject.AddComponent<HurtBox>();
            hurtBox.isBullseye = true;
            hurtBox.healthComponent = health;
            hurtBox.damageModifier = HurtBox.DamageModifier.Normal;
            hurtBox.indexInGroup = 0;
            HurtBoxGroup group = clone.AddComponent<HurtBoxGroup>();
            group.hurtBoxes = new HurtBox[] {
                hurtBox
            };
            group.mainHurtBox = hurtBox;
            group.bullseyeCount = 1;
            hurtBox.hurtBoxGroup = group;

            // The pitch bone is the named Pitch node and its parent is used as the yaw bone, so
            // every model must nest Pitch directly under its yaw node.
            TurretAimController aim = bodyPrefab.AddComponent<TurretAimController>();
            aim.pitchBone = pitch;
            aim.yawBone = pitch.parent;

            // Pristine skull copy: from a previous clone, else from this clone, captured before
            // the shader conversion below.
            Material skullMat = pristineSkullMat;
            // The first turret built captures the cache; later turrets skip the search and reuse
            // that same material instance.
            if (skullMat == null)
            {
                foreach (Renderer r in clone.GetComponentsInChildren<Renderer>(true))
                {
                    if (IsSkull(r))
                    {
                        // The copy is made before ConvertAllRenderersToHopooShader runs, so it
                        // keeps the bundle's original shader.
                        skullMat = new Material(r.sharedMaterial);
                        pristineSkullMat = skullMat;
                        break;
                    }
                }
            }

            Asset.ConvertAllRenderersToHopooShader(clone);

            if (skullMat != null)
            {
                foreach (Renderer r in clone.GetComponentsInChildren<Renderer>(true))
                {
                    if (IsSkull(r))
                    {
                        // Conversion has just replaced every material, so skull renderers are
                        // pointed back at the unconverted copy.
                        r.sharedMaterial = skullMat;
                    }
                }
            }

            CharacterModel characterModel = clone.AddComponent<CharacterModel>();
            characterModel.body = bodyPrefab.GetComponent<CharacterBody>();
            Renderer[] renderers = clone.GetComponentsInChildren<Renderer>(true);
            List<CharacterModel.RendererInfo> baseRendererInfos = new List<CharacterModel.RendererInfo>();
            for (int i = 0; i < renderers.Length; i++)
            {
                // Skull renderers are left out of the CharacterModel's renderer list, so it does
                // not manage them or replace the material restored above.
                if (!IsSkull(renderers[i]))
                {
                    baseRendererInfos.Add(new CharacterModel.RendererInfo
                    {
                        defaultMaterial = renderers[i].sharedMaterial,
                        renderer = renderers[i],
                        defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                        ignoreOverlays = false,
                        hideOnDeath = false
                    });
                }
            }
            characterModel.baseRendererInfos = baseRendererInfos.ToArray();
        }

        /// <summary>
        /// A bundle of the pieces BuildSentry creates for one turret, returned so each
        /// Create*Turret method can adjust stats, aim and drivers before storing the prefabs.
        /// </summary>
        private class Sentry
        {
            public GameObject body;
            public GameObject master;
            public GameObject beacon;
            public CharacterBody stats;
            public TurretAimController aim;
            public RoR2.CharacterAI.AISkillDriver shoot;
            public RoR2.CharacterAI.AISkillDriver idle;

            /// <summary>
            /// Sets base and per-level health, damage and base armor on the body. For MG turret
            /// values, a level 3 turret has 400 + 120 × 2 = 640 max health and 12 + 2.4 × 2 = 16.8
            /// damage.
            /// </summary>
            public void Stats(float health, float healthPerLevel, float damage, float damagePerLevel, float armor)
            {
                stats.baseMaxHealth = health;
                stats.levelMaxHealth = healthPerLevel;
                stats.baseDamage = damage;
                stats.levelDamage = damagePerLevel;
                stats.baseArmor = armor;
            }
        }

        /// <summary>
        /// Clones the Engi turret body and master, swaps the model, gives the body a single primary
        /// skill that runs shootState, and sets up two AI drivers. It registers body, master and a
        /// 2.5 second beacon; callers override fields afterwards.
        /// </summary>
        private static Sentry BuildSentry(string name, string icon, string model, string pitchPath, Type shootState, float range, StratagemType type)
        {
            Sentry sentry = new Sentry();
            sentry.body = PrefabAPI.InstantiateClone(LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterBodies/EngiTurretBody"), "Helldivers" + name + "Body", true);
            foreach (EntityStateMachine stateMachine in sentry.body.GetComponents<EntityStateMachine>())
            {
                // Every state machine except "Body" idles initially and by default, so only the
                // shootState skill drives the weapon.
                if (stateMachine.customName != "Body")
                {
                    stateMachine.initialStateType = new SerializableEntityStateType(typeof(Idle));
                    stateMachine.mainStateType = new SerializableEntityStateType(typeof(Idle));
                }
            }
            sentry.stats = sentry.body.GetComponent<RoR2.CharacterBody>();
            // The name token is built from the upper-cased name, so "MGTurret" yields a token
            // ending in MGTURRET_BODY_NAME.
            sentry.stats.baseNameToken = "CALDAREX_HELLDIVER_" + name.ToUpperInvariant() + "_BODY_NAME";
            sentry.stats.subtitleNameToken = "";
            sentry.stats.portraitIcon = assetBundle.LoadAsset<Sprite>(icon).texture;
            sentry.stats.baseAttackSpeed = 1f;
            sentry.stats.baseMoveSpeed = 0f;
            sentry.stats.baseJumpCount = 0;
            sentry.stats.baseRegen = 0f;
            // This call has to come before the next line, because SwapTurretModel is what adds the
            // TurretAimController read there.
            SwapTurretModel(sentry.body, model, pitchPath);
            sentry.aim = sentry.body.GetComponent<TurretAimController>();
            sentry.aim.turnSpeed = 90f;

            Modules.Skills.ClearGenericSkills(sentry.body);
            // With requiredStock and stockToConsume at 0 and no recharge interval, the skill can
            // always activate; firing rate is governed by the AI driver and the shoot state.
            SkillDef shootSkill = Modules.Skills.CreateSkillDef(new SkillDefInfo { skillName = "Helldivers" + name + "Shoot",
                skillNameToken= "", skillDescriptionToken = "",
                skillIcon = null,
                activationState = new SerializableEntityStateType(shootState), activationStateMachineName = "Weapon", interruptPriority = InterruptPriority.Any,
                baseMaxStock = 1, baseRechargeInterval = 0f, rechargeStock = 1, requiredStock = 0, stockToConsume = 0,
                beginSkillCooldownOnSkillEnd = false, resetCooldownTimerOnUse = false, fullRestockOnAssign = true, dontAllowPastMaxStocks = true, mustKeyPress = false, isCombatSkill = true, canceledFromSprinting = false, cancelSprintingOnActivation = false, forceSprintDuringState = false });
            Modules.Skills.CreateGenericSkillWithSkillFamily(sentry.body, SkillSlot.Primary, false);
            Modules.Skills.AddSkillsToFamily(sentry.body.GetComponent<SkillLocator>().primary.skillFamily, shootSkill);
            Content.AddCharacterBodyPrefab(sentry.body);

            sentry.master = PrefabAPI.InstantiateClone(LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterMasters/EngiTurretMaster"), "Helldivers" + name + "Master", true);
            sentry.master.GetComponent<CharacterMaster>().bodyPrefab = sentry.body;
            // The Engi drivers are removed immediately rather than deferred, so TuneTurretAI's
            // GetComponents sees only the two drivers added here.
            foreach (var existing in sentry.master.GetComponents<RoR2.CharacterAI.AISkillDriver>())
            {
                UnityEngine.Object.DestroyImmediate(existing);
            }
            // The shoot driver is added first so it is tried first. It needs the target in range
            // and in sight to be chosen, aim confirmation to fire, and a skill that is ready.
            sentry.shoot = sentry.master.AddComponent<RoR2.CharacterAI.AISkillDriver>();
            sentry.shoot.customName = "ShootAtTarget";
            sentry.shoot.movementType = RoR2.CharacterAI.AISkillDriver.MovementType.Stop;
            sentry.shoot.moveTargetType = RoR2.CharacterAI.AISkillDriver.TargetType.CurrentEnemy;
            sentry.shoot.activationRequiresAimConfirmation = true;
            sentry.shoot.activationRequiresTargetLoS = false;
            sentry.shoot.selectionRequiresTargetLoS = true;
            sentry.shoot.maxDistance = range;
            sentry.shoot.minDistance = 0f;
            sentry.shoot.requireSkillReady = true;
            sentry.shoot.skillSlot = SkillSlot.Primary;
            sentry.shoot.aimType = RoR2.CharacterAI.AISkillDriver.AimType.AtCurrentEnemy;
            sentry.shoot.ignoreNodeGraph = false;
            sentry.shoot.noRepeat = false;
            sentry.shoot.shouldSprint = false;
            sentry.shoot.driverUpdateTimerOverride = 1f;
            sentry.shoot.resetCurrentEnemyOnNextDriverSelection = true;
            // The idle driver has no distance limit and no skill, so it is chosen whenever the
            // shoot driver is not.
            sentry.idle = sentry.master.AddComponent<RoR2.CharacterAI.AISkillDriver>();
            sentry.idle.customName = "Idle";
            sentry.idle.movementType = RoR2.CharacterAI.AISkillDriver.MovementType.Stop;
            sentry.idle.moveTargetType = RoR2.CharacterAI.AISkillDriver.TargetType.NearestFriendlyInSkillRange;
            sentry.idle.activationRequiresAimConfirmation = false;
            sentry.idle.activationRequiresTargetLoS = false;
            sentry.idle.selectionRequiresTargetLoS = false;
            sentry.idle.maxDistance = float.PositiveInfinity;
            sentry.idle.minDistance = 0f;
            sentry.idle.requireSkillReady = false;
            sentry.idle.skillSlot = SkillSlot.None;
            sentry.idle.aimType = RoR2.CharacterAI.AISkillDriver.AimType.None;
            sentry.idle.noRepeat = false;
            sentry.idle.shouldSprint = false;
            sentry.idle.driverUpdateTimerOverride = -1f;
            sentry.idle.resetCurrentEnemyOnNextDriverSelection = true;
            // TuneTurretAI has to run after both drivers exist; later tweaks by callers edit these
            // same driver objects, so it does not need to run again.
            TuneTurretAI(sentry.master);
            Content.AddMasterPrefab(sentry.master);

            sentry.beacon = CreateBeacon("Helldivers" + name + "Beacon", type, 2.5f, 0f);
            Content.AddProjectilePrefab(sentry.beacon);
            return sentry;
        }

        private static void CreateMGTurretPrefabs()
        {
            // The range passed here becomes the shoot driver's maxDistance.
            Sentry sentry = BuildSentry("MGTurret", "MachineGunSentry", "matilda", "Armature/Root/Yaw/Pitch", typeof(ShootMGTurret), ShootMGTurret.range, StratagemType.MGTurret);
            // MG stats: 400 health plus 120 per level, 12 damage plus 2.4 per level, and 20 armor.
            sentry.Stats(400f, 120f, 12f, 2.4f, 20f);
            mgTurretBodyPrefab = sentry.body;
            mgTurretMasterPrefab = sentry.master;
            mgTurretBeaconPrefab = sentry.beacon;
        }

        private static void CreateMortarTurretPrefabs()
        {
            // The mortar shell is lobbed and explodes with the medium shell effect on contact with
            // an enemy or the world, within a 12 unit SweetSpot radius.
            mortarShellPrefab = Projectiles.New("HelldiversMortarShell", Projectiles.GrenadeGhost, Projectiles.Flight.Lobbed, 50f, 15f, 0.3f);
            ProjectileImpactExplosion mortar = mortarShellPrefab.AddComponent<ProjectileImpactExplosion>();
            mortar.explosionEffect = mediumShellExplosionVFXPrefab;
            mortar.blastRadius = 12f;
            mortar.blastDamageCoefficient = 1f;
            mortar.falloffModel = BlastAttack.FalloffModel.SweetSpot;
            mortar.destroyOnEnemy = true;
            mortar.destroyOnWorld = true;
            mortar.timerAfterImpact = false;
            mortar.lifetime = 15f;
            mortarShellPrefab.AddComponent<MortarShellFF>();
            Content.AddProjectilePrefab(mortarShellPrefab);

            Sentry sentry = BuildSentry("MortarTurret", "MortarSentry", "Morty", "Root/Yaw/Pitch", typeof(ShootMortarTurret), ShootMortarTurret.range, StratagemType.MortarTurret);
            sentry.Stats(330f, 100f, 14f, 2.8f, 10f);
            sentry.body.AddComponent<TargetVelocityTracker>();
            // Pitch is locked at zero both ways, so the mortar only yaws toward targets, turning
            // at 120 instead of the default 90.
            sentry.aim.maxPitchUp = 0f;
            sentry.aim.maxPitchDown = 0f;
            sentry.aim.turnSpeed = 120f;
            // The mortar fires without aim confirmation or line of sight, helped by xrayVision on
            // its AI. It keeps its current enemy between driver picks.
            sentry.shoot.activationRequiresAimConfirmation = false;
            sentry.shoot.selectionRequiresTargetLoS = false;
            // Targets closer than 8 units fail the shoot driver's range, so the idle driver takes
            // over.
            sentry.shoot.minDistance = 8f;
            sentry.shoot.driverUpdateTimerOverride = -1f;
            sentry.shoot.resetCurrentEnemyOnNextDriverSelection = false;
            sentry.master.GetComponent<RoR2.CharacterAI.BaseAI>().xrayVision = true;
            mortarTurretBodyPrefab = sentry.body;
            mortarTurretMasterPrefab = sentry.master;
            mortarTurretBeaconPrefab = sentry.beacon;
        }

        private static void CreateFlameTurretPrefabs()
        {
            Sentry sentry = BuildSentry("FlameTurret", "FlameSentry", "Burnice", "Root/Yaw/Pitch", typeof(ShootFlameTurret), FlameStream.range, StratagemType.FlameTurret);
            sentry.Stats(400f, 120f, 12f, 2.4f, 15f);
            // The flame turret sweeps while idle, and TurretAimSync gets the same
            // FlameStream.range that bounds the shoot driver.
            sentry.aim.idleSweepSpeed = 20f;
            sentry.body.AddComponent<TurretAimSync>().range = FlameStream.range;
            sentry.shoot.selectionRequiresTargetLoS = false;
            // The idle driver keeps aiming at the current enemy instead of nothing, so the nozzle
            // stays on target while the shoot driver is not chosen.
            sentry.idle.customName = "TrackWhileWaiting";
            sentry.idle.moveTargetType = RoR2.CharacterAI.AISkillDriver.TargetType.CurrentEnemy;
            sentry.idle.aimType = RoR2.CharacterAI.AISkillDriver.AimType.AtCurrentEnemy;
            flameTurretBodyPrefab = sentry.body;
            flameTurretMasterPrefab = sentry.master;
            flameTurretBeaconPrefab = sentry.beacon;
        }

        private static void CreateACTurretPrefabs()
        {
            // The AC turret shell uses the AC ghost and explodes on contact in a 9 unit radius. It
            // is the only shell here with Linear falloff; the others use SweetSpot.
            acTurretProjectilePrefab = Projectiles.New("HelldiversACTurretShell", shellGhostACPrefab, Projectiles.Flight.Straight, 200f, 5f, 0.3f);
            ProjectileImpactExplosion impact = acTurretProjectilePrefab.AddComponent<ProjectileImpactExplosion>();
            impact.explosionEffect = mediumShellExplosionVFXPrefab;
            impact.blastRadius = 9f;
            impact.blastDamageCoefficient = 1f;
            impact.falloffModel = BlastAttack.FalloffModel.Linear;
            impact.destroyOnEnemy = true;
            impact.destroyOnWorld = true;
            impact.timerAfterImpact = false;
            impact.lifetime = 5f;
            Content.AddProjectilePrefab(acTurretProjectilePrefab);

            Sentry sentry = BuildSentry("ACTurret", "AutocannonSentry", "Andy", "Root/Yaw/Pitch", typeof(ShootACTurret), ShootACTurret.range, StratagemType.ACTurret);
            sentry.Stats(530f, 160f, 14f, 2.8f, 20f);
            Transform model = sentry.body.GetComponent<ModelLocator>().modelTransform;
            // Find returns null if the model lacks Root/Yaw/Pitch/Barrel, and that null is what
            // BarrelRecoil.Install receives.
            BarrelRecoil.Install(model, model.Find("Root/Yaw/Pitch/Barrel"));
            acTurretBodyPrefab = sentry.body;
            acTurretMasterPrefab = sentry.master;
            acTurretBeaconPrefab = sentry.beacon;
        }

        private static void CreateRecoillessPrefabs()
        {
            // The recoilless rocket flies straight on the RR ghost and explodes with the large
            // shell effect across a 24 unit SweetSpot radius.
            recoillessProjectilePrefab = Projectiles.New("HelldiversRecoillessRocket", shellGhostRRPrefab, Projectiles.Flight.Straight, 150f, 10f, 0.3f);
            ProjectileImpactExplosion impact = recoillessProjectilePrefab.AddComponent<ProjectileImpactExplosion>();
            impact.explosionEffect = largeShellExplosionVFXPrefab;
            impact.blastRadius = 24f;
            impact.blastDamageCoefficient = 1f;
            impact.falloffModel = BlastAttack.FalloffModel.SweetSpot;
            impact.destroyOnEnemy = true;
            impact.destroyOnWorld = true;
            impact.timerAfterImpact = false;
            impact.lifetime = 10f;
            Content.AddProjectilePrefab(recoillessProjectilePrefab);

            // With rechargeStock at 0 and a 99999 second interval, this stock never refills by
            // itself; it starts full when assigned and drops by 1 per shot.
            recoillessSkillDef = Modules.Skills.CreateSkillDef(new SkillDefInfo
            {
                skillName = "HelldiversRecoillessRifle",
                skillNameToken = "CALDAREX_HELLDIVER_PRIMARY_RECOILLESS_NAME",
                skillDescriptionToken = "CALDAREX_HELLDIVER_PRIMARY_RECOILLESS_DESCRIPTION",
                skillIcon = assetBundle.LoadAsset<Sprite>("RecoillessRifle"),
                activationState = new SerializableEntityStateType(typeof(ShootRecoilless)),
                activationStateMachineName = "Weapon",
                interruptPriority = InterruptPriority.Any,
                baseMaxStock = HelldiversStaticValues.recoillessAmmo,
                stockToConsume = 1,
                requiredStock = 1,
                rechargeStock = 0,
                baseRechargeInterval = 99999f,
                beginSkillCooldownOnSkillEnd = false,
                resetCooldownTimerOnUse = false,
                fullRestockOnAssign = true,
                dontAllowPastMaxStocks = true,
                mustKeyPress = true,
                isCombatSkill = true,
                canceledFromSprinting = false,
                cancelSprintingOnActivation = true,
                forceSprintDuringState = false
            });
            // The -90 degree X rotation is applied first and the shared 55 degree Z tilt after it,
            // because the right-hand factor of a quaternion product acts first.
            recoillessPickupPrefab = CreatePowerWeaponPickupPrefab("HelldiversRecoillessPickup", "Recoiless", PowerWeaponType.Recoilless,
                PickupTilt * Quaternion.Euler(-90f, 0f, 0f));
            recoillessBeaconPrefab = CreateBeacon("HelldiversRecoillessBeacon", StratagemType.RecoillessRifle, 3f, 0f);
            Content.AddProjectilePrefab(recoillessBeaconPrefab);
        }

        /// <summary>
        /// Builds a networked pickup that shows one gun mesh from the survivor model as a static
        /// mesh. The prefab is left inactive and registered as a networked object.
        /// </summary>
        private static GameObject CreatePowerWeaponPickupPrefab(string prefabName, string gunName, PowerWeaponType weaponType,
            Quaternion tilt)
        {
            GameObject basePrefab = new GameObject(prefabName + "_Base");
            basePrefab.transform.localScale = Vector3.one * 1.2f;
            basePrefab.AddComponent<UnityEngine.Networking.NetworkIdentity>();
            // The trigger is set up on the temporary base, so the networked clone made from it
            // carries the same setup.
            PowerWeaponPickup.SetUpTrigger(basePrefab);

            // The gun is found by child name on the bundle's mdlHelldiver; a wrong name makes Find
            // return null and the chained GetComponent throws.
            SkinnedMeshRenderer source = assetBundle.LoadAsset<GameObject>("mdlHelldiver").transform
                .Find(gunName).GetComponent<SkinnedMeshRenderer>();
            GameObject display = new GameObject("WeaponDisplay");
            display.transform.SetParent(basePrefab.transform, false);
            display.transform.localRotation = tilt;
            // This offset centres the mesh bounds on the pickup's pivot. For example, a bounds
            // centre of (0,0,1) with no tilt gives a position of (0,0,-1), so the mesh's centre
            // lands at the origin.
            display.transform.localPosition = -(tilt * source.sharedMesh.bounds.center);
            display.AddComponent<MeshFilter>().sharedMesh = source.sharedMesh;
            // Unity's sharedMaterials getter returns a copy of the array, so swapping entries here
            // does not alter the source renderer.
            Material[] mats = source.sharedMaterials;
            for (int m = 0; m < mats.Length; m++)
            {
                mats[m] = Materials.ConvertDefaultShaderToHopoo(mats[m]);
            }
            display.AddComponent<MeshRenderer>().sharedMaterials = mats;

            // The networked clone replaces the temporary base, which is then destroyed
            // immediately.
            GameObject pickup = PrefabAPI.InstantiateClone(basePrefab, prefabName, true);
            UnityEngine.Object.DestroyImmediate(basePrefab);
            pickup.AddComponent<PowerWeaponPickup>().weaponType = weaponType;
            pickup.SetActive(false);
            Content.AddNetworkedObjectPrefab(pickup);
            return pickup;
        }

        private static void CreateAutocannonWeaponPrefabs()
        {
            autocannonProjectilePrefab = Projectiles.New("HelldiversAutocannonShell", shellGhostACPrefab, Projectiles.Flight.Straight, 200f, 10f, 0.3f);
            ProjectileImpactExplosion impact = autocannonProjectilePrefab.AddComponent<ProjectileImpactExplosion>();
            impact.explosionEffect = mediumShellExplosionVFXPrefab;
            impact.blastRadius = 9f;
            impact.blastDamageCoefficient = 1f;
            impact.falloffModel = BlastAttack.FalloffModel.SweetSpot;
            impact.destroyOnEnemy = true;
            impact.destroyOnWorld = true;
            impact.timerAfterImpact = false;
            impact.lifetime = 10f;
            Content.AddProjectilePrefab(autocannonProjectilePrefab);

            autocannonSkillDef = Modules.Skills.CreateSkillDef(new SkillDefInfo
            {
                skillName = "HelldiversAutocannonWeapon",
                skillNameToken = "CALDAREX_HELLDIVER_PRIMARY_AUTOCANNON_NAME",
                skillDescriptionToken = "CALDAREX_HELLDIVER_PRIMARY_AUTOCANNON_DESCRIPTION",
                skillIcon = assetBundle.LoadAsset<Sprite>("AutocannonWeapon"),
                activationState = new SerializableEntityStateType(typeof(ShootAutocannon)),
                activationStateMachineName = "Weapon",
                interruptPriority = InterruptPriority.Any,
                baseMaxStock = HelldiversStaticValues.autocannonAmmo,
                stockToConsume = 1,
                requiredStock = 1,
                rechargeStock = 0,
                baseRechargeInterval = 99999f,
                beginSkillCooldownOnSkillEnd = false,
                resetCooldownTimerOnUse = false,
                fullRestockOnAssign = true,
                dontAllowPastMaxStocks = true,
                mustKeyPress = true,
                isCombatSkill = true,
                canceledFromSprinting = false,
                cancelSprintingOnActivation = true,
                forceSprintDuringState = false
            });
            // The autocannon projectile matches the AC turret shell in radius and ghost but uses
            // SweetSpot falloff and a 10 second lifetime.
            autocannonPickupPrefab = CreatePowerWeaponPickupPrefab("HelldiversAutocannonPickup", "AutoCannon", PowerWeaponType.Autocannon, PickupTilt);
            autocannonBeaconPrefab = CreateBeacon("HelldiversAutocannonBeacon", StratagemType.AutocannonWeapon, 3f, 0f);
            Content.AddProjectilePrefab(autocannonBeaconPrefab);
        }

        private static void CreateLexingtonWeaponPrefabs()
        {
            // Stock handling matches the other two power weapons, but mustKeyPress is false, so
            // holding the key keeps firing.
            lexingtonSkillDef = Modules.Skills.CreateSkillDef(new SkillDefInfo
            {
                skillName = "HelldiversLexingtonWeapon",
                skillNameToken = "CALDAREX_HELLDIVER_PRIMARY_LEXINGTON_NAME",
                skillDescriptionToken = "CALDAREX_HELLDIVER_PRIMARY_LEXINGTON_DESCRIPTION",
                skillIcon = assetBundle.LoadAsset<Sprite>("LexingtonWeapon"),
                activationState = new SerializableEntityStateType(typeof(ShootLexington)),
                activationStateMachineName = "Weapon",
                interruptPriority = InterruptPriority.Any,
                baseMaxStock = HelldiversStaticValues.lexingtonAmmo,
                stockToConsume = 1,
                requiredStock = 1,
                rechargeStock = 0,
                baseRechargeInterval = 99999f,
                beginSkillCooldownOnSkillEnd = false,
                resetCooldownTimerOnUse = false,
                fullRestockOnAssign = true,
                dontAllowPastMaxStocks = true,
                mustKeyPress = false,
                isCombatSkill = true,
                canceledFromSprinting = false,
                cancelSprintingOnActivation = true,
                forceSprintDuringState = false
            });
            lexingtonPickupPrefab = CreatePowerWeaponPickupPrefab("HelldiversLexingtonPickup", "Lexington", PowerWeaponType.Lexington, PickupTilt);
            lexingtonBeaconPrefab = CreateBeacon("HelldiversLexingtonBeacon", StratagemType.LexingtonWeapon, 3f, 0f);
            Content.AddProjectilePrefab(lexingtonBeaconPrefab);
        }

        private static void CreateEMSFieldPrefab()
        {
            // The EMS field is an empty networked object; its only behaviour is the ward added
            // below.
            GameObject source = new GameObject("HelldiversEMSField_Base");
            source.AddComponent<UnityEngine.Networking.NetworkIdentity>();
            emsFieldPrefab = PrefabAPI.InstantiateClone(source, "HelldiversEMSField", true);
            UnityEngine.Object.DestroyImmediate(source);
            // A TeamFilter is added alongside the ward, which reads its team from it.
            emsFieldPrefab.AddComponent<TeamFilter>();
            BuffWard ward = AddWard(emsFieldPrefab, HelldiversBuffs.emsRootBuff, HelldiversStaticValues.orbitalEMSRadius, 0.7f);
            // The inverted filter sends the root buff to teams other than the field's own. The
            // ward expires after orbitalEMSDuration, ending the field.
            ward.invertTeamFilter = true;
            ward.expires = true;
            ward.expireDuration = HelldiversStaticValues.orbitalEMSDuration;
            Content.AddNetworkedObjectPrefab(emsFieldPrefab);
        }

        private static void CreateSupplyDropPrefabs()
        {
            // The bundle prefab is instantiated first so the scale, material and collider edits
            // below act on a scene copy, not the bundle asset.
            GameObject source = UnityEngine.Object.Instantiate(assetBundle.LoadAsset<GameObject>("assets/helldiverassets/helldiverbundle/props/supplypod.prefab"));
            Transform visual = source.transform.Find("Body");
            // Position and scale are multiplied together, so the body keeps its relative
            // placement; for example, an offset of (0,2,0) becomes (0,2.3,0).
            visual.localScale *= supplyPodScale;
            visual.localPosition *= supplyPodScale;
            foreach (Renderer r in source.GetComponentsInChildren<Renderer>(true))
            {
                Material[] mats = r.sharedMaterials;
                for (int m = 0; m < mats.Length; m++)
                {
                    if (mats[m] != null)
                    {
                        mats[m] = Materials.ConvertDefaultShaderToHopoo(mats[m]);
                    }
                }
                r.sharedMaterials = mats;
            }
            source.name = "HelldiversSupplyDropZone_Base";
            source.AddComponent<UnityEngine.Networking.NetworkIdentity>();
            // Every collider in the pod is removed, so the drop zone has no physical collision.
            foreach (Collider col in source.GetComponentsInChildren<Collider>(true))
            {
                UnityEngine.Object.DestroyImmediate(col);
            }

            supplyDropPrefab = PrefabAPI.InstantiateClone(source, "HelldiversSupplyDropZone", true);
            UnityEngine.Object.DestroyImmediate(source);
            supplyDropPrefab.AddComponent<TeamFilter>();
            // The supply buff ward is not inverted, so it buffs the zone's own team, and it
            // expires after supplyDropDuration. The heal ward uses the same radius and pulse
            // interval.
            BuffWard ward = AddWard(supplyDropPrefab, HelldiversBuffs.supplyDropBuff, HelldiversStaticValues.supplyDropRadius, 0.75f);
            ward.expires = true;
            ward.expireDuration = HelldiversStaticValues.supplyDropDuration;
            HealingWard heal = supplyDropPrefab.AddComponent<HealingWard>();
            heal.radius = HelldiversStaticValues.supplyDropRadius;
            heal.interval = 0.5f;
            heal.healFraction = HelldiversStaticValues.supplyDropHealFraction;
            AddRangeIndicatorSphere(supplyDropPrefab, HelldiversStaticValues.supplyDropRadius);
            // The prefab is stored inactive, so the added components do not run until an instance
            // is spawned.
            supplyDropPrefab.SetActive(false);

            Content.AddNetworkedObjectPrefab(supplyDropPrefab);
            supplyDropBeaconPrefab = CreateBeacon("HelldiversSupplyDropBeacon", StratagemType.SupplyDrop, 3f, 0f);
            Content.AddProjectilePrefab(supplyDropBeaconPrefab);

            // The SEAF beacon's strike delay is PelicanFlight.DropTime, so the two timings come
            // from one value.
            seafBeaconPrefab = CreateBeacon("HelldiversSEAFBeacon", StratagemType.SEAFReinforcements, PelicanFlight.DropTime, 0f);
            Content.AddProjectilePrefab(seafBeaconPrefab);
            pelicanPrefab = assetBundle.LoadAsset<GameObject>("PelicanDropship");
            PelicanFlight.PreparePrefab(pelicanPrefab);

            eaglePrefab = assetBundle.LoadAsset<GameObject>("EagleOne");
            EagleFlight.PreparePrefab(eaglePrefab);
            eagleBombPrefab = assetBundle.LoadAsset<GameObject>("EagleBomb");
            eagleFlaresPrefab = assetBundle.LoadAsset<GameObject>("EagleFlares");
        }

        private static void AddRangeIndicatorSphere(GameObject parent, float radius)
        {
            // The default indicator colour is a translucent green.
            AddRangeIndicatorSphere(parent, radius, new Color(0.25f, 0.85f, 0.35f, 0.25f));
        }

        private static void AddRangeIndicatorSphere(GameObject parent, float radius, Color zoneColor)
        {
            // Each call creates its own material copy, so the tint set here affects only this
            // indicator.
            Material indicatorMat = new Material(Addressables.LoadAssetAsync<Material>(GameAssetPathsBetter.RoR2_Base_WardOnLevel.matWarbannerSphereIndicator2_mat).WaitForCompletion());
            indicatorMat.SetColor("_TintColor", zoneColor);
            indicatorMat.SetColor("_Color", zoneColor);
            GameObject indicator = GameObject.CreatePrimitive(PrimitiveType.Sphere);
            indicator.name = "SupplyDropRangeIndicator";
            indicator.transform.SetParent(parent.transform, false);
            indicator.transform.localPosition = Vector3.zero;
            // Compensate for the parent's lossy scale so the rendered diameter matches the true
            // zone, whatever scale a clone happens to carry.
            Vector3 ls = parent.transform.lossyScale;
            // A Unity sphere primitive is 1 unit across, so the scale is 2 × radius divided by the
            // parent's lossy scale; radius 10 under a lossy scale of 2 gives a local scale of 10,
            // which is 20 in the world. The 0.001 floor prevents division by zero.
            indicator.transform.localScale = new Vector3(
                radius * 2f / Mathf.Max(ls.x, 0.001f),
                radius * 2f / Mathf.Max(ls.y, 0.001f),
                radius * 2f / Mathf.Max(ls.z, 0.001f));
            Collider collider = indicator.GetComponent<Collider>();
            if (collider != null)
            {
                // The primitive's collider is removed at once, so the indicator has no physical
                // collision.
                UnityEngine.Object.DestroyImmediate(collider);
            }
            MeshRenderer meshRenderer = indicator.GetComponent<MeshRenderer>();
            meshRenderer.material = indicatorMat;
            meshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            meshRenderer.receiveShadows = false;
        }

        private static void TintRelay(GameObject zoneBase)
        {
            // Every non-null material on every renderer is replaced by a copy. Only copies that
            // have _TintColor get recoloured; the rest are copied unchanged.
            foreach (Renderer r in zoneBase.GetComponentsInChildren<Renderer>(true))
            {
                Material[] sharedMats = r.sharedMaterials;
                for (int m = 0; m < sharedMats.Length; m++)
                {
                    if (sharedMats[m] == null)
                    {
                        continue;
                    }
                    Material mat = new Material(sharedMats[m]);
                    mat.name = sharedMats[m].name + "_Relay";
                    if (mat.HasProperty("_TintColor"))
                    {
                        // Keep the source's tint alpha/luminance; only the hue changes.
                        Color tint = mat.GetColor("_TintColor");
                        // Example: a tint of (0.1, 0.4, 0.2, 0.3) has a brightest channel of 0.4
                        // and becomes (0.4, 0.328, 0.06, 0.3). A fully black tint would give 0, so
                        // 1 is used instead.
                        float intensity = Mathf.Max(tint.r, Mathf.Max(tint.g, tint.b));
                        if (intensity <= 0f)
                        {
                            intensity = 1f;
                        }
                        mat.SetColor("_TintColor", new Color(RelayYellow.r * intensity, RelayYellow.g * intensity, RelayYellow.b * intensity, tint.a));
                    }
                    sharedMats[m] = mat;
                }
                r.sharedMaterials = sharedMats;
            }
        }

        private static void AddRelayModel(GameObject zoneBase)
        {
            // The shield relay mesh parts are pulled from a shared bundle model by child name.
            GameObject strategem = assetBundle.LoadAsset<GameObject>("assets/helldiverassets/helldiverbundle/props/strategem.fbx");

            GameObject model = new GameObject("RelayModel");
            model.transform.SetParent(zoneBase.transform, false);
            // The model's scale is divided by the zone's X scale, so its world size stays at
            // relayModelScale; for a zone scale of 1.8, the local scale is about 0.778. This reads
            // localScale, so the zone must already be scaled when this runs.
            float zoneScale = Mathf.Max(zoneBase.transform.localScale.x, 0.001f);
            model.transform.localScale = Vector3.one * (relayModelScale / zoneScale);

            foreach (string partName in new string[] { "ShieldRelay", "ShieldRelay_Prongs" })
            {
                // Missing parts are skipped without error, so a bundle lacking one part still
                // yields the other.
                Transform source = strategem.transform.Find(partName);
                if (source == null)
                {
                    continue;
                }
                GameObject part = UnityEngine.Object.Instantiate(source.gameObject, model.transform, false);
                part.name = partName;
                // Colliders are removed from the copied parts, so the model has no physical
                // collision.
                foreach (Collider col in part.GetComponentsInChildren<Collider>(true))
                {
                    UnityEngine.Object.DestroyImmediate(col);
                }
                foreach (Renderer r in part.GetComponentsInChildren<Renderer>(true))
                {
                    Material[] sharedMats = r.sharedMaterials;
                    for (int m = 0; m < sharedMats.Length; m++)
                    {
                        if (sharedMats[m] != null)
                        {
                            sharedMats[m] = Materials.ConvertDefaultShaderToHopoo(sharedMats[m]);
                        }
                    }
                    r.sharedMaterials = sharedMats;
                }
            }

        }

        /// <summary>
        /// Removes only the first component of type T on the object itself, not on children, and
        /// does nothing if none is present.
        /// </summary>
        private static void StripComponent<T>(GameObject go) where T : Component
        {
            T component = go.GetComponent<T>();
            if (component != null)
            {
                UnityEngine.Object.DestroyImmediate(component);
            }
        }

        private static void CreateShieldRelayPrefabs()
        {
            // The relay starts from a clone of the base game's Engi bubble shield.
            GameObject source = Addressables.LoadAssetAsync<GameObject>(GameAssetPathsBetter.RoR2_Base_Engi.EngiBubbleShield_prefab).WaitForCompletion();
            GameObject bubble = PrefabAPI.InstantiateClone(source, "HelldiversShieldRelayZone", true);
            // The bubble is scaled before AddRelayModel, which divides by this scale to keep the
            // relay model at its intended world size.
            bubble.transform.localScale = source.transform.localScale * 1.8f;
            TintRelay(bubble);
            AddRelayModel(bubble);
            Transform collision = bubble.transform.Find("Collision");
            if (collision != null)
            {
                // The bubble's Collision child is reset to identity rotation when one exists.
                collision.localRotation = Quaternion.identity;
            }
            // With these three projectile components gone, the bubble no longer behaves as a
            // projectile.
            StripComponent<ProjectileStickOnImpact>(bubble);
            StripComponent<ProjectileController>(bubble);
            StripComponent<ProjectileSimple>(bubble);
            // Both the initial and main states are ShieldRelayDeployed, replacing the bubble's own
            // states.
            EntityStateMachine bubbleStates = bubble.GetComponent<EntityStateMachine>();
            bubbleStates.initialStateType = new SerializableEntityStateType(typeof(ShieldRelayDeployed));
            bubbleStates.mainStateType = new SerializableEntityStateType(typeof(ShieldRelayDeployed));
            Rigidbody bubbleBody = bubble.GetComponent<Rigidbody>();
            if (bubbleBody != null)
            {
                // A kinematic rigidbody stays in place and is not pushed by physics.
                bubbleBody.isKinematic = true;
            }
            bubble.AddComponent<ShieldRelayController>();
            bubble.SetActive(false);
            shieldRelayPrefab = bubble;
            // The end effect is the base game's bubble shield end effect, loaded as is.
            shieldRelayEndEffect = Addressables.LoadAssetAsync<GameObject>(GameAssetPathsBetter.RoR2_Base_Engi.BubbleShieldEndEffect_prefab).WaitForCompletion();
            Content.AddNetworkedObjectPrefab(shieldRelayPrefab);
            shieldRelayBeaconPrefab = CreateBeacon("HelldiversShieldRelayBeacon", StratagemType.ShieldRelay, 3f, 0f);
            Content.AddProjectilePrefab(shieldRelayBeaconPrefab);
        }
        private static void CreateOrbitalLaserPrefabs()
        {
            // The orbital laser prefab is an empty networked object carrying only an
            // OrbitalLaserController; the beacon spawns its strike after a 3 second delay.
            GameObject source = new GameObject("HelldiversOrbitalLaser");
            source.AddComponent<UnityEngine.Networking.NetworkIdentity>();
            source.AddComponent<OrbitalLaserController>();
            orbitalLaserPrefab = PrefabAPI.InstantiateClone(source, "HelldiversOrbitalLaser", true);
            UnityEngine.Object.Destroy(source);
            orbitalLaserBeaconPrefab = CreateBeacon("HelldiversOrbitalLaserBeacon", StratagemType.OrbitalLaser, 3f, 0f);
            Content.AddProjectilePrefab(orbitalLaserBeaconPrefab);
        }
    }
}
