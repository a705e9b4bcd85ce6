/*
 * Places display models on this character's rig for the keys held in
 * Modules.ItemDisplays.KeyAssets. The single override, SetItemDisplayRules, appends one rule group
 * per key to the list its caller hands in, and CreateDisplayRuleGroupWithRules builds each group
 * from the key's asset and one or more rules. Most rules come from CreateDisplayRuleByGuid, which
 * takes an asset string, an attachment point name and three Vector3 literals for position,
 * rotation and scale. Three groups also carry a limb mask rule from CreateLimbMaskDisplayRule. The
 * class holds no fields and every number is a fixed literal, so moving a model means editing its
 * vectors here.
 */
using HelldiversMod.Modules;
using HelldiversMod.Modules.Characters;
using RoR2;
using System.Collections.Generic;
using UnityEngine;

namespace HelldiversMod.Survivors.Helldiver
{
    /// <summary>
    /// Subclass of ItemDisplaysBase whose only member is the override below. It keeps no state of
    /// its own, so any setup or call order the base class needs is handled outside this type.
    /// </summary>
    public class HelldiversItemDisplays : ItemDisplaysBase
    {
        /// <summary>
        /// Only calls Add on the list and never reads, removes or clears it, so entries the caller
        /// put in beforehand stay in place ahead of these. Groups come in two runs, each sorted by
        /// key in character-code order: AlienHead through WardOnLevel, then BFG through
        /// VendingMachine. That is why TPHealingNova, with its capital P, comes before Talisman.
        /// Nothing checks for repeated keys, so a key added twice yields two groups rather than one
        /// replacing the other.
        /// </summary>
        protected override void SetItemDisplayRules(List<ItemDisplayRuleSet.KeyAssetRuleGroup> itemDisplayRules)
        {
            // One Chest rule with the same scale, 0.8674433, on all three axes. A uniform scale
            // keeps the model's proportions, so resizing it means changing the three equal
            // components together.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["AlienHead"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("da42c73aefb9b8c4696df6bed0f914ef", "Chest",
                 new Vector3(-0.2032755f,0.4167157f,-0.1571796f),
                 new Vector3(299.5806f,221.1252f,138.3813f),
                 new Vector3(0.8674433f,0.8674433f,0.8674433f)
            )
        ));
            // Anchored to the point named "Sholder.L", passed exactly as written. Changing the
            // spelling here changes which point is requested, so it has to stay the same as the
            // name on the rig.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["ArmorPlate"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("3f8c4b0912a23a848b1bb9d5725d9d87", "Sholder.L",
                 new Vector3(-0.07427693f,0.2866838f,0.04358256f),
                 new Vector3(339.4235f,227.8358f,122.2321f),
                 new Vector3(0.2533826f,0.2533826f,0.2533826f)
            )
        ));
            // Scale is not uniform: z is 0.1006933 against 0.08270499 on x and y, so the model is
            // about 1.22 times longer along its local z axis (0.1006933 / 0.08270499 ≈ 1.217).
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["ArmorReductionOnHit"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("c93109265e9ffd34fa0f19dc1328e861", "Chest",
                 new Vector3(-0.2781479f,-0.200216f,-0.02660571f),
                 new Vector3(60.00571f,218.9093f,342.0666f),
                 new Vector3(0.08270499f,0.08270499f,0.1006933f)
            )
        ));
            // x scale 0.1839517 against 0.1709742 on y and z widens the model by about 7.6 percent
            // along x (0.1839517 / 0.1709742 ≈ 1.076).
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["AttackSpeedAndMoveSpeed"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("928ee95e341817044a4a8f040b57b565", "Chest",
                 new Vector3(-0.170234f,-0.1021938f,0.1666767f),
                 new Vector3(11.9225f,184.079f,353.7142f),
                 new Vector3(0.1839517f,0.1709742f,0.1709742f)
            )
        ));
            // Head rule with three different scale components (0.427, 0.414, 0.508), so the model
            // is stretched most along local z. Rotation y of 319.6254 is the same turn as -40.37
            // degrees.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["AttackSpeedOnCrit"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("82a5d5a190deaa54899a7651e0a7da14", "Head",
                 new Vector3(-0.007324999f,0.05990288f,-0.1119971f),
                 new Vector3(273.2133f,319.6254f,39.67822f),
                 new Vector3(0.4270414f,0.4139109f,0.508039f)
            )
        ));
            // Small uniform scale of 0.09948. Rotation y of 314.3889 equals -45.61 degrees, since
            // Euler angles wrap every 360.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["AutoCastEquipment"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("ebae0979124be0d4a96e9dd0f0030c90", "Chest",
                 new Vector3(-0.01555961f,-0.1102461f,-0.05164123f),
                 new Vector3(29.84877f,314.3889f,16.36795f),
                 new Vector3(0.09948f,0.09948f,0.09948f)
            )
        ));
            // Scale (0.584, 0.701, 0.479) differs on every axis. y is the largest, about 1.46
            // times z, so the model is elongated along its local y.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["Bandolier"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("65b6fdf5e5a80214f8ac26bfcc6f881d", "Chest",
                 new Vector3(-0.0578841f,0.0604347f,0.02955785f),
                 new Vector3(336.2888f,114.4051f,49.81416f),
                 new Vector3(0.5837183f,0.7013148f,0.4791057f)
            )
        ));
            // x and z share 0.4192861 while y is 0.3983559, about 5 percent flatter on y. Rotation
            // z of 343.8707 is -16.13 degrees.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["BarrierOnKill"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("d007adf407547ce47a93856793e8de5a", "Chest",
                 new Vector3(0.08515386f,0.1686897f,0.1476986f),
                 new Vector3(61.31825f,5.253112f,343.8707f),
                 new Vector3(0.4192861f,0.3983559f,0.4192861f)
            )
        ));
            // Anchored to "Arm_2.L". The z scale of 0.08625595 is about 79 percent of the
            // 0.1092389 used on x and y, so the model is thinner along its local z.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["BarrierOnOverHeal"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("5cde779e1f3abb94692a3dde2b98c92b", "Arm_2.L",
                 new Vector3(0.03202973f,0.1683349f,0.06931372f),
                 new Vector3(277.4363f,240.4838f,165.5401f),
                 new Vector3(0.1092389f,0.1092389f,0.08625595f)
            )
        ));
            // Chest rule at (0.1217555, -0.1812701, 0.004877415). Its near twin under BearVoid is
            // kept as a separate literal, so moving this one does not move that one.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["Bear"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("6e0255092b67b1e4195c9979e6d8c6de", "Chest",
                 new Vector3(0.1217555f,-0.1812701f,0.004877415f),
                 new Vector3(20.42483f,99.60466f,348.5817f),
                 new Vector3(0.1821634f,0.1821634f,0.1821634f)
            )
        ));
            // Position sits within about 0.004 of Bear's on each axis (0.1184 vs 0.1218 on x,
            // -0.1849 vs -0.1813 on y). Scale is 0.1561458 against Bear's 0.1821634, about 86
            // percent as large.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["BearVoid"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("fd8c698e85d2b95408e792ab4ac1638b", "Chest",
                 new Vector3(0.1184314f,-0.1848504f,0.004314121f),
                 new Vector3(23.60097f,112.6841f,353.3015f),
                 new Vector3(0.1561458f,0.1561458f,0.1561458f)
            )
        ));
            // Position and scale are written to five decimals (0.07769, -0.06462, 0.03003, scale
            // 0.09319), unlike the seven-digit literals around it. Either form is just a float.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["BeetleGland"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("1d41b230abefc7e4cb9701cfba876e29", "Chest",
                 new Vector3(0.07769f,-0.06462f,0.03003f),
                 new Vector3(16.9375f,118.5468f,354.2545f),
                 new Vector3(0.09319f,0.09319f,0.09319f)
            )
        ));
            // Scale y of 0.08460385 against 0.06179162 on x and z makes the model about 1.37 times
            // taller. Rotation x is almost zero at 0.1074 degrees.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["Behemoth"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("9b5b06503e9cfdf4b9e29649b8f3947b", "Chest",
                 new Vector3(0.2528807f,-0.0642512f,-0.1581121f),
                 new Vector3(0.1074336f,268.0351f,181.5651f),
                 new Vector3(0.06179162f,0.08460385f,0.06179162f)
            )
        ));
            // Anchored to "Leg_2.R" rather than the chest. Scale z of 0.2609516 is about 1.35
            // times the x and y value of 0.1935289.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["BleedOnHit"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("3e91ad7833522204fbe88308326ddff6", "Leg_2.R",
                 new Vector3(0.00870554f,0.216523f,0.1180965f),
                 new Vector3(281.1773f,237.3063f,289.6887f),
                 new Vector3(0.1935289f,0.1935289f,0.2609516f)
            )
        ));
            // Anchored to "Leg_1.L" with a uniform scale of 0.06758633. Rotation y of 358.7774 is
            // only 1.22 degrees short of a full turn.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["BleedOnHitAndExplode"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("fab76e6d0f3d59f419c2a646e11c7285", "Leg_1.L",
                 new Vector3(-0.04003186f,0.1355513f,0.1360159f),
                 new Vector3(67.3832f,358.7774f,22.48477f),
                 new Vector3(0.06758633f,0.06758633f,0.06758633f)
            )
        ));
            // Anchored to "Arm_2.R", while BleedOnHit uses "Leg_2.R". Related keys each pick their
            // own anchor, and nothing here ties them together.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["BleedOnHitVoid"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("b4558bdb2c441e046a652a108ef3e522", "Arm_2.R",
                 new Vector3(-0.05029675f,0.1881884f,0.07328135f),
                 new Vector3(319.7605f,312.14f,358.3924f),
                 new Vector3(0.1244011f,0.1532882f,0.1639227f)
            )
        ));
            // Chest rule with a uniform scale of 0.05262531. Rotation (339.66, 234.28, 354.96) is
            // the same orientation as (-20.34, -125.72, -5.04).
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["BonusGoldPackOnKill"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("5932001bb0440584ba2ea23402c6c69c", "Chest",
                 new Vector3(-0.21056f,-0.144063f,-0.05016386f),
                 new Vector3(339.6624f,234.2786f,354.9623f),
                 new Vector3(0.05262531f,0.05262531f,0.05262531f)
            )
        ));
            // Uniform scale of 0.398932 on Chest. Positive x and y place it at (0.1397, 0.2802),
            // on the opposite x side from AlienHead's -0.2033.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["BossDamageBonus"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("a848fe91f7b09934cb886bb77bb06b2c", "Chest",
                 new Vector3(0.1397142f,0.2802402f,0.05716008f),
                 new Vector3(325.7403f,263.3805f,132.3603f),
                 new Vector3(0.398932f,0.398932f,0.398932f)
            )
        ));
            // Anchored to "Sholder.R". x scale of 0.2297393 against 0.1505805 on y and z makes it
            // about 1.53 times longer along local x.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["BounceNearby"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("f12ce51e3e117b94680cd0c3d3700501", "Sholder.R",
                 new Vector3(-0.05605476f,0.1469025f,0.1166595f),
                 new Vector3(4.497123f,349.0247f,277.5484f),
                 new Vector3(0.2297393f,0.1505805f,0.1505805f)
            )
        ));
            // Chest rule with a uniform scale of 0.6412424. The ChainLightningVoid entry below has
            // a nearby position and rotation y, written as its own literals.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["ChainLightning"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("d4dcd8b35592cdd4f955e222e4226ac5", "Chest",
                 new Vector3(0.04875837f,0.01417373f,-0.196114f),
                 new Vector3(8.790391f,151.4943f,165.6155f),
                 new Vector3(0.6412424f,0.6412424f,0.6412424f)
            )
        ));
            // Position differs from ChainLightning by under 0.04 on each axis and rotation y
            // nearly matches (151.32 vs 151.49). Scale is 0.5700055 against 0.6412424, about 89
            // percent as large.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["ChainLightningVoid"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("004605d7575090741b232c19542ec9d1", "Chest",
                 new Vector3(0.08641311f,-0.01380549f,-0.1771193f),
                 new Vector3(9.07764f,151.3217f,143.4895f),
                 new Vector3(0.5700055f,0.5700055f,0.5700055f)
            )
        ));
            // Uniform scale 0.1966551 at (-0.109, 0.143, 0.168) on Chest. CloverVoid uses a close
            // position but a different rotation.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["Clover"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("aa827b69d20238f42962d0d754fd23de", "Chest",
                 new Vector3(-0.1092387f,0.1430398f,0.168131f),
                 new Vector3(39.28777f,23.60344f,2.114429f),
                 new Vector3(0.1966551f,0.1966551f,0.1966551f)
            )
        ));
            // Position is within about 0.011 of Clover's on each axis, but rotation x is 63.63
            // against Clover's 39.29, and scale is 0.3193258, about 1.62 times Clover's 0.1966551.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["CloverVoid"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("4b01bfc247a812a499e5635ed753f952", "Chest",
                 new Vector3(-0.1059287f,0.1483515f,0.1784498f),
                 new Vector3(63.63107f,20.66304f,36.52964f),
                 new Vector3(0.3193258f,0.3193258f,0.3193258f)
            )
        ));
            // Anchored to "Arm_1.R". Rotation (75.74, 173.02, 158.50) uses no wrapped angles, and
            // scale is uniform at 0.08892071.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["CooldownOnCrit"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("db34ddc408ae10d40a6f9b001837679a", "Arm_1.R",
                 new Vector3(0.04871498f,0.02730185f,-0.1380137f),
                 new Vector3(75.73769f,173.0228f,158.5018f),
                 new Vector3(0.08892071f,0.08892071f,0.08892071f)
            )
        ));
            // Head rule whose scale components differ slightly (0.0602, 0.0552, 0.0553). Rotation
            // z of 274.0775 is the same as -85.92 degrees.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["CritDamage"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("4b352d6348322de45bd979dddc9667b0", "Head",
                 new Vector3(0.08223961f,-0.007625788f,-0.129026f),
                 new Vector3(11.63552f,3.054672f,274.0775f),
                 new Vector3(0.06021105f,0.05517985f,0.05533256f)
            )
        ));
            // Head rule sitting forward of the pivot at z -0.08616998. Rotation z of 186.6226
            // turns the model roughly half a turn about its local z.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["CritGlasses"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("8d521eec533d0d247b4b91d3fb0e3899", "Head",
                 new Vector3(-0.001459472f,0.09402984f,-0.08616998f),
                 new Vector3(283.3932f,355.3192f,186.6226f),
                 new Vector3(0.1690459f,0.1949049f,0.1832336f)
            )
        ));
            // Head rule close to CritGlasses' position (z -0.0729 vs -0.0862), with its own
            // rotation and scale. Each key's vectors stand alone.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["CritGlassesVoid"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("5a4196c3380b45e409ff79d4171bb6cc", "Head",
                 new Vector3(0.0009271762f,0.1188373f,-0.07288244f),
                 new Vector3(274.3206f,48.59703f,312.8302f),
                 new Vector3(0.1431689f,0.1594255f,0.137012f)
            )
        ));
            // Chest rule at x -0.2824444. Rotation z of 342.157 is -17.84 degrees, and scale is
            // uniform at 0.1888015.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["Crowbar"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("ea60d9d36f847c041b5f56e6b730c39e", "Chest",
                 new Vector3(-0.2824444f,-0.1283606f,0.002166562f),
                 new Vector3(17.54314f,4.7466f,342.157f),
                 new Vector3(0.1888015f,0.1888015f,0.1888015f)
            )
        ));
            // Uniform scale of 0.6412011, within 0.00005 of ChainLightning's 0.6412424. The two
            // are separate literals and change independently.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["Dagger"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("845aa38562b22b8489056e900ab1fe52", "Chest",
                 new Vector3(0.08987375f,0.253884f,-0.02001153f),
                 new Vector3(358.8328f,6.089611f,23.03643f),
                 new Vector3(0.6412011f,0.6412011f,0.6412011f)
            )
        ));
            // Head rule with a small uniform scale of 0.01442437. Rotation x of 356.3744 is -3.63
            // degrees.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["DeathMark"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("69d7a4489f448c948bc5f9d9f53688b5", "Head",
                 new Vector3(-0.08914056f,-0.03312656f,-0.1192431f),
                 new Vector3(356.3744f,183.238f,95.36871f),
                 new Vector3(0.01442437f,0.01442437f,0.01442437f)
            )
        ));
            // Anchored to "HandR", with each position component under 0.009 from zero, so the
            // model sits almost on the hand point's own origin.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["ElementalRingVoid"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("39d2b67f6797c6843b67f1b6f6268df8", "HandR",
                 new Vector3(-0.00351f,-0.00889f,0.00316f),
                 new Vector3(284.4141f,189.8388f,31.59212f),
                 new Vector3(0.237487f,0.237487f,0.237487f)
            )
        ));
            // Holds three rules: two Head placements with different asset strings and a limb mask
            // rule for LimbFlags.Head. The second placement has zero rotation. The group keeps all
            // three, so removing one rule leaves the others in effect.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["EmpowerAlways"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("abd9f546003fedf42bb3000802cd2531", "Head",
                 new Vector3(-0.03392954f,-0.06320176f,0.08381394f),
                 new Vector3(301.808f,9.620574f,353.8561f),
                 new Vector3(1.105053f,1.105053f,1.294069f)
            ),
            Modules.ItemDisplays.CreateDisplayRuleByGuid("40a96b080a26b524cb56c25a42bca1d2", "Head",
                 new Vector3(-0.007757696f,-0.02287277f,-0.0690157f),
                 new Vector3(0f,0f,0f),
                 new Vector3(0.9683295f,1.079457f,0.9473846f)
            ),
            Modules.ItemDisplays.CreateLimbMaskDisplayRule(LimbFlags.Head)
        ));
            // Chest rule with a uniform scale of 0.2944423. Rotation y of 342.178 is -17.82
            // degrees.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["EnergizedOnEquipmentUse"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("dbab30384f9ac344b8e10c02630ed061", "Chest",
                 new Vector3(-0.1738969f,-0.03221584f,0.1524063f),
                 new Vector3(348.3975f,342.178f,40.19546f),
                 new Vector3(0.2944423f,0.2944423f,0.2944423f)
            )
        ));
            // Chest rule at (-0.0631, -0.1306, 0.2063) with a uniform scale of 0.1010692.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["EquipmentMagazine"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("f41323d11d3c0254d898f62043444404", "Chest",
                 new Vector3(-0.06313029f,-0.1306311f,0.2062702f),
                 new Vector3(287.4114f,133.7696f,216.445f),
                 new Vector3(0.1010692f,0.1010692f,0.1010692f)
            )
        ));
            // Position is within 0.007 of EquipmentMagazine's, but rotation (351.60, 356.69,
            // 347.37) differs widely from that entry's (287.41, 133.77, 216.45). The two keys
            // share a spot but not an orientation.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["EquipmentMagazineVoid"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("800da176d4ded1c418b143bbd6200494", "Chest",
                 new Vector3(-0.06243269f,-0.1244184f,0.2064808f),
                 new Vector3(351.5952f,356.6861f,347.3679f),
                 new Vector3(0.103668f,0.103668f,0.103668f)
            )
        ));
            // Small uniform scale of 0.04258623 on Chest. Rotation x of 72.03806 tilts the model
            // steeply about its local x.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["ExecuteLowHealthElite"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("a4ef2b71233ef294791f14b711da955d", "Chest",
                 new Vector3(-0.05225125f,-0.06252535f,0.01521543f),
                 new Vector3(72.03806f,249.2771f,347.6668f),
                 new Vector3(0.04258623f,0.04258623f,0.04258623f)
            )
        ));
            // Rotation (354.19, 359.61, 358.61) is within 6 degrees of zero on every axis, so the
            // model is almost unrotated. Scale is 0.03391223.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["ExplodeOnDeath"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("289b9929daf575a4e8c27522ee284e6d", "Chest",
                 new Vector3(-0.08162043f,-0.1108454f,0.2174543f),
                 new Vector3(354.1932f,359.6087f,358.6123f),
                 new Vector3(0.03391223f,0.03391223f,0.03391223f)
            )
        ));
            // Zero rotation at (-0.0850, -0.0995, 0.1975), a little offset from ExplodeOnDeath's
            // position. Scale is 0.03095813.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["ExplodeOnDeathVoid"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("8b738ef988c15324198a40c3d50d3f61", "Chest",
                 new Vector3(-0.08495715f,-0.0994946f,0.1974716f),
                 new Vector3(0f,0f,0f),
                 new Vector3(0.03095813f,0.03095813f,0.03095813f)
            )
        ));
            // Chest rule at (0.1813, 0.3224, -0.0276). Rotation (323.50, 5.80, 334.58) is (-36.50,
            // 5.80, -25.42) in signed form.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["ExtraLife"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("e24f4f7b75a9dbf41bcf5322fd832a74", "Chest",
                 new Vector3(0.1812785f,0.3224482f,-0.0275558f),
                 new Vector3(323.502f,5.796684f,334.5843f),
                 new Vector3(0.168122f,0.168122f,0.168122f)
            )
        ));
            // Near ExtraLife's position, lower by about 0.06 on y (0.2615 vs 0.3224). Scale
            // 0.1755848 is close to ExtraLife's 0.168122.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["ExtraLifeVoid"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("091136c81bff94e4698351c305544243", "Chest",
                 new Vector3(0.1584996f,0.2614623f,-0.0140215f),
                 new Vector3(307.1262f,24.86336f,327.532f),
                 new Vector3(0.1755848f,0.1755848f,0.1755848f)
            )
        ));
            // The same asset string appears twice, once on "Boot.R" and once on "Boot.L", giving
            // one model per boot at the same scale of 0.2680708. The Boot.L position is
            // essentially zero on x and y (about 2e-7 and 3.6e-7) with 0.0096 on z.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["FallBoots"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("4a0229dfe23fb664ea4cfb51c4b53a72", "Boot.R",
                 new Vector3(0.01471588f,0.007957017f,0.0131173f),
                 new Vector3(355.8097f,8.909448f,34.29225f),
                 new Vector3(0.2680708f,0.2680708f,0.2680708f)
            ),
            Modules.ItemDisplays.CreateDisplayRuleByGuid("4a0229dfe23fb664ea4cfb51c4b53a72", "Boot.L",
                 new Vector3(1.981E-07f,3.647E-07f,0.009638368f),
                 new Vector3(0.002694515f,-0.0006754887f,330.7971f),
                 new Vector3(0.2680708f,0.2680708f,0.2680708f)
            )
        ));
            // Uniform scale of 0.01368091 at (0.046, 0.252, -0.150). Rotation (285.73, 11.33,
            // 303.73) is (-74.27, 11.33, -56.27) in signed form.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["Feather"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("591e168319d4b604497f8ae43b14a30b", "Chest",
                 new Vector3(0.04609198f,0.2517074f,-0.150499f),
                 new Vector3(285.7272f,11.32858f,303.7291f),
                 new Vector3(0.01368091f,0.01368091f,0.01368091f)
            )
        ));
            // Anchored to "HandR" like ElementalRingVoid. The two positions differ by under 0.0006
            // per axis (for example x -0.00297 vs -0.00351), so the models sit almost at the same
            // point.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["FireRing"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("06ffb70dd6fad304a99f628341e3f541", "HandR",
                 new Vector3(-0.00297f,-0.00904f,0.0028f),
                 new Vector3(284.68f,190.8466f,142.5959f),
                 new Vector3(0.2416648f,0.2416648f,0.2416648f)
            )
        ));
            // Chest rule at z 0.2571688 with a uniform scale of 0.07074352. Rotation z of 167.7092
            // flips the model nearly upside down about its local z.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["FireballsOnHit"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("e7a42090ea02cbf4bb41c3ed7b2abb7d", "Chest",
                 new Vector3(-0.1472393f,-0.2106278f,0.2571688f),
                 new Vector3(320.881f,337.8244f,167.7092f),
                 new Vector3(0.07074352f,0.07074352f,0.07074352f)
            )
        ));
            // Chest rule high on y at 0.3719449. Rotation (280.52, 144.61, 203.86) and a uniform
            // scale of 0.21279.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["Firework"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("fe7079b6a2c43984fb46afed6c85d504", "Chest",
                 new Vector3(0.01438054f,0.3719449f,-0.1558182f),
                 new Vector3(280.5201f,144.6108f,203.8554f),
                 new Vector3(0.21279f,0.21279f,0.21279f)
            )
        ));
            // All three scale components are -0.00062. Negating all three axes mirrors the model
            // through its pivot, at 0.00062 of its size. Rotation is zero.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["FlatHealth"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("e797f69db5604d54f945074504223268", "Chest",
                 new Vector3(0.00643f,-0.04693f,0.03675f),
                 new Vector3(0f,0f,0f),
                 new Vector3(-0.00062f,-0.00062f,-0.00062f)
            )
        ));
            // Position x -0.69 and z -0.56 put the model well away from the Chest point compared
            // with most entries here, which stay within about 0.4. Rotation is zero.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["FocusConvergence"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("f3632eb339994934eb64f538be0b23d6", "Chest",
                 new Vector3(-0.6901826f,0.1006051f,-0.5593075f),
                 new Vector3(0f,0f,0f),
                 new Vector3(0.13303f,0.13303f,0.13303f)
            )
        ));
            // Anchored to "Arm_1.L". y scale 0.2811248 against 0.4057474 on x and z flattens the
            // model to about 69 percent along local y.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["FragileDamageBonus"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("c34edfdc18586c6438357334e2b4eb4e", "Arm_1.L",
                 new Vector3(0.06106196f,0.2404783f,0.02822148f),
                 new Vector3(330.0359f,99.36589f,148.7706f),
                 new Vector3(0.4057474f,0.2811248f,0.4057474f)
            )
        ));
            // Zero rotation and a uniform scale of 0.04958, placed close to the Chest point at
            // (-0.0218, 0.0155, 0.0346).
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["FreeChest"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("8abb17da3ebaf6840a96b78e09e11942", "Chest",
                 new Vector3(-0.02182504f,0.0154761f,0.03460433f),
                 new Vector3(0f,0f,0f),
                 new Vector3(0.04958f,0.04958f,0.04958f)
            )
        ));
            // Head rule with a uniform scale of 0.4282088. Rotation z of 316.2371 is -43.76
            // degrees.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["GhostOnKill"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("763228a0c9a281f42b4c50627a401ef4", "Head",
                 new Vector3(0.0002661049f,0.07163072f,-0.06948423f),
                 new Vector3(282.6954f,38.68031f,316.2371f),
                 new Vector3(0.4282088f,0.4282088f,0.4282088f)
            )
        ));
            // Head rule at z -0.1264481 with a uniform scale of 0.7552937. Rotation y of 356.594
            // is -3.41 degrees.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["GoldOnHit"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("f3016cb4afbff2b4a8ee2abc2eeb299a", "Head",
                 new Vector3(0.002483744f,-0.01881124f,-0.1264481f),
                 new Vector3(277.6152f,356.594f,1.702409f),
                 new Vector3(0.7552937f,0.7552937f,0.7552937f)
            )
        ));
            // Position and rotation are both zero, so the model sits on the Chest point's own
            // origin and axes, at a uniform scale of 0.00549.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["GoldOnHurt"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("7eccc7dd3defa3b45b7eaf612f04a1b0", "Chest",
                 new Vector3(0f,0f,0f),
                 new Vector3(0f,0f,0f),
                 new Vector3(0.00549f,0.00549f,0.00549f)
            )
        ));
            // Anchored to "Sholder.R" with a uniform scale of 0.5300198. Rotation (305.97, 264.86,
            // 302.25) is (-54.03, -95.14, -57.75) signed.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["HalfAttackSpeedHalfCooldowns"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("091ce8f3c64d54345bd9379737b544f7", "Sholder.R",
                 new Vector3(0.09650962f,0.3175159f,0.04392339f),
                 new Vector3(305.967f,264.8601f,302.2509f),
                 new Vector3(0.5300198f,0.5300198f,0.5300198f)
            )
        ));
            // Anchored to "Arm_1.L" with a uniform scale of 0.498108. Rotation x is small at 2.31
            // degrees.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["HalfSpeedDoubleHealth"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("f0460a8ebf419cd409cb4c1650754e0b", "Arm_1.L",
                 new Vector3(-0.05095667f,0.06097151f,-0.1505847f),
                 new Vector3(2.311907f,94.67182f,224.1491f),
                 new Vector3(0.498108f,0.498108f,0.498108f)
            )
        ));
            // Scale (0.24562, 0.0733, 0.03594) is strongly non-uniform: x is about 6.8 times z, so
            // the model is drawn long and thin along its local x. Rotation is zero.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["HeadHunter"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("5f6fe1888e982094a840a4adf989bddc", "Chest",
                 new Vector3(-0.00483f,-0.0918f,0.05502f),
                 new Vector3(0f,0f,0f),
                 new Vector3(0.24562f,0.0733f,0.03594f)
            )
        ));
            // Chest rule at (-0.0759, -0.0311, -0.2070) with a uniform scale of 0.2683962.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["HealOnCrit"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("5781d2d96aa96784496a5b7b8927a5a6", "Chest",
                 new Vector3(-0.07589559f,-0.03109398f,-0.2070339f),
                 new Vector3(285.668f,265.4639f,95.24934f),
                 new Vector3(0.2683962f,0.2683962f,0.2683962f)
            )
        ));
            // Head rule at z -0.1836343 with a uniform scale of 0.04805731. Rotation z of 265.2197
            // is -94.78 degrees.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["HealWhileSafe"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("ded38748d157e51469c6cb11a4d89b90", "Head",
                 new Vector3(0.01515417f,0.001985416f,-0.1836343f),
                 new Vector3(280.0713f,93.68016f,265.2197f),
                 new Vector3(0.04805731f,0.04805731f,0.04805731f)
            )
        ));
            // Tiny uniform scale of 0.0089 at (-0.06825, -0.05429, 0.07293). Rotation (340.11,
            // 359.20, 355.11) stays within 20 degrees of zero on every axis.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["HealingPotion"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("af271a99bbca48f48adf8165031d156b", "Chest",
                 new Vector3(-0.06825f,-0.05429f,0.07293f),
                 new Vector3(340.1052f,359.2001f,355.1102f),
                 new Vector3(0.0089f,0.0089f,0.0089f)
            )
        ));
            // Anchored to "Leg_2.R", with a second rule: a limb mask for LimbFlags.RightCalf. That
            // is a different kind of rule from the placement, kept in the same group.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["Hoof"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("a8defad751a9331469ef39d23fdea79c", "Leg_2.R",
                 new Vector3(0.09857848f,0.3062017f,0.002990741f),
                 new Vector3(70.1533f,282.4312f,358.2258f),
                 new Vector3(0.1160069f,0.1387221f,0.08571735f)
            ),
            Modules.ItemDisplays.CreateLimbMaskDisplayRule(LimbFlags.RightCalf)
        ));
            // Anchored to "HandL" at zero position, the left-hand counterpart of FireRing on
            // "HandR". Rotations differ, (80.09, 20.57, 91.09) here against (284.68, 190.85,
            // 142.60) there.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["IceRing"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("eab0ea32e9ee452449f90f25b841f671", "HandL",
                 new Vector3(0f,0f,0f),
                 new Vector3(80.08652f,20.57345f,91.0941f),
                 new Vector3(0.236756f,0.236756f,0.236756f)
            )
        ));
            // Unit scale of 1 on every axis with x offset 0.9495425, the largest positive x on
            // Chest in this list.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["Icicle"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("e74460549d0aff9498493d1e61cb56ab", "Chest",
                 new Vector3(0.9495425f,-0.0972066f,-0.07166423f),
                 new Vector3(67.72545f,41.11556f,49.22414f),
                 new Vector3(1f,1f,1f)
            )
        ));
            // Anchored to "Leg_1.R" with a uniform scale of 0.5545591. Rotation y of 100.9409
            // turns the model about a quarter turn about its local y.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["IgniteOnKill"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("0ebf0bd3be9faa24e87ba3b0fa07dc5a", "Leg_1.R",
                 new Vector3(-0.0304608f,0.1501273f,0.151642f),
                 new Vector3(73.07317f,100.9409f,181.718f),
                 new Vector3(0.5545591f,0.5545591f,0.5545591f)
            )
        ));
            // Chest rule with near-unit scale (0.919, 0.934, 0.951), each component slightly
            // different. Rotation y of 334.7241 is -25.28 degrees.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["ImmuneToDebuff"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("0fd92e594f831aa47951ec81da34d733", "Chest",
                 new Vector3(-0.0127288f,0.2520026f,0.01293789f),
                 new Vector3(4.419048f,334.7241f,353.7224f),
                 new Vector3(0.9194493f,0.9338117f,0.9507141f)
            )
        ));
            // Zero rotation and a very small uniform scale of 0.00223, close to the Chest point at
            // about 0.05 or less per axis.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["Incubator"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("849fec813d51d1a4ead2683be9b59033", "Chest",
                 new Vector3(0.03024635f,-0.02172562f,-0.04800993f),
                 new Vector3(0f,0f,0f),
                 new Vector3(0.00223f,0.00223f,0.00223f)
            )
        ));
            // Chest rule at (-0.0992, 0.1322, 0.1808) with a uniform scale of 0.4468617. Rotation
            // z is 19.91 degrees.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["Infusion"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("3dabcca9cfb17354285b28befa640323", "Chest",
                 new Vector3(-0.09922597f,0.1322426f,0.1808445f),
                 new Vector3(339.867f,336.9865f,19.90721f),
                 new Vector3(0.4468617f,0.4468617f,0.4468617f)
            )
        ));
            // Zero rotation with a uniform scale of 0.6840237. Position (-0.166, -0.160, -0.162)
            // is nearly equal on all three axes.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["JumpBoost"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("f595cc0084f3e054d93bc5f3e27baa0c", "Chest",
                 new Vector3(-0.1657056f,-0.1599107f,-0.1620947f),
                 new Vector3(0f,0f,0f),
                 new Vector3(0.6840237f,0.6840237f,0.6840237f)
            )
        ));
            // Head rule with a uniform scale of 0.1817244. Rotation (280.01, 74.89, 275.02) is
            // (-79.99, 74.89, -84.98) signed.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["KillEliteFrenzy"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("15a1f0a852dbcb146a3b6f0fbdf6595f", "Head",
                 new Vector3(-0.01300279f,-0.01373015f,-0.1010775f),
                 new Vector3(280.0084f,74.89168f,275.0224f),
                 new Vector3(0.1817244f,0.1817244f,0.1817244f)
            )
        ));
            // Every scale component is -0.1011153. Negating all three axes mirrors the model
            // through its pivot while keeping a magnitude of 0.1011153.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["Knurl"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("64cc72def2e97d24381c25f030290421", "Chest",
                 new Vector3(-0.06201613f,-0.3358761f,0.08921024f),
                 new Vector3(293.5578f,158.5458f,113.6936f),
                 new Vector3(-0.1011153f,-0.1011153f,-0.1011153f)
            )
        ));
            // Chest rule at (0.2293, 0.2615, 0.0282). Rotation (69.07, 297.30, 323.23) and a
            // uniform scale of 0.3730159.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["LaserTurbine"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("89e19819632eb9e419cf060996d808a4", "Chest",
                 new Vector3(0.2292556f,0.2614934f,0.02819848f),
                 new Vector3(69.06791f,297.2994f,323.2258f),
                 new Vector3(0.3730159f,0.3730159f,0.3730159f)
            )
        ));
            // Uniform scale of 0.8606347, among the larger scales on Chest here. Rotation x of
            // 72.8632 tilts the model steeply.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["LightningStrikeOnHit"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("056d5b55d3ef61441b1f904ab6546ac3", "Chest",
                 new Vector3(-0.1281184f,-0.1852382f,0.2287152f),
                 new Vector3(72.8632f,310.6573f,159.0007f),
                 new Vector3(0.8606347f,0.8606347f,0.8606347f)
            )
        ));
            // Anchored to "Leg_1.L" with a negative x offset of -0.1345769. Rotation z of 239.3719
            // is -120.63 degrees.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["LunarDagger"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("61f3d19a1a584eb4d8a5ba2c09e33ab3", "Leg_1.L",
                 new Vector3(-0.1345769f,-0.02947979f,0.1098411f),
                 new Vector3(30.46906f,30.55271f,239.3719f),
                 new Vector3(0.3336164f,0.3336164f,0.3336164f)
            )
        ));
            // Head rule with a uniform scale of 0.1181175. Rotation (0.96, 160.23, 170.54) has
            // almost no x component.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["LunarPrimaryReplacement"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("afa38ac2c65514d44b66c0be71d59789", "Head",
                 new Vector3(-0.03742978f,0.08137065f,-0.07891148f),
                 new Vector3(0.9604482f,160.2309f,170.5435f),
                 new Vector3(0.1181175f,0.1181175f,0.1181175f)
            )
        ));
            // Chest rule at (-0.1507, 0.2810, -0.1004). Rotation z of 196.4712 is -163.53 degrees,
            // and scale is uniform at 0.2834372.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["LunarSecondaryReplacement"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("adf96234b18f09748a1c40b89cec2ba3", "Chest",
                 new Vector3(-0.1506831f,0.2809594f,-0.1004435f),
                 new Vector3(6.715904f,165.401f,196.4712f),
                 new Vector3(0.2834372f,0.2834372f,0.2834372f)
            )
        ));
            // Zero position and zero rotation, so the model takes the Chest point's origin and
            // axes, at a uniform scale of 0.00097, the same value TitanGoldDuringTP uses.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["LunarSpecialReplacement"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("35abd3d05da206240b7c9ceab43d98d6", "Chest",
                 new Vector3(0f,0f,0f),
                 new Vector3(0f,0f,0f),
                 new Vector3(0.00097f,0.00097f,0.00097f)
            )
        ));
            // Zero rotation and a uniform scale of 0.01454, a little off the Chest point at
            // (-0.0445, 0.0317, 0.0706).
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["LunarTrinket"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("c94dcaf4e7a7ba440bc4cb86bcaa7894", "Chest",
                 new Vector3(-0.04451867f,0.03165528f,0.07060218f),
                 new Vector3(0f,0f,0f),
                 new Vector3(0.01454f,0.01454f,0.01454f)
            )
        ));
            // Chest rule at (0.1992, 0.2539, 0.0893) with a uniform scale of 0.5121698. Rotation z
            // of 343.4732 is -16.53 degrees.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["LunarUtilityReplacement"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("95a5b7e2acb60cb4693bda9cd35c84a4", "Chest",
                 new Vector3(0.199248f,0.2538761f,0.08925074f),
                 new Vector3(18.08681f,100.7017f,343.4732f),
                 new Vector3(0.5121698f,0.5121698f,0.5121698f)
            )
        ));
            // Chest rule low on y at -0.1821695 with a uniform scale of 0.4099713. Rotation
            // (289.39, 138.14, 24.48).
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["Medkit"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("164e2b960cc7a5643baa9647a2600149", "Chest",
                 new Vector3(0.002990485f,-0.1821695f,-0.07888441f),
                 new Vector3(289.3895f,138.1437f,24.47898f),
                 new Vector3(0.4099713f,0.4099713f,0.4099713f)
            )
        ));
            // Zero rotation with an offset of about half a unit on every axis, (-0.506, 0.461,
            // -0.443), far from the Chest point. Scale is 0.24456.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["MinorConstructOnKill"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("5b364bcd6290ac54f97ce1c63eade793", "Chest",
                 new Vector3(-0.5064153f,0.4613696f,-0.4433836f),
                 new Vector3(0f,0f,0f),
                 new Vector3(0.24456f,0.24456f,0.24456f)
            )
        ));
            // Chest rule high at y 0.4709106. Rotation z of 359.766 is only 0.234 degrees short of
            // a full turn.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["Missile"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("1e9e56200148f084d8858f2f23363611", "Chest",
                 new Vector3(-0.1326221f,0.4709106f,-0.1328214f),
                 new Vector3(338.5599f,342.1205f,359.766f),
                 new Vector3(0.06499458f,0.06499458f,0.06499458f)
            )
        ));
            // Near Missile's position, about 0.06 apart on z (-0.0713 vs -0.1328). Scale is
            // 0.05069898, about 78 percent of Missile's 0.06499458.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["MissileVoid"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("717a4064297928e48a53ccee6a2bd614", "Chest",
                 new Vector3(-0.1553195f,0.4398112f,-0.07134458f),
                 new Vector3(344.9943f,336.4947f,4.547669f),
                 new Vector3(0.05069898f,0.05069898f,0.05069898f)
            )
        ));
            // All three scale components are -0.00417, mirroring the model through its pivot. With
            // zero position and rotation it sits on the Chest point's origin.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["MonstersOnShrineUse"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("a32c3833d03e193409036e3b0bbbf939", "Chest",
                 new Vector3(0f,0f,0f),
                 new Vector3(0f,0f,0f),
                 new Vector3(-0.00417f,-0.00417f,-0.00417f)
            )
        ));
            // Scale (0.1295, 0.1920, 0.1251) stretches the model about 1.48 times along local y
            // relative to x. Rotation z of 251.526 is -108.47 degrees.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["MoreMissile"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("1454820a6a62cb44dbd46783c21b5b19", "Chest",
                 new Vector3(-0.06446816f,-0.169736f,-0.1084177f),
                 new Vector3(338.4609f,357.5358f,251.526f),
                 new Vector3(0.1295432f,0.1919852f,0.1250546f)
            )
        ));
            // Small uniform scale of 0.03982 at (-0.06302, -0.06418, 0.08592). Rotation (335.77,
            // 359.11, 359.17) is within 25 degrees of zero on each axis.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["MoveSpeedOnKill"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("a9bb02934ad94c240b2835c93876c14e", "Chest",
                 new Vector3(-0.06302f,-0.06418f,0.08592f),
                 new Vector3(335.7721f,359.1051f,359.1711f),
                 new Vector3(0.03982f,0.03982f,0.03982f)
            )
        ));
            // Anchored to "Boot.L" with a uniform scale of 0.04398177. Rotation z of 225.1152 is
            // -134.88 degrees.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["Mushroom"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("5194204bb0bbc00408b0d48b4cba6259", "Boot.L",
                 new Vector3(-0.0712361f,0.1100589f,0.01493405f),
                 new Vector3(5.598271f,181.7928f,225.1152f),
                 new Vector3(0.04398177f,0.04398177f,0.04398177f)
            )
        ));
            // Anchored to "Boot.L" near Mushroom's position, within about 0.02 per axis. Scale z
            // of 0.04477947 is about 1.28 times the x and y value of 0.03498052.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["MushroomVoid"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("725a0638d1708fb43a3fb5594681009f", "Boot.L",
                 new Vector3(-0.07471043f,0.1118411f,0.03207411f),
                 new Vector3(348.608f,190.3115f,232.7764f),
                 new Vector3(0.03498052f,0.03498052f,0.04477947f)
            )
        ));
            // Anchored to "Leg_2.L" with a uniform scale of 8.20079E-05, that is 0.0000820079.
            // Rotation is within about 6 degrees of zero on every axis.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["NearbyDamageBonus"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("4d71a46d42c6b7d47b857dead0e139a4", "Leg_2.L",
                 new Vector3(-0.01184288f,0.02035209f,0.0307724f),
                 new Vector3(353.7678f,359.7412f,359.7551f),
                 new Vector3(8.20079E-05f,8.20079E-05f,8.20079E-05f)
            )
        ));
            // The same asset string appears twice on "Head", placed on opposite sides of x (0.0685
            // and -0.0517). Both copies share the scale 0.4292395, so a resize has to change both
            // rules.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["NovaOnHeal"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("68468ecac761c7e48ae5362365caba4d", "Head",
                 new Vector3(0.06845941f,-0.05272773f,-0.1334433f),
                 new Vector3(357.421f,2.62876f,56.00108f),
                 new Vector3(0.4292395f,0.4292395f,0.4292395f)
            ),
            Modules.ItemDisplays.CreateDisplayRuleByGuid("68468ecac761c7e48ae5362365caba4d", "Head",
                 new Vector3(-0.05172648f,-0.03683506f,-0.1184222f),
                 new Vector3(277.7585f,202.8415f,10.06954f),
                 new Vector3(0.4292395f,0.4292395f,0.4292395f)
            )
        ));
            // Chest rule with scale (0.1474, 0.1036, 0.0762). x is about 1.93 times z, so the
            // model is widest along its local x.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["NovaOnLowHealth"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("d54860816fde33a48abf44729cdafada", "Chest",
                 new Vector3(-0.05137413f,0.2830345f,0.01229262f),
                 new Vector3(300.7802f,21.4892f,350.8636f),
                 new Vector3(0.1473514f,0.1036455f,0.07622585f)
            )
        ));
            // Chest rule at z 0.1854189 with a uniform scale of 0.1162226. Rotation (34.36,
            // 173.03, 172.85) has y and z near half turns.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["OutOfCombatArmor"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("9e30691859854264d833bf8bb4ae1ab7", "Chest",
                 new Vector3(-0.0486835f,0.1128573f,0.1854189f),
                 new Vector3(34.36308f,173.0301f,172.8461f),
                 new Vector3(0.1162226f,0.1162226f,0.1162226f)
            )
        ));
            // Zero rotation and a uniform scale of 0.00012 at (-0.0396, 0.0282, 0.0629) on Chest.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["ParentEgg"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("d4f196235d7bbf4448da694f1f3bc791", "Chest",
                 new Vector3(-0.03963916f,0.02824369f,0.06287498f),
                 new Vector3(0f,0f,0f),
                 new Vector3(0.00012f,0.00012f,0.00012f)
            )
        ));
            // Chest rule written partly to five decimals (position -0.00705, 0.17656, -0.01563)
            // with a uniform scale of 0.2210123. ShinyPearl uses about the same magnitude with the
            // sign flipped.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["Pearl"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("62f9a3cbdca88374885deb4d65b20eea", "Chest",
                 new Vector3(-0.00705f,0.17656f,-0.01563f),
                 new Vector3(75.21603f,300.5098f,305.3097f),
                 new Vector3(0.2210123f,0.2210123f,0.2210123f)
            )
        ));
            // Head rule at z -0.2102693 with a uniform scale of 0.6376563. Rotation x of 315.3185
            // is -44.68 degrees.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["PermanentDebuffOnHit"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("ad499a499b2cc1a4b89086793303b9ba", "Head",
                 new Vector3(0.003169907f,-0.005799517f,-0.2102693f),
                 new Vector3(315.3185f,11.77324f,349.8472f),
                 new Vector3(0.6376563f,0.6376563f,0.6376563f)
            )
        ));
            // Chest rule at (-0.0024, 0.1343, 0.1632) with a uniform scale of 0.1197124. Rotation
            // y and z are both near 180.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["PersonalShield"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("b181cbfa7b431e64486815914e2ee31a", "Chest",
                 new Vector3(-0.002408895f,0.1342758f,0.1632493f),
                 new Vector3(296.4077f,177.2142f,178.7458f),
                 new Vector3(0.1197124f,0.1197124f,0.1197124f)
            )
        ));
            // Anchored to "Arm_2.L". x scale 0.1986735 is about 2 percent over y and z at
            // 0.1943602. Rotation x of 81.96 is close to a quarter turn.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["Phasing"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("e7990ab7a3ef3bd4189d49c519f3ce10", "Arm_2.L",
                 new Vector3(-0.08060237f,0.02852944f,-0.002387953f),
                 new Vector3(81.96295f,6.68037f,293.7184f),
                 new Vector3(0.1986735f,0.1943602f,0.1943602f)
            )
        ));
            // Zero position and zero rotation on Chest with a uniform scale of 0.00015.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["Plant"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("94810aa625a84824ea2a95dd0b239012", "Chest",
                 new Vector3(0f,0f,0f),
                 new Vector3(0f,0f,0f),
                 new Vector3(0.00015f,0.00015f,0.00015f)
            )
        ));
            // Anchored to "Boot.L". z scale 0.0979465 is about 48 percent of x and y at 0.2023714,
            // so the model is flattened along its local z.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["PrimarySkillShuriken"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("16795ae960f84144b98aa41eb312dc40", "Boot.L",
                 new Vector3(0.1442874f,-0.008358077f,0.0248914f),
                 new Vector3(15.31391f,171.2893f,45.2674f),
                 new Vector3(0.2023714f,0.2023714f,0.0979465f)
            )
        ));
            // Zero position and zero rotation on Chest with a uniform scale of 0.00028.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["RandomDamageZone"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("93345d678e97afa4b9f674abb68c5263", "Chest",
                 new Vector3(0f,0f,0f),
                 new Vector3(0f,0f,0f),
                 new Vector3(0.00028f,0.00028f,0.00028f)
            )
        ));
            // Zero rotation with a uniform scale of 0.0001, offset only slightly from the Chest
            // point at (0.0188, -0.0136, -0.0299).
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["RandomEquipmentTrigger"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("080131630c8de3840ab5d6b42efea370", "Chest",
                 new Vector3(0.01883815f,-0.01356654f,-0.02990904f),
                 new Vector3(0f,0f,0f),
                 new Vector3(0.0001f,0.0001f,0.0001f)
            )
        ));
            // Position (0.0182, -0.0131, -0.0289) is within 0.001 of RandomEquipmentTrigger's on
            // every axis, with scale 0.00012 against that entry's 0.0001.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["RandomlyLunar"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("7682e3dc58ec91c4494b467153fb78c6", "Chest",
                 new Vector3(0.018221f,-0.01310389f,-0.02892517f),
                 new Vector3(0f,0f,0f),
                 new Vector3(0.00012f,0.00012f,0.00012f)
            )
        ));
            // Zero rotation with a uniform scale of 0.00017 at (0.0228, -0.0164, -0.0363), the
            // same direction from the Chest point as the two entries above, just further out.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["RegeneratingScrap"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("28a13b7e633cc7e4ca55df3bb0a7e25c", "Chest",
                 new Vector3(0.02284596f,-0.01638727f,-0.03625876f),
                 new Vector3(0f,0f,0f),
                 new Vector3(0.00017f,0.00017f,0.00017f)
            )
        ));
            // Chest rule at (-0.1332, 0.0724, 0.1540) with a uniform scale of 0.1708002. Rotation
            // z of 44.99 is about an eighth of a turn.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["RepeatHeal"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("6e2ac6fdade7da3448d7ac1ca4b6ede4", "Chest",
                 new Vector3(-0.1331933f,0.07238162f,0.1539968f),
                 new Vector3(69.91785f,15.00462f,44.99054f),
                 new Vector3(0.1708002f,0.1708002f,0.1708002f)
            )
        ));
            // Chest rule whose scale rises from x 0.0499 through y 0.0564 to z 0.0607, about 1.22
            // times larger on z than on x.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["SecondarySkillMagazine"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("aacdc80b52226914caa00e52ce898b27", "Chest",
                 new Vector3(-0.2351417f,-0.1234464f,0.0563834f),
                 new Vector3(33.0673f,261.0593f,68.03773f),
                 new Vector3(0.04986792f,0.05639053f,0.06070428f)
            )
        ));
            // Zero position and zero rotation on Chest with a uniform scale of 0.00013.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["Seed"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("34f1a0a6040cf3843ab88023b075fe40", "Chest",
                 new Vector3(0f,0f,0f),
                 new Vector3(0f,0f,0f),
                 new Vector3(0.00013f,0.00013f,0.00013f)
            )
        ));
            // The same asset string appears twice on "Head": once with zero rotation at x 0.0532,
            // and once at x -0.0341 with rotation (49.15, 171.76, 356.48). Both copies share the
            // scale 0.158684.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["ShieldOnly"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("3570f2351927108468b2942d58506a31", "Head",
                 new Vector3(0.05324009f,0.08254112f,-0.1737181f),
                 new Vector3(0f,0f,0f),
                 new Vector3(0.158684f,0.158684f,0.158684f)
            ),
            Modules.ItemDisplays.CreateDisplayRuleByGuid("3570f2351927108468b2942d58506a31", "Head",
                 new Vector3(-0.03405983f,0.07119635f,-0.1781691f),
                 new Vector3(49.15278f,171.758f,356.4836f),
                 new Vector3(0.158684f,0.158684f,0.158684f)
            )
        ));
            // All three scale components are -0.2022439, mirroring the model through its pivot.
            // Its magnitude is close to Pearl's positive 0.2210123.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["ShinyPearl"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("526d85a391b2ea64db5bc5d817143688", "Chest",
                 new Vector3(0.00894934f,0.1649636f,-0.04104471f),
                 new Vector3(280.5602f,178.0497f,176.624f),
                 new Vector3(-0.2022439f,-0.2022439f,-0.2022439f)
            )
        ));
            // Head rule with x of 3E-05 (0.00003), essentially centred, and y 0.08626. Rotation is
            // small on every axis, at most 9.1 degrees on x.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["ShockNearby"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("055b138d693579e4bbcc1a292841ff61", "Head",
                 new Vector3(3E-05f,0.08626f,0.00729f),
                 new Vector3(9.105118f,0.1456404f,1.631618f),
                 new Vector3(0.10089f,0.10089f,0.10089f)
            )
        ));
            // Zero rotation with a uniform scale of 0.00029, and each position component under
            // 0.0006 from zero, so the model sits almost on the Chest point.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["SiphonOnLowHealth"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("3ed0dbe2a98753c41af4a54ff978e8ea", "Chest",
                 new Vector3(0.000362271f,-0.0003123656f,-0.0005854499f),
                 new Vector3(0f,0f,0f),
                 new Vector3(0.00029f,0.00029f,0.00029f)
            )
        ));
            // Zero rotation with a uniform scale of 0.00118 at (-0.0405, 0.0289, 0.0643) on Chest.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["SlowOnHit"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("f3b149e8a2c2acf48b8c0bf570b260ee", "Chest",
                 new Vector3(-0.04052025f,0.02894099f,0.06428496f),
                 new Vector3(0f,0f,0f),
                 new Vector3(0.00118f,0.00118f,0.00118f)
            )
        ));
            // Each position component is about 0.62 of SlowOnHit's (for example -0.02514539 /
            // -0.04052025 ≈ 0.621), on the same line from the Chest point. Scale 0.0006 is about
            // half of that entry's 0.00118.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["SlowOnHitVoid"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("34bed69213d813f4db3c33b54c909c54", "Chest",
                 new Vector3(-0.02514539f,0.01795151f,0.03989192f),
                 new Vector3(0f,0f,0f),
                 new Vector3(0.0006f,0.0006f,0.0006f)
            )
        ));
            // Anchored to "Arm_2.R", near BleedOnHitVoid on the same point (y 0.201 vs 0.188).
            // Scale is uniform at 0.1736549.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["SprintArmor"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("8681bef9163f2b043a26765c3bcd2ad4", "Arm_2.R",
                 new Vector3(-0.008631228f,0.2013347f,0.08233009f),
                 new Vector3(358.1905f,352.9351f,53.49406f),
                 new Vector3(0.1736549f,0.1736549f,0.1736549f)
            )
        ));
            // Chest rule at (-0.1364, -0.0908, 0.1683) with a uniform scale of 0.2197008. Rotation
            // (287.95, 167.68, 194.78).
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["SprintBonus"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("02ce7cd6a331b714ca670108ece98d0d", "Chest",
                 new Vector3(-0.1363557f,-0.0908348f,0.1682947f),
                 new Vector3(287.9511f,167.684f,194.7812f),
                 new Vector3(0.2197008f,0.2197008f,0.2197008f)
            )
        ));
            // Zero position and zero rotation on Chest with a uniform scale of 0.00036.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["SprintOutOfCombat"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("cbe25fcbb6133ec42a729916d259ffd4", "Chest",
                 new Vector3(0f,0f,0f),
                 new Vector3(0f,0f,0f),
                 new Vector3(0.00036f,0.00036f,0.00036f)
            )
        ));
            // Zero position and zero rotation on Chest with a uniform scale of 0.00066.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["SprintWisp"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("ed1b01e2b6f9091488dd4e0bb12fcf87", "Chest",
                 new Vector3(0f,0f,0f),
                 new Vector3(0f,0f,0f),
                 new Vector3(0.00066f,0.00066f,0.00066f)
            )
        ));
            // Zero position and zero rotation on Chest with a uniform scale of 0.00018.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["Squid"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("5f999857e10694e4db25d4157871b308", "Chest",
                 new Vector3(0f,0f,0f),
                 new Vector3(0f,0f,0f),
                 new Vector3(0.00018f,0.00018f,0.00018f)
            )
        ));
            // Chest rule at (0.1222, -0.2348, 0.0137) with a uniform scale of 0.1975238. Rotation
            // x is nearly zero at 0.33 degrees.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["StickyBomb"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("5a31437fbf638bb4888eef5d818cc3c7", "Chest",
                 new Vector3(0.1221617f,-0.2348015f,0.01374448f),
                 new Vector3(0.3315678f,294.4159f,169.8753f),
                 new Vector3(0.1975238f,0.1975238f,0.1975238f)
            )
        ));
            // Chest rule with a uniform scale of 0.1364491. Rotation z of 264.3034 is -95.70
            // degrees.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["StrengthenBurn"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("630acbb5597239042afd52867f2e883f", "Chest",
                 new Vector3(0.04809859f,-0.1743287f,-0.1041745f),
                 new Vector3(8.599357f,329.0966f,264.3034f),
                 new Vector3(0.1364491f,0.1364491f,0.1364491f)
            )
        ));
            // Chest rule at z 0.2155484 with a uniform scale of 0.592508. Rotation (297.94,
            // 196.25, 167.78).
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["StunChanceOnHit"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("16370bc69195e0a4c87f7e65281ffc31", "Chest",
                 new Vector3(0.03653475f,-0.07121525f,0.2155484f),
                 new Vector3(297.9434f,196.2544f,167.7775f),
                 new Vector3(0.592508f,0.592508f,0.592508f)
            )
        ));
            // Chest rule high at y 0.2810944 with a uniform scale of 0.1236095. Rotation z is
            // 67.04 degrees.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["Syringe"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("cc65900f21072534c94525f740c6f411", "Chest",
                 new Vector3(0.05836642f,0.2810944f,0.029115f),
                 new Vector3(3.854593f,132.0637f,67.0379f),
                 new Vector3(0.1236095f,0.1236095f,0.1236095f)
            )
        ));
            // Chest rule at (-0.1651, 0.2516, 0.0395) with a uniform scale of 0.3425418. Rotation
            // x of 313.6867 is -46.31 degrees.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["TPHealingNova"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("70a22d4afb900f04db7e76bef820bede", "Chest",
                 new Vector3(-0.1650959f,0.2515715f,0.03945808f),
                 new Vector3(313.6867f,301.145f,25.48381f),
                 new Vector3(0.3425418f,0.3425418f,0.3425418f)
            )
        ));
            // Offset (0.482, 0.173, 0.412) places the model well out from the Chest point. Scale
            // is uniform at 0.4749641.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["Talisman"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("3d067442f85ee5f449ca3ce36a21cbe1", "Chest",
                 new Vector3(0.4821609f,0.1730862f,0.4120348f),
                 new Vector3(352.3832f,323.1081f,356.016f),
                 new Vector3(0.4749641f,0.4749641f,0.4749641f)
            )
        ));
            // Tiny uniform scale of 0.00186 at (-0.0327, 0.0233, 0.0519). Rotation (273.44,
            // 190.01, 228.04) is (-86.56, -169.99, -131.96) signed.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["Thorns"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("cf88ecf3150d473469b57aaba2619eea", "Chest",
                 new Vector3(-0.03269171f,0.02328797f,0.05185391f),
                 new Vector3(273.4395f,190.0087f,228.0439f),
                 new Vector3(0.00186f,0.00186f,0.00186f)
            )
        ));
            // Zero position and zero rotation on Chest with a uniform scale of 0.00097, the same
            // value LunarSpecialReplacement uses.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["TitanGoldDuringTP"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("1e05d3a87004ec24abedb067bacc223d", "Chest",
                 new Vector3(0f,0f,0f),
                 new Vector3(0f,0f,0f),
                 new Vector3(0.00097f,0.00097f,0.00097f)
            )
        ));
            // Six rules drawing on four distinct asset strings, two of them listed twice. Every
            // rule uses Chest with zero position, zero rotation and unit scale, so each model sits
            // exactly at the Chest point's own transform and size.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["Tooth"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("dbf1bc878de9ddb408e6f3cea31048af", "Chest",
                 new Vector3(0f,0f,0f),
                 new Vector3(0f,0f,0f),
                 new Vector3(1f,1f,1f)
            ),
            Modules.ItemDisplays.CreateDisplayRuleByGuid("5da10a4c70400c542a0112989ced2598", "Chest",
                 new Vector3(0f,0f,0f),
                 new Vector3(0f,0f,0f),
                 new Vector3(1f,1f,1f)
            ),
            Modules.ItemDisplays.CreateDisplayRuleByGuid("9095efb16b9fd36429bbfb0bc70a14aa", "Chest",
                 new Vector3(0f,0f,0f),
                 new Vector3(0f,0f,0f),
                 new Vector3(1f,1f,1f)
            ),
            Modules.ItemDisplays.CreateDisplayRuleByGuid("24a3396a864b87547b32d168acfb931a", "Chest",
                 new Vector3(0f,0f,0f),
                 new Vector3(0f,0f,0f),
                 new Vector3(1f,1f,1f)
            ),
            Modules.ItemDisplays.CreateDisplayRuleByGuid("24a3396a864b87547b32d168acfb931a", "Chest",
                 new Vector3(0f,0f,0f),
                 new Vector3(0f,0f,0f),
                 new Vector3(1f,1f,1f)
            ),
            Modules.ItemDisplays.CreateDisplayRuleByGuid("9095efb16b9fd36429bbfb0bc70a14aa", "Chest",
                 new Vector3(0f,0f,0f),
                 new Vector3(0f,0f,0f),
                 new Vector3(1f,1f,1f)
            )
        ));
            // Zero rotation with a uniform scale of 0.09083, offset from the Chest point by under
            // 0.005 on every axis.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["TreasureCache"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("d419c1092f5466448a2672498571e808", "Chest",
                 new Vector3(-0.00019f,0.00405f,-0.0011f),
                 new Vector3(0f,0f,0f),
                 new Vector3(0.09083f,0.09083f,0.09083f)
            )
        ));
            // Zero position and zero rotation on Chest with a uniform scale of 0.00418, about 4.6
            // percent of TreasureCache's 0.09083.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["TreasureCacheVoid"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("e393b456f5f055f48bfd6bc5c0bd5afc", "Chest",
                 new Vector3(0f,0f,0f),
                 new Vector3(0f,0f,0f),
                 new Vector3(0.00418f,0.00418f,0.00418f)
            )
        ));
            // The same asset string appears twice on Chest at different positions and rotations,
            // both at a scale of 0.8627725. The two copies are independent literals, so moving or
            // resizing one leaves the other unchanged.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["UtilitySkillMagazine"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("7efff20703b7db549a67464fbcf297d1", "Chest",
                 new Vector3(-0.09566858f,0.09719067f,0.01690589f),
                 new Vector3(62.75788f,137.9508f,138.905f),
                 new Vector3(0.8627725f,0.8627725f,0.8627725f)
            ),
            Modules.ItemDisplays.CreateDisplayRuleByGuid("7efff20703b7db549a67464fbcf297d1", "Chest",
                 new Vector3(0.01395822f,0.1104117f,0.03158692f),
                 new Vector3(71.75537f,84.78497f,109.3338f),
                 new Vector3(0.8627725f,0.8627725f,0.8627725f)
            )
        ));
            // Zero rotation with scale (0.05931, 0.06647, 0.06647), about 11 percent narrower on x
            // than on y and z.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["VoidMegaCrabItem"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("cacacb7f5dc28eb47a035996b5d4f0b7", "Chest",
                 new Vector3(0.00136f,-0.10004f,0.02734f),
                 new Vector3(0f,0f,0f),
                 new Vector3(0.05931f,0.06647f,0.06647f)
            )
        ));
            // Chest rule at (-0.10747, 0.00664, 0.02957) with a uniform scale of 0.38723. Rotation
            // (287.06, 199.31, 249.14).
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["WarCryOnMultiKill"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("0ae02adf924746942aecde545d51ab01", "Chest",
                 new Vector3(-0.10747f,0.00664f,0.02957f),
                 new Vector3(287.0611f,199.3136f,249.1437f),
                 new Vector3(0.38723f,0.38723f,0.38723f)
            )
        ));
            // Zero position and zero rotation on Chest with a uniform scale of 0.00014. This is
            // the last group of the first alphabetical run.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["WardOnLevel"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("c5396e63cc606bd44ba0ac7cc229ac64", "Chest",
                 new Vector3(0f,0f,0f),
                 new Vector3(0f,0f,0f),
                 new Vector3(0.00014f,0.00014f,0.00014f)
            )
        ));
            // Starts the second run, sorted from BFG to VendingMachine. Chest rule at (0.1751,
            // 0.2178, 0.0244) with a uniform scale of 0.1385051.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["BFG"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("a0d9f02b1924592439ea1771d49dbcfb", "Chest",
                 new Vector3(0.1750596f,0.2178409f,0.0244477f),
                 new Vector3(346.8385f,334.4414f,347.5265f),
                 new Vector3(0.1385051f,0.1385051f,0.1385051f)
            )
        ));
            // Zero rotation with a large offset of x 0.788 and z 0.418 from the Chest point. Scale
            // is uniform at 0.5443149.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["Blackhole"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("0f285bf93596e3545bbf9a440e7905fd", "Chest",
                 new Vector3(0.7882526f,-0.04837907f,0.417963f),
                 new Vector3(0f,0f,0f),
                 new Vector3(0.5443149f,0.5443149f,0.5443149f)
            )
        ));
            // Two rules with different asset strings on different points: one on "Head" at scale
            // 0.6585376, one on "Chest" at scale 0.7482 with offset (0.512, 0.241, 0.175).
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["BossHunter"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("b55a341f1987fcb48a02d543e2d7a65d", "Head",
                 new Vector3(0.01125001f,0.01032583f,-0.2149785f),
                 new Vector3(313.1693f,4.628666f,349.1395f),
                 new Vector3(0.6585376f,0.6585376f,0.6585376f)
            ),
            Modules.ItemDisplays.CreateDisplayRuleByGuid("837b66d76b03b754dad93f852c8b71cf", "Chest",
                 new Vector3(0.5116568f,0.2411702f,0.1749873f),
                 new Vector3(81.86419f,350.022f,18.04054f),
                 new Vector3(0.7482f,0.7482f,0.7482f)
            )
        ));
            // One Head rule matching BossHunter's Head rule in position and scale. Rotation y
            // differs only in the last digit (4.628667 vs 4.628666). The asset string is
            // different, and the two groups are separate literals.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["BossHunterConsumed"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("7b6fb15c176c454429809d0933075ded", "Head",
                 new Vector3(0.01125001f,0.01032583f,-0.2149785f),
                 new Vector3(313.1693f,4.628667f,349.1395f),
                 new Vector3(0.6585376f,0.6585376f,0.6585376f)
            )
        ));
            // Zero position and zero rotation on Chest with a uniform scale of 0.00072.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["BurnNearby"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("3885735aef6586e40abf0d079a929aad", "Chest",
                 new Vector3(0f,0f,0f),
                 new Vector3(0f,0f,0f),
                 new Vector3(0.00072f,0.00072f,0.00072f)
            )
        ));
            // Zero position and zero rotation on Chest with a uniform scale of 0.00011.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["Cleanse"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("672164b0b110f744a85e10f649d4ade5", "Chest",
                 new Vector3(0f,0f,0f),
                 new Vector3(0f,0f,0f),
                 new Vector3(0.00011f,0.00011f,0.00011f)
            )
        ));
            // Chest rule at (0.0159, 0.1969, -0.1597) with a uniform scale of 0.3959126. Rotation
            // x of 80.64 is near a quarter turn.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["CommandMissile"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("234a79a8d76a03a468eccfa30598ab56", "Chest",
                 new Vector3(0.01588668f,0.1969057f,-0.1596613f),
                 new Vector3(80.64447f,220.3658f,48.30811f),
                 new Vector3(0.3959126f,0.3959126f,0.3959126f)
            )
        ));
            // Zero position and zero rotation on Chest with a uniform scale of 0.00016.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["CrippleWard"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("c0a50e27e3c1278438e2aaa27b37ad8c", "Chest",
                 new Vector3(0f,0f,0f),
                 new Vector3(0f,0f,0f),
                 new Vector3(0.00016f,0.00016f,0.00016f)
            )
        ));
            // Head rule high at y 0.1696175 with a uniform scale of 0.1997879. Rotation z of
            // 245.3815 is -114.62 degrees.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["CritOnUse"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("24f940bb147d16a4d9ec7cf6176add0e", "Head",
                 new Vector3(0.001057044f,0.1696175f,-0.07756476f),
                 new Vector3(280.9853f,110.2075f,245.3815f),
                 new Vector3(0.1997879f,0.1997879f,0.1997879f)
            )
        ));
            // Zero position and zero rotation on Chest with a uniform scale of 0.01793.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["DeathProjectile"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("8bc8037c15994d1499b97647062ca277", "Chest",
                 new Vector3(0f,0f,0f),
                 new Vector3(0f,0f,0f),
                 new Vector3(0.01793f,0.01793f,0.01793f)
            )
        ));
            // Chest rule at (0.1388, 0.2416, 0.1075) with a uniform scale of 0.3494159. Rotation
            // (332.98, 12.52, 348.99) is (-27.02, 12.52, -11.01) signed.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["DroneBackup"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("c0567bfe1f6206448ac846ba55e8dc2c", "Chest",
                 new Vector3(0.1387703f,0.2415526f,0.1075323f),
                 new Vector3(332.9809f,12.51773f,348.991f),
                 new Vector3(0.3494159f,0.3494159f,0.3494159f)
            )
        ));
            // Head rule with zero rotation, nearly centred at (-0.00154, 0.07283, -0.00553), with
            // a uniform scale of 0.25631.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["EliteEarthEquipment"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("f76a390c2ffbf9645862f81533eafc69", "Head",
                 new Vector3(-0.00154f,0.07283f,-0.00553f),
                 new Vector3(0f,0f,0f),
                 new Vector3(0.25631f,0.25631f,0.25631f)
            )
        ));
            // Two rules with the same asset string on "Head", on either side of x (-0.02038 and
            // 0.02343). The first negates only its x scale (-0.0373), which mirrors that copy left
            // to right so the pair faces symmetrically.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["EliteFireEquipment"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("880352d2f519466409abd39061d75b79", "Head",
                 new Vector3(-0.02038f,0.08281f,0.00352f),
                 new Vector3(355.6573f,8.35638f,4.1809f),
                 new Vector3(-0.0373f,0.0373f,0.0373f)
            ),
            Modules.ItemDisplays.CreateDisplayRuleByGuid("880352d2f519466409abd39061d75b79", "Head",
                 new Vector3(0.02343f,0.08477f,0.00039f),
                 new Vector3(5.26045f,357.5363f,338.959f),
                 new Vector3(0.0373f,0.0373f,0.0373f)
            )
        ));
            // Head rule nearly centred at (-0.00013, 0.07007, -0.00113). x scale 0.01269 is about
            // 81 percent of the 0.01562 on y and z.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["EliteHauntedEquipment"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("f75c662c5bc0d744d8919219eeba482d", "Head",
                 new Vector3(-0.00013f,0.07007f,-0.00113f),
                 new Vector3(277.2745f,155.8697f,205.6443f),
                 new Vector3(0.01269f,0.01562f,0.01562f)
            )
        ));
            // Head rule at y 0.1355 with a very small uniform scale of 0.00831. Rotation (288.95,
            // 187.53, 173.02).
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["EliteIceEquipment"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("767a76f115c24384498eb6bed7decc4d", "Head",
                 new Vector3(0.00579f,0.1355f,-0.00726f),
                 new Vector3(288.9547f,187.5297f,173.0194f),
                 new Vector3(0.00831f,0.00831f,0.00831f)
            )
        ));
            // Two rules with the same asset string on Chest, at x 0.02902 and -0.02672. The second
            // negates only its x scale (-0.06482), mirroring it left to right against the first.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["EliteLightningEquipment"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("01c99be16781ea64cb7c24f1ff1354d4", "Chest",
                 new Vector3(0.02902f,0.17772f,-0.01293f),
                 new Vector3(344.7799f,113.2327f,247.6029f),
                 new Vector3(0.06482f,0.06482f,0.06482f)
            ),
            Modules.ItemDisplays.CreateDisplayRuleByGuid("01c99be16781ea64cb7c24f1ff1354d4", "Chest",
                 new Vector3(-0.02672f,0.17936f,-0.00735f),
                 new Vector3(335.7629f,253.3052f,102.2064f),
                 new Vector3(-0.06482f,0.06482f,0.06482f)
            )
        ));
            // Head rule at z -0.08435 with a uniform scale of 0.10746. Rotation z of 358.2551 is
            // -1.74 degrees.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["EliteLunarEquipment"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("652606fbf5021f645b450f51e774524e", "Head",
                 new Vector3(-0.0063f,0.07991f,-0.08435f),
                 new Vector3(12.89472f,0.29418f,358.2551f),
                 new Vector3(0.10746f,0.10746f,0.10746f)
            )
        ));
            // Head rule nearly centred on x (0.00399) with a uniform scale of 0.01324. Rotation
            // (282.65, 239.89, 126.15).
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["ElitePoisonEquipment"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("5071e940404ac11438977d61b4f37e5c", "Head",
                 new Vector3(0.00399f,0.07634f,-0.00616f),
                 new Vector3(282.6543f,239.8907f,126.1455f),
                 new Vector3(0.01324f,0.01324f,0.01324f)
            )
        ));
            // Head rule on the opposite z side from most Head entries, at z +0.02951. Scale is
            // 0.04951, and rotation x is 64.24 degrees.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["EliteVoidEquipment"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("a5888055b2e8dfe479af511631631c0a", "Head",
                 new Vector3(-0.00175f,0.03252f,0.02951f),
                 new Vector3(64.23807f,3.60786f,356.5789f),
                 new Vector3(0.04951f,0.04951f,0.04951f)
            )
        ));
            // Zero position and zero rotation on Chest with a uniform scale of 0.00496.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["FireBallDash"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("a7299e74e723b8b4dac5ace4a864c209", "Chest",
                 new Vector3(0f,0f,0f),
                 new Vector3(0f,0f,0f),
                 new Vector3(0.00496f,0.00496f,0.00496f)
            )
        ));
            // Zero position and zero rotation on Chest with a uniform scale of 0.00075.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["Fruit"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("a7a4f401d9c19a14293fd38b87609d0c", "Chest",
                 new Vector3(0f,0f,0f),
                 new Vector3(0f,0f,0f),
                 new Vector3(0.00075f,0.00075f,0.00075f)
            )
        ));
            // Zero position and zero rotation on Chest with a uniform scale of 0.00073, within
            // 0.00002 of Fruit's 0.00075.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["GainArmor"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("700f03bf35436f04a894b78aa292077d", "Chest",
                 new Vector3(0f,0f,0f),
                 new Vector3(0f,0f,0f),
                 new Vector3(0.00073f,0.00073f,0.00073f)
            )
        ));
            // Zero position and zero rotation on Chest with a uniform scale of 0.00048.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["Gateway"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("7a2364ab498b346439da793b8c0218a5", "Chest",
                 new Vector3(0f,0f,0f),
                 new Vector3(0f,0f,0f),
                 new Vector3(0.00048f,0.00048f,0.00048f)
            )
        ));
            // Chest rule at (0.2691, 0.2866, -0.1136) with a uniform scale of 0.06726383. Rotation
            // z of 293.1206 is -66.88 degrees.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["GoldGat"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("b472548647b7036419360cd22cfa6589", "Chest",
                 new Vector3(0.2691496f,0.2865966f,-0.1135666f),
                 new Vector3(10.92807f,67.84144f,293.1206f),
                 new Vector3(0.06726383f,0.06726383f,0.06726383f)
            )
        ));
            // Zero position and zero rotation on Chest with a uniform scale of 0.00259.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["GummyClone"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("4e82bb3559177b843a002bab985c2113", "Chest",
                 new Vector3(0f,0f,0f),
                 new Vector3(0f,0f,0f),
                 new Vector3(0.00259f,0.00259f,0.00259f)
            )
        ));
            // Chest rule at (-0.1483, 0.2301, -0.0268) with a uniform scale of 0.07734291.
            // Rotation (339.11, 337.32, 8.45) is (-20.89, -22.68, 8.45) signed.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["IrradiatingLaser"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("8d077f140ab3137469e61c4db48deca7", "Chest",
                 new Vector3(-0.1483031f,0.2301432f,-0.02684464f),
                 new Vector3(339.1101f,337.3241f,8.447811f),
                 new Vector3(0.07734291f,0.07734291f,0.07734291f)
            )
        ));
            // Chest rule with a uniform scale of 0.2908268. Rotation (326.34, 4.81, 340.28) stays
            // within 34 degrees of zero on each axis.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["Jetpack"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("1ade1c2c57f122b4b864e19c1dddfa48", "Chest",
                 new Vector3(-0.06401796f,-0.09138004f,-0.01009614f),
                 new Vector3(326.3383f,4.812276f,340.2841f),
                 new Vector3(0.2908268f,0.2908268f,0.2908268f)
            )
        ));
            // Chest rule high at y 0.363322 with a uniform scale of 0.06604222. Rotation z is
            // 68.72 degrees.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["LifestealOnHit"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("073ce4eb41218724086938b1ff9daf10", "Chest",
                 new Vector3(-0.09166452f,0.363322f,-0.07309385f),
                 new Vector3(45.50263f,20.03642f,68.72426f),
                 new Vector3(0.06604222f,0.06604222f,0.06604222f)
            )
        ));
            // One zero-rotation Chest placement at a scale of 0.23663, plus a limb mask rule for
            // LimbFlags.RightArm in the same group.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["Lightning"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("36267534a61415d43915a66824c4dae8", "Chest",
                 new Vector3(0.2600983f,0.168135f,0.08831953f),
                 new Vector3(0f,0f,0f),
                 new Vector3(0.23663f,0.23663f,0.23663f)
            ),
            Modules.ItemDisplays.CreateLimbMaskDisplayRule(LimbFlags.RightArm)
        ));
            // Unit scale with zero rotation, offset about 0.59 on both x and z (-0.5929, -0.5949),
            // placed well out from the Chest point.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["LunarPortalOnUse"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("44106a80fa9ad234a89d4d1e209b438e", "Chest",
                 new Vector3(-0.5929232f,0.1033725f,-0.5948628f),
                 new Vector3(0f,0f,0f),
                 new Vector3(1f,1f,1f)
            )
        ));
            // Zero rotation at x -0.6492447, well to one side of the Chest point, with a uniform
            // scale of 0.27317.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["Meteor"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("6550cc38ebf814148bfc77931b8d7776", "Chest",
                 new Vector3(-0.6492447f,0.1096389f,-0.05649886f),
                 new Vector3(0f,0f,0f),
                 new Vector3(0.27317f,0.27317f,0.27317f)
            )
        ));
            // Chest rule at (-0.05298, 0.01061, 0.08717) with a uniform scale of 0.08979. Rotation
            // y of 359.403 is 0.6 degrees short of a full turn.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["Molotov"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("20a2651082b2c0a43a779ce35b5c615f", "Chest",
                 new Vector3(-0.05298f,0.01061f,0.08717f),
                 new Vector3(337.295f,359.403f,2.57934f),
                 new Vector3(0.08979f,0.08979f,0.08979f)
            )
        ));
            // Zero position and zero rotation on Chest with a uniform scale of 0.00216.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["MultiShopCard"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("5b3e4a580853a5a4fba4279ba1876b24", "Chest",
                 new Vector3(0f,0f,0f),
                 new Vector3(0f,0f,0f),
                 new Vector3(0.00216f,0.00216f,0.00216f)
            )
        ));
            // Zero rotation with a uniform scale of 0.10819, just behind the Chest point at z
            // -0.03693.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["QuestVolatileBattery"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("2ee35977cdb22924c8577045ee9078a3", "Chest",
                 new Vector3(-0.00391f,-0.01014f,-0.03693f),
                 new Vector3(0f,0f,0f),
                 new Vector3(0.10819f,0.10819f,0.10819f)
            )
        ));
            // Zero position and zero rotation on Chest with a uniform scale of 0.00391.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["Recycle"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("d0cdad95cf80357439bbb89ab2deaca7", "Chest",
                 new Vector3(0f,0f,0f),
                 new Vector3(0f,0f,0f),
                 new Vector3(0.00391f,0.00391f,0.00391f)
            )
        ));
            // x offset of -0.7550798, the largest negative x on Chest in this list. Scale is
            // uniform at 0.09303939, and rotation x is 75.50 degrees.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["Saw"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("fab23313d7a3d4e4585e5b67e5b71c0c", "Chest",
                 new Vector3(-0.7550798f,-0.001212694f,-0.01608783f),
                 new Vector3(75.4968f,341.8275f,336.2643f),
                 new Vector3(0.09303939f,0.09303939f,0.09303939f)
            )
        ));
            // Chest rule at (0.1381, 0.2647, -0.0103) with a uniform scale of 0.05954. Rotation
            // (296.50, 123.92, 232.35).
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["Scanner"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("1a7a39f4d5ede874985544ed875b6d11", "Chest",
                 new Vector3(0.138129f,0.2647422f,-0.01034503f),
                 new Vector3(296.5004f,123.921f,232.3534f),
                 new Vector3(0.05954f,0.05954f,0.05954f)
            )
        ));
            // Zero position and zero rotation on Chest with a uniform scale of 0.00173.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["TeamWarCry"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("a8283c26ad39f8f4ea14a5865d38eee3", "Chest",
                 new Vector3(0f,0f,0f),
                 new Vector3(0f,0f,0f),
                 new Vector3(0.00173f,0.00173f,0.00173f)
            )
        ));
            // Zero position and zero rotation on Chest with a uniform scale of 0.0013.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["Tonic"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("fd4914b8f424a9c498be59f40a6fe799", "Chest",
                 new Vector3(0f,0f,0f),
                 new Vector3(0f,0f,0f),
                 new Vector3(0.0013f,0.0013f,0.0013f)
            )
        ));
            // Last group added. Zero position and zero rotation on Chest with a uniform scale of
            // 0.00356. A key that sorts after VendingMachine in the second run would go below this
            // entry.
            itemDisplayRules.Add(Modules.ItemDisplays.CreateDisplayRuleGroupWithRules(Modules.ItemDisplays.KeyAssets["VendingMachine"],
            Modules.ItemDisplays.CreateDisplayRuleByGuid("ea51a7445d66c9f49aeaf7dae9363e29", "Chest",
                 new Vector3(0f,0f,0f),
                 new Vector3(0f,0f,0f),
                 new Vector3(0.00356f,0.00356f,0.00356f)
            )
        ));
        }
    }
}
