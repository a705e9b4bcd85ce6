/*
 * Keeps a count of recent primary shots and keeps the stratagem slots and the gun's magazine in
 * step with the body's stats. Awake subscribes to the body's stat recalculation, which copies the
 * utility skill's cooldown scale and flat reduction onto each stratagem slot and resizes stock
 * with Refit. While the NoCooldowns buff is active, stratagems keep the scale from before the
 * buff, and FixedUpdate adds extra recharge time. NotifyShot and FixedUpdate together count shots
 * until a pause of recoilResetDelay.
 */
using RoR2;
using UnityEngine;

namespace HelldiversMod.Survivors.Helldiver.Components
{
    internal class HelldiversWeaponComponent : MonoBehaviour
    {
        public float recoilResetDelay = 0.35f; // Time of not shooting to count as resetting recoil.
        public int ConsecutiveShots { get; private set; }

        /// <summary>
        /// Without a utility skill, each AlienHead multiplies the scale by 0.75, so two give
        /// 0.5625. With a utility skill, its cooldownScale is used and multiplied by 1.5 when any
        /// UtilitySkillMagazine is held; for example, 0.75 becomes 1.125.
        /// </summary>
        public static float GetItemCooldownScale(CharacterBody body)
        {
            if (!body) return 1f;

            GenericSkill utility = body.skillLocator ? body.skillLocator.utility : null;
            if (!utility)
            {
                int alienHeads = body.inventory ? body.inventory.GetItemCountEffective(RoR2Content.Items.AlienHead) : 0;
                return Mathf.Pow(0.75f, alienHeads);
            }

            float scale = utility.cooldownScale;

            if (body.inventory && body.inventory.GetItemCountEffective(RoR2Content.Items.UtilitySkillMagazine) > 0)
            {
                scale *= 1.5f;
            }

            return scale;
        }

        /// <summary>
        /// The item scale from the last recalculation made without NoCooldowns, used while that
        /// buff is active.
        /// </summary>
        private float calmItemScale = 1f;
        /// <summary>
        /// Last known maxStock of each slot, which Refit compares with the new maximum.
        /// </summary>
        private readonly int[] charges = new int[StratagemSlots.Count];

        private CharacterBody body;
        private StratagemSlots stratagemSlots;
        private float timeSinceLastShot;
        private int magazine;

        private void Awake()
        {
            body = GetComponent<CharacterBody>();
            stratagemSlots = GetComponent<StratagemSlots>();
            // body is used without a null check here and in OnDestroy, so the object needs a
            // CharacterBody.
            body.onRecalculateStats += OnRecalculateStats;
        }

        private void OnDestroy()
        {
            body.onRecalculateStats -= OnRecalculateStats;
        }

        private void OnRecalculateStats(CharacterBody _)
        {
            float itemScale = GetItemCooldownScale(body);
            bool frenzy = body.HasBuff(RoR2Content.Buffs.NoCooldowns);

            if (!frenzy) calmItemScale = itemScale;

            if (stratagemSlots)
            {
                int voidMagazines = body.inventory ? body.inventory.GetItemCountEffective(DLC1Content.Items.EquipmentMagazineVoid) : 0;
                // Each void equipment magazine multiplies the scale by lysateStratagemCooldown
                // once, so two apply that value squared.
                float stratagemScale = (frenzy ? calmItemScale : itemScale) * Mathf.Pow(HelldiversStaticValues.lysateStratagemCooldown, voidMagazines);

                GenericSkill utility = body.skillLocator.utility;
                float flat = utility ? utility.flatCooldownReduction : 0f;

                for (int i = 0; i < stratagemSlots.slots.Length; i++)
                {
                    GenericSkill slot = stratagemSlots.slots[i];
                    if (slot == null) continue;

                    slot.cooldownScale = stratagemScale;
                    slot.flatCooldownReduction = flat;
                    // Stratagem slots take no bonus stock from the body.
                    slot.SetBonusStockFromBody(0);

                    Refit(slot, ref charges[i]);
                }
            }

            GenericSkill primary = body.skillLocator.primary;
            if (primary && primary.skillDef is GunSkillDef)
            {
                Refit(primary, ref magazine);
            }
            else
            {
                magazine = 0;
            }
        }

        /// <summary>
        /// A skill that was full (stock at least the old size) and whose maximum grew is refilled
        /// to the new maximum; stock above a smaller maximum is cut down to it. Example: size 2 and
        /// stock 2 with a new max of 3 gives stock 3, but stock 1 stays 1.
        /// </summary>
        private static void Refit(GenericSkill slot, ref int size)
        {
            int max = slot.maxStock;

            if (slot.stock >= size && max > size) slot.stock = max;
            else if (slot.stock > max) slot.stock = max;

            size = max;
        }

        private void RunFrenzyClock()
        {
            if (!stratagemSlots || !body.HasBuff(RoR2Content.Buffs.NoCooldowns)) return;

            // Example: a speed of 2 adds one extra fixedDeltaTime of recharge per tick, which
            // doubles the rate. A speed of 1 or below adds nothing.
            float dt = (HelldiversStaticValues.brainstalksStratagemSpeed - 1f) * Time.fixedDeltaTime;
            if (dt <= 0f) return;

            foreach (GenericSkill slot in stratagemSlots.slots)
            {
                if (slot) slot.RunRecharge(dt);
            }
        }

        private void FixedUpdate()
        {
            RunFrenzyClock();

            // The count resets once recoilResetDelay passes with no NotifyShot.
            if (ConsecutiveShots > 0)
            {
                timeSinceLastShot += Time.fixedDeltaTime;

                if (timeSinceLastShot >= recoilResetDelay)
                {
                    ConsecutiveShots = 0;
                }
            }
        }

        public void NotifyShot()
        {
            timeSinceLastShot = 0f;
            ConsecutiveShots++;
        }
    }
}
