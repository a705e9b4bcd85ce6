/*
 * Registers the Helldiver's entity-state types by passing each one to Content.AddEntityState
 * inside HelldiversStates.Init. There are 35 calls in all: 32 for types under SkillStates and 3
 * for the hellpod types under Components. Each call is independent of the others. Nothing here
 * runs until Init is called, so the caller decides when registration happens.
 */
using HelldiversMod.Modules;

namespace HelldiversMod.Survivors.Helldiver {
    public static class HelldiversStates {
        /// <summary>
        /// A new state class is registered only if it gets its own call in this list. The method
        /// adds no checks, so listing a type twice passes it to Content.AddEntityState twice.
        /// </summary>
        public static void Init() {
            Content.AddEntityState(typeof(SkillStates.Shoot));
            Content.AddEntityState(typeof(SkillStates.ShootCoyote));
            Content.AddEntityState(typeof(SkillStates.ShootPunisher));
            Content.AddEntityState(typeof(SkillStates.Roll));
            Content.AddEntityState(typeof(SkillStates.DiveRoll));
            Content.AddEntityState(typeof(SkillStates.ThrowBomb));
            Content.AddEntityState(typeof(SkillStates.CookGrenade));
            Content.AddEntityState(typeof(SkillStates.ThrowSmoke));
            Content.AddEntityState(typeof(SkillStates.ThrowStun));
            Content.AddEntityState(typeof(SkillStates.StimPack));
            Content.AddEntityState(typeof(SkillStates.SEAFBayRun));
            Content.AddEntityState(typeof(SkillStates.SEAFStimAlly));
            Content.AddEntityState(typeof(SkillStates.SEAFSalute));
            Content.AddEntityState(typeof(SkillStates.EmoteState));
            Content.AddEntityState(typeof(SkillStates.HellpodSalute));
            // These three hellpod states belong to the Components namespace, not SkillStates, so
            // their typeof has to name that namespace.
            Content.AddEntityState(typeof(Components.HellpodDescent));
            Content.AddEntityState(typeof(Components.HellpodLanded));
            Content.AddEntityState(typeof(Components.HellpodRelease));
            Content.AddEntityState(typeof(SkillStates.JumpPack));
            Content.AddEntityState(typeof(SkillStates.StratagemUplinkState));
            Content.AddEntityState(typeof(SkillStates.ShieldRelayDeployed));
            Content.AddEntityState(typeof(SkillStates.StratagemArmedState));
            Content.AddEntityState(typeof(SkillStates.ThrowBeacon));
            Content.AddEntityState(typeof(SkillStates.ShootMGTurret));
            Content.AddEntityState(typeof(SkillStates.ShootACTurret));
            Content.AddEntityState(typeof(SkillStates.ShootMortarTurret));
            Content.AddEntityState(typeof(SkillStates.ShootFlameTurret));
            Content.AddEntityState(typeof(SkillStates.ShootRecoilless));
            Content.AddEntityState(typeof(SkillStates.ShootAutocannon));
            Content.AddEntityState(typeof(SkillStates.ShootLexington));
            Content.AddEntityState(typeof(SkillStates.ShootBreaker));
            Content.AddEntityState(typeof(SkillStates.ShootDominator));
            Content.AddEntityState(typeof(SkillStates.ShootDiligenceCS));
            Content.AddEntityState(typeof(SkillStates.Reload));
            Content.AddEntityState(typeof(SkillStates.ReloadShells));
        }
    }
}
