/*
 * Starts the emote when the local player presses 5, but not while Config.Typing() returns true.
 * The state only switches when the Body machine is in its ordinary movement state and the
 * character is grounded, so the emote cannot interrupt a skill or start in midair.
 */
using EntityStates;
using HelldiversMod.Survivors.Helldiver.SkillStates;
using HelldiversMod.Modules;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace HelldiversMod.Survivors.Helldiver.Components
{
    public class EmoteInput : MonoBehaviour
    {
        private CharacterBody body;
        private EntityStateMachine bodyMachine;

        private void Start()
        {
            body = GetComponent<CharacterBody>();
            bodyMachine = EntityStateMachine.FindByCustomName(gameObject, "Body");
        }

        private void Update()
        {
            if (!body || bodyMachine == null) return;
            if (!body.hasEffectiveAuthority || !body.isPlayerControlled) return;

            if (!Input.GetKeyDown(KeyCode.Alpha5) || Config.Typing()) return;
            if (!(bodyMachine.state is GenericCharacterMain)) return;

            CharacterMotor motor = body.characterMotor;
            if (motor == null || !motor.isGrounded) return;

            bodyMachine.SetNextState(new EmoteState());
        }
    }
}
