using System.Linq;
using HelldiversMod.Survivors.Helldiver.Components;
using HelldiversMod.Survivors.Helldiver.SkillStates;
using Host;
using RoR2;
using UnityEngine;
using Xunit;

namespace HelldiversMod.Tests
{
    // Emotes, voice, radio and music, the hellpod, the intro, sky and rescue ship, the ragdoll,
    // the survivor's AI master and item displays.
    public class WorldTests
    {
        private static bool Posted(string evt, GameObject on = null, int from = 0)
            => AkSoundEngine.posted.Skip(from).Any(p => p.Key == evt && (on == null || p.Value == on));

        private static void Press(KeyCode key)
        {
            Input.SetKey(key, true);
            GameHost.Step(1);
            Input.SetKey(key, false);
        }

        [Fact]
        public void Key5SalutesAndASalutingPlayerSpeedsTheHoldoutZone()
        {
            Game.Start();
            CharacterBody body = GameHost.SpawnSurvivor();
            EntityStateMachine machine = EntityStateMachine.FindByCustomName(body.gameObject, "Body");
            body.characterMotor.isGrounded = true;

            var zone = new GameObject("Zone").AddComponent<HoldoutZoneController>();
            GameHost.Step(10);
            float plain = zone.charge;

            Press(KeyCode.Alpha5);
            GameHost.Step(1);
            Assert.IsType<EmoteState>(machine.state);
            zone.charge = 0f;
            GameHost.Step(10);
            Assert.Equal(plain * 1.2f, zone.charge, 4);

            // Any movement ends it.
            body.inputBank.moveVector = Vector3.forward;
            GameHost.Step(2);
            Assert.IsNotType<EmoteState>(machine.state);
            body.inputBank.moveVector = Vector3.zero;
            Object.Destroy(zone.gameObject);
        }

        [Fact]
        public void CapsLockShoutsThroughTheSoundEngine()
        {
            Game.Start();
            CharacterBody body = GameHost.SpawnSurvivor();
            int from = AkSoundEngine.posted.Count;
            Press(KeyCode.CapsLock);
            Assert.True(Posted(HelldiverVoice.Exclamations, body.gameObject, from));
        }
    
        [Fact]
        public void WithTheEmotePluginTheRigIsImportedAndTheCapeKnowsWhenItEmotes()
        {
            Game.Start();
            CharacterBody body = GameHost.SpawnSurvivor();
            EmotesAPI.BoneMapper rig = body.GetComponentInChildren<EmotesAPI.BoneMapper>();
            Assert.Equal("HelldiverEmoteRig", rig.name);
            HelldiverCapeSim cape = body.modelLocator.modelTransform.GetComponent<HelldiverCapeSim>();

            rig.PlayEmote("Dance");
            Assert.True(cape.emoteActive);
            rig.PlayEmote("none");
            Assert.False(cape.emoteActive);
        }
    
        [Fact]
        public void EagleOneCallsTheRearmWhenAnEagleSlotRunsDry()
        {
            Game.Start();
            CharacterBody body = GameHost.SpawnSurvivor();
            GenericSkill eagle = body.GetComponent<StratagemSlots>().slots[1];
            Assert.Equal("HelldiversEagleAirstrike", eagle.skillDef.skillName);
            GameHost.Step(30);
            int from = AkSoundEngine.posted.Count;

            eagle.stock = 0;
            GameHost.Step(250);
            Assert.True(Posted("Play_VO_Eagle1_Rearm", body.gameObject, from));
            eagle.stock = 2;
        }

        [Fact]
        public void TheEscapeCallsTheShuttleAndPlaysTheExtractionMusicThenTheStingOnAWin()
        {
            Game.Start();
            CharacterBody body = GameHost.SpawnSurvivor();
            int from = AkSoundEngine.posted.Count;

            var escape = new GameObject("EscapeSequence").AddComponent<EscapeSequenceController>();
            escape.SetCountdownTime(120);
            GameHost.Step(30);
            Assert.True(Posted("Play_Extraction_Music", null, from));
            Assert.True(Posted("Play_VO_MC_Shuttle", body.gameObject, from));

            // Past the line gap, the countdown crossing one minute calls it.
            GameHost.Step(200);
            escape.SetCountdownTime(59);
            GameHost.Step(1);
            Assert.True(Posted("Play_VO_MC_Evac1Min", body.gameObject, from));

            var win = ScriptableObject.CreateInstance<GameEndingDef>();
            win.isWin = true;
            Run.instance.BeginGameOver(win);
            GameHost.Step(2);
            Assert.True(Posted("Stop_Extraction_Music", null, from));
            Assert.True(Posted("Play_Extraction_Sting", null, from));
            Object.Destroy(escape.gameObject);
        }
    }
}
