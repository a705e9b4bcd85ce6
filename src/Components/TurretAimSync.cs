/*
 * Each server physics step, recomputes whether the owner's AI has a qualifying target and marks
 * the object dirty only when that answer flips. The single bool is the entire serialized state,
 * and clients take it from deserialization. The AI is found through the body's master and cached
 * once found.
 */
using RoR2;
using RoR2.CharacterAI;
using UnityEngine;
using UnityEngine.Networking;

namespace HelldiversMod.Survivors.Helldiver.Components
{
    // Networks whether the owner's AI has a target to track (within range, if one is set), so clients know when to idle-sweep.
    public class TurretAimSync : NetworkBehaviour
    {
        public bool Tracking { get; private set; }
        public float range; // squared against squared distance, no sqrt; 0 = any current enemy

        private CharacterBody body;
        private BaseAI ai;

        void Awake()
        {
            body = GetComponent<CharacterBody>();
        }

        void FixedUpdate()
        {
            // Only the server evaluates targets; clients learn the result through OnDeserialize.
            if (!NetworkServer.active) return;

            if (ai == null)
            {
                if (body == null || body.master == null) return;
                ai = body.master.GetComponent<BaseAI>();
                if (ai == null) return;
            }

            bool want = ai.currentEnemy != null && ai.currentEnemy.gameObject != null;
            if (want && range > 0f)
            {
                Vector3 to = (ai.currentEnemy.characterBody ? ai.currentEnemy.characterBody.corePosition : ai.currentEnemy.gameObject.transform.position) - body.corePosition;
                // Example: range 50 accepts an enemy whose core is within 50 units, a squared
                // distance of 2500 or less.
                want = to.sqrMagnitude <= range * range;
            }

            // Setting the dirty bit only on a change means nothing is sent while the state holds.
            if (want == Tracking) return;
            Tracking = want;
            SetDirtyBit(1);
        }

        public override bool OnSerialize(NetworkWriter writer, bool initialState)
        {
            // The same single bool is written for initial and delta updates alike.
            writer.Write(Tracking);
            return true;
        }

        public override void OnDeserialize(NetworkReader reader, bool initialState)
        {
            bool v = reader.ReadBoolean();
            // The value is read before the server check so the stream is fully consumed; the host
            // keeps its own computed value.
            if (NetworkServer.active) return;
            Tracking = v;
        }
    }
}
