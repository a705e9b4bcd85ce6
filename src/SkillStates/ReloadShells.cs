using EntityStates;
using HelldiversMod.Survivors.Helldiver.Components;
using RoR2;
using RoR2.Artifacts;
using RoR2.Skills;
using RoR2.UI;
using UnityEngine;
using UnityEngine.Networking;

namespace HelldiversMod.Survivors.Helldiver.SkillStates
{
    // One shell per pass - each stock arriving chains into the next pass until the gun is full.
    // The first pass only sets the pace; the second plays the loading gesture, and a full load
    // ends on the finishing gesture.
    // Cancelling is free: each shell is already paid.
    public class ReloadShells : BaseState
    {
        public int loaded;
        public bool full;

        /// <summary>
        /// Shells after the first recharge at four times the base pace.
        /// </summary>
        private const float laterShellPace = 4f;

        private GenericSkill skill;
        private SkillDef gun;
        private int startStock;
        private bool next;

        public override void OnEnter()
        {
            base.OnEnter();
            skill = base.skillLocator.primary;
            gun = skill.skillDef;
            startStock = skill.stock;
            // Only the first pass resets the clock; later passes keep the recharge running.
            if (loaded == 0)
            {
                // The passive clock restarts when the reload begins.
                skill.rechargeStopwatch = 0f;
            }

            // Shells after the first load faster.
            var shotgun = (GunSkillDef)gun;
            shotgun.SetPace(skill, loaded > 0 ? laterShellPace : 1f);

            // Pass zero plays nothing; it only waits for the first shell.
            if (loaded == 0) return; // the first pass only sets the pace

            Util.PlaySound("Play_Punisher_ShellLoad", base.gameObject);
            var driver = base.GetComponent<HelldiversAnimatorDriver>();
            if (loaded == 1 && !full)
                driver.PlayShellLoad(shotgun.ReloadSpeed(skill));   // the loading gesture starts with shell one
            else if (loaded > 1 && full)
                driver.PlayShellLoadEnd();                           // the finishing gesture on a full load
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (!base.isAuthority) return;

            if (full || skill.skillDef != gun)
            {
                outer.SetNextStateToMain();
                return;
            }

            // The tube takes them one at a time - each stock arriving chains into the next pass.
            if (skill.stock > startStock)
            {
                // Full is decided here from the stock, so the next pass knows whether to play the
                // finishing gesture.
                outer.SetNextState(new ReloadShells { loaded = loaded + 1, full = skill.stock >= skill.maxStock });
            }
        }

        public override void ModifyNextState(EntityState nextState)
        {
            // Chaining into another pass keeps the pace and gesture; any other exit resets them.
            next = nextState is ReloadShells;
        }

        public override void OnExit()
        {
            if (!next)
            {
                ((GunSkillDef)gun).SetPace(skill, 1f);
                skill.rechargeStopwatch = 0f;
                // Cancelled mid-load: stop the reload gesture. A full load has already played its finish.
                if (loaded > 0 && !full)
                    base.GetComponent<HelldiversAnimatorDriver>().StopReload();
            }
            base.OnExit();
        }

        public override void OnSerialize(NetworkWriter writer)
        {
            base.OnSerialize(writer);
            // Sent as a byte, so loaded must stay within 0-255.
            writer.Write((byte)loaded);
            writer.Write(full);
        }

        public override void OnDeserialize(NetworkReader reader)
        {
            base.OnDeserialize(reader);
            loaded = reader.ReadByte();
            full = reader.ReadBoolean();
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.Any;
        }
    }
}
