/*
 * Holds the Helldiver's tuning numbers as constants: damage coefficients, fire intervals, pellet
 * and round counts, stratagem cooldowns, durations, radii and score thresholds. Below them are
 * mutable static fields for the player's settings, which start at the defaults shown. The
 * constants stay fixed once the mod is built, so only the settings fields can differ at runtime.
 * BepInEx.Configuration supplies the KeyboardShortcut type used for the quick keys, and
 * StratagemSlots.Count from Components sets how many quick keys there are.
 */
using BepInEx.Configuration;
using HelldiversMod.Survivors.Helldiver.Components;

namespace HelldiversMod.Survivors.Helldiver {
    public static class HelldiversStaticValues {
        // Damage.
        public const float liberatorDamageCoefficient = 1.2f;
        public const float coyoteDamageCoefficient = 1.1f;
        public const float punisherDamageCoefficient = 0.8f;
        /// <summary>
        /// Nine pellets at 0.8 each come to 7.2 times damage per shot when every pellet hits.
        /// </summary>
        public const int punisherPelletCount = 9;
        public const float breakerDamageCoefficient = 0.55f;
        /// <summary>
        /// Eleven pellets at 0.55 each come to 6.05 times damage per shot when all land. That is
        /// below the Punisher's 7.2, but the Breaker fires at 0.2 where the Punisher fires at 0.6.
        /// </summary>
        public const int breakerPelletCount = 11;
        public const float dominatorDamageCoefficient = 3f;
        public const float diligenceCSDamageCoefficient = 4f;

        // Fire rate.
        public const float liberatorFireInterval = 0.09375f;
        /// <summary>
        /// An interval of 0.133 gives about 7.5 shots per second, against 0.6 for the Punisher,
        /// which is under 2 per second.
        /// </summary>
        public const float coyoteFireInterval = 0.133f;
        public const float punisherFireInterval = 0.6f;
        public const float breakerFireInterval = 0.2f;
        public const float dominatorFireInterval = 0.1f;
        public const float diligenceCSFireInterval = 0.1f;

        // The Breaker's spread and force.
        public const float breakerMinSpread = 1.5f;
        /// <summary>
        /// Together with breakerMinSpread, this bounds the Breaker's spread between 1.5 and 5.
        /// </summary>
        public const float breakerMaxSpread = 5f;
        public const float breakerForce = 150f;

        // Throwables.
        public const float fragGrenadeDamageCoefficient = 20f;
        public const float fragGrenadeFuse = 3f;

        // Stratagem damage.
        public const float orbitalPrecisionDamageCoefficient = 60f;
        public const float orbital120mmDamageCoefficient = 20f;
        /// <summary>
        /// Six salvos of three rounds make 18 rounds in total. With five gaps of 3.3 m, the salvos
        /// stretch over 16.5 m, and each salvo's three rounds span 2 × 0.75 = 1.5 m.
        /// </summary>
        public const int orbital120mmSalvoCount = 6;                   // Six salvos in the barrage
        public const int Orbital120mmRoundsPerSalvo = 3;              // Three rounds per salvo
        public const float Orbital120mmWithinSalvoSpacing = 0.75f;    // metres between rounds of one salvo
        public const float Orbital120mmSalvoSpacing = 3.3f;           // metres between salvos
        public const float orbitalGatlingDamageCoefficient = 5.5f;
        /// <summary>
        /// If each round waits one OrbitalGatlingFireInterval, the 120 rounds take 120 × 0.0835 ≈
        /// 10.0 s to fire.
        /// </summary>
        public const int orbitalGatlingRoundCount = 120;
        public const float OrbitalGatlingFireInterval = 0.0835f;
        public const float orbitalEMSRadius = 15f;
        public const float orbitalEMSDuration = 12f;
        public const float eagleAirstrikeDamageCoefficient = 30f;
        public const int eagleAirstrikeClusterCount = 3;
        public const float eagle500kgDamageCoefficient = 80f;
        public const float hellpodKineticDamageCoefficient = 60f;
        public const float eagle500kgBossShearFraction = 0.4f;
        public const float eagleStrafingDamageCoefficient = 3f;
        /// <summary>
        /// Fifty hits at 3 each give 150 times damage in total, spread along
        /// EagleStrafingLineLength.
        /// </summary>
        public const int eagleStrafingHitCount = 50;
        public const float EagleStrafingHitInterval = 0.008f;        // 0.4 s across all hits
        public const float EagleStrafingLineLength = 40f;             // metres
        public const float orbitalLaserDamageCoefficient = 4f;
        public const float orbitalLaserDuration = 20f;

        // Cooldowns.
        public const float orbitalPrecisionCooldown = 35f;
        public const float orbital120mmCooldown = 75f;
        public const float orbitalGatlingCooldown = 70f;
        public const float orbitalEMSCooldown = 60f;
        public const float orbitalLaserCooldown = 240f;
        public const float eagleAirstrikeCooldown = 90f;
        public const float eagle500kgCooldown = 210f;
        public const float eagleStrafingCooldown = 45f;
        public const float mgTurretCooldown = 120f;
        public const float acTurretCooldown = 150f;
        public const float mortarTurretCooldown = 180f;
        public const float flameTurretCooldown = 150f;
        public const float recoillessCooldown = 120f;
        public const float autocannonCalldownCooldown = 150f;
        public const float lexingtonCalldownCooldown = 120f;
        public const float supplyDropCooldown = 90f;
        public const float shieldRelayCooldown = 60f;
        /// <summary>
        /// At 300, this is the longest cooldown in this group, ahead of orbitalLaserCooldown at
        /// 240.
        /// </summary>
        public const float seafCooldown = 300f;
        public const float ammoPackStratagemRefundFraction = 0.05f;

        // The health fraction below which the pain lines play.
        public const float painVOHealthFraction = 0.30f;

        // Support weapons.
        public const float mgTurretDamageCoefficient = 0.7f;
        public const float mgTurretDuration = 120f;
        public const float acTurretDamageCoefficient = 4.5f;
        public const float acTurretDuration = 120f;
        public const float mortarTurretDamageCoefficient = 8f;
        public const float mortarTurretDuration = 120f;
        public const float flameTurretDamageCoefficient = 0.28f;
        public const float flameTurretDuration = 120f;
        public const float recoillessDamageCoefficient = 30f;
        public const int recoillessAmmo = 4;
        public const float autocannonDamageCoefficient = 6f;
        public const int autocannonAmmo = 20;
        public const float lexingtonDamageCoefficient = 3.3f;
        public const int lexingtonAmmo = 300;
        /// <summary>
        /// A full Lexington load of 300 rounds at 0.15 apart lasts 45 s of continuous fire.
        /// </summary>
        public const float lexingtonFireInterval = 0.15f;
        public const float saluteTeleporterBoost = 0.20f;
        public const int stratagemHeroCost = 1;
        /// <summary>
        /// The three score thresholds rise from white at 3000 through green at 6500 to red at 8200.
        /// </summary>
        public const int stratagemHeroWhiteScore = 3000;
        public const int stratagemHeroGreenScore = 6500;
        public const int stratagemHeroRedScore = 8200;
        public const float supplyDropRadius = 15f;
        public const float supplyDropDuration = 60f;
        /// <summary>
        /// As a fraction, 0.03 is 3 percent. The attack-speed bonus of 0.3 further down is likewise
        /// 30 percent.
        /// </summary>
        public const float supplyDropHealFraction = 0.03f;
        public const float supplyDropArmorBonus = 30f;
        public const float brainstalksStratagemSpeed = 3f;
        public const float lysateStratagemCooldown = 0.9f;
        public const float supplyDropAtkSpdBonus = 0.3f;
        public const float shieldRelayRadius = 12f;
        public const float shieldRelayDuration = 30f;

        // ---
        // Settings: values the player's config sets at runtime.
        // ---

        /// <summary>When true, damage from one player to another is disabled.</summary>
        public static bool friendlyFireDisabled = false;

        /// <summary>Whether the pod music plays.</summary>
        public static bool podMusicEnabled = true;

        /// <summary>The pod music volume, 0–100.</summary>
        public static float podMusicVolume = 100f;

        /// <summary>Low-health pain lines.</summary>
        public static bool voiceLinesEnabled = true;

        /// <summary>Whether the radio voice lines play.</summary>
        public static bool radioVoicesEnabled = true;

        /// <summary>The voice lines' volume, 0–100.</summary>
        public static float voiceVolume = 100f;

        /// <summary>The radio voices' volume, 0–100.</summary>
        public static float radioVolume = 100f;

        /// <summary>Whether the custom intro is shown.</summary>
        public static bool customIntroEnabled = true;

        /// <summary>How the stratagem dial is driven.</summary>
        public static DialInput dialInput = DialInput.QuickKeys;

        /// <summary>The four quick-select keys.</summary>
        public static KeyboardShortcut[] quickKeys = new KeyboardShortcut[StratagemSlots.Count];

        /// <summary>When true the dial shows every available code at once.</summary>
        public static bool dialShowCodesAlways = false;
    }
}
