using EntityStates;
using HelldiversMod.Modules;
using HelldiversMod.Survivors.Helldiver.Components;
using KinematicCharacterController;
using RoR2;
using RoR2.EntityLogic;
using RoR2.Networking;
using RoR2.Orbs;
using RoR2.Projectile;
using RoR2.Skills;
using RoR2.UI;
using RoR2.Artifacts;
using RoR2.Mecanim;
using R2API.Networking.Interfaces;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;

namespace HelldiversMod.Survivors.Helldiver.SkillStates
{
    // Jump pack: a vertical launch, a fall, then a brake near the ground so he touches down
    // at landSpeed. The stick steers the flight the whole way.
    public class JumpPack : BaseSkillState
    {
        private enum Phase { Ascent, Fall, Brake } // climb up, fall, then brake near the ground

        public static float launchVelocity = 28f;
        public static float ascentGravity = 18f;
        public static float fallGravity = 20f;
        public static float maxFallSpeed = 28f;   // cap on the fall speed
        public static float brakeDecel = 20f;     // the brake slows the fall down to landSpeed
        public static float landSpeed = 4.5f;     // what's left when you reach the ground
        public static float boost = 10f;    // added to the flight speed on launch
        public static float steer = 1f;     // how hard the stick pulls the flight, 0..1 x acceleration

        private static readonly int GroundMask = LayerIndex.world.mask;

        private float velocityY;
        private Vector3 flight;      // ground speed, steerable - run speed in, boosted on launch
        private float flightMax;     // run speed floor / launch speed, whichever is higher
        private float steerAccel;    // per-second pull toward the stick, right up to the cap
        private float airControl;    // his own, put back when the state ends
        private Phase phase;
        private Animator animator;
        private HelldiversAnimatorDriver driver;

        public override void OnEnter()
        {
            base.OnEnter();

            // The launch ungrounds him.
            base.characterMotor.Motor.ForceUnground(0.1f);
            base.characterMotor.disableAirControlUntilCollision = false;
            animator = base.GetModelAnimator();
            driver = base.characterBody.GetComponent<HelldiversAnimatorDriver>();

            velocityY = launchVelocity;
            phase = Phase.Ascent;

            // The flight takes the speed you came in at, capped at twice the run speed, then
            // adds a boost on top - and the stick still steers it.
            if (base.isAuthority)
            {
                Vector3 ground = base.characterMotor.velocity;
                ground.y = 0f;
                float inGround = ground.magnitude;
                // The stat already includes sprint while sprinting; when walking, the sprint
                // multiplier is applied so runSpeed is always a sprint speed.
                float runSpeed = base.characterBody.isSprinting ? base.characterBody.moveSpeed : base.characterBody.moveSpeed * base.characterBody.sprintingSpeedMultiplier;
                // Sprint multiplier back out, so flight max tracks his base run speed.
                float baseRun = runSpeed / Mathf.Max(base.characterBody.sprintingSpeedMultiplier, 0.01f);
                // A boost scaled by how fast you came in: standing still gets none, at or above
                // run speed gets the full 10.
                float start = Mathf.Min(inGround, runSpeed * 2f) + boost * Mathf.Clamp01(inGround / runSpeed);
                // Standing start gives no flight; the stick builds it up afterwards.
                flight = inGround > 0.1f ? (ground / inGround) * start : Vector3.zero;
                flightMax = Mathf.Max(start, baseRun);
                steerAccel = base.characterMotor.acceleration * base.characterMotor.airControl;
                airControl = base.characterMotor.airControl;
                // Air control is zeroed so the motor's own steering does not fight the flight; it
                // is put back on exit.
                base.characterMotor.airControl = 0f;
            }

            Util.PlaySound("Play_JumpPack_Ignite", base.gameObject);
            if (base.isAuthority && Random.value < 0.5f) HelldiverVoice.Request(base.characterBody, "Play_VO_Jumppack", 10f);
            if (HelldiversAssets.smokeFxPrefab != null)
            {
                exhaust = Object.Instantiate(HelldiversAssets.smokeFxPrefab, base.characterBody.footPosition, Quaternion.identity).GetComponent<ParticleSystem>();
                ExhaustBurst(8, 0.22f, 0.38f, 3.0f); // the launch pop - bigger than the brake's
            }
        }

        // Smoke from the pack: bursts at launch, brake and landing, and a steady trail while braking.
        private ParticleSystem exhaust;
        private float trailTimer;

        private void ExhaustBurst(int count, float sizeMin, float sizeMax, float push)
        {
            if (exhaust == null)
            {
                return;
            }
            Vector3 foot = base.characterBody.footPosition;
            for (int i = 0; i < count; i++)
            {
                Vector2 flat = Random.insideUnitCircle.normalized;
                Vector3 spread = new Vector3(flat.x, 0f, flat.y);
                exhaust.Emit(new ParticleSystem.EmitParams
                {
                    position = foot + spread * Random.Range(0.2f, 0.5f),
                    velocity = spread * push + Vector3.down * 0.5f,
                    startLifetime = Random.Range(0.6f, 1.1f),
                    startSize = Random.Range(sizeMin, sizeMax),
                }, 1);
            }
        }

        private float BrakeDistanceNeeded()
        {
            float down = -velocityY;
            // From v² = u² + 2ad: the distance to slow from the fall speed to landSpeed; at 28
            // down it is (784 - 20.25) / 40 ≈ 19.1.
            return down <= landSpeed ? 0f : (down * down - landSpeed * landSpeed) / (2f * brakeDecel);
        }

        private float HeightAboveGround()
        {
            if (Physics.Raycast(base.transform.position + Vector3.up * 0.5f, Vector3.down, out RaycastHit hit, 200f, GroundMask, QueryTriggerInteraction.Ignore))
            {
                // The ray starts 0.5 above the body, so that offset is taken back out.
                return Mathf.Max(0f, hit.distance - 0.5f);
            }
            // Nothing hit within 200: treat it as far up, so no brake starts.
            return 200f;
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (NetworkServer.active)
            {
                base.characterBody.AddTimedBuff(JunkContent.Buffs.IgnoreFallDamage, 0.25f, 1);
            }

            switch (phase)
            {
                case Phase.Ascent:
                    // With launch 28 and gravity 18, the climb lasts about 1.56 s before the fall
                    // begins.
                    velocityY -= ascentGravity * Time.fixedDeltaTime;
                    if (velocityY <= 0f)
                    {
                        velocityY = 0f;
                        phase = Phase.Fall;
                    }
                    break;
                case Phase.Fall:
                    velocityY = Mathf.Max(velocityY - fallGravity * Time.fixedDeltaTime, -maxFallSpeed);
                    // Brake once the ground is within braking distance.
                    if (HeightAboveGround() <= BrakeDistanceNeeded() + 0.8f && velocityY < -landSpeed)
                    {
                        phase = Phase.Brake;
                        Util.PlaySound("Play_JumpPack_Ignite", base.gameObject);
                        ExhaustBurst(6, 0.18f, 0.3f, 2f);
                    }
                    break;
                case Phase.Brake:
                    // The brake slows the fall but never below landSpeed, so he keeps coming down.
                    velocityY = Mathf.Min(velocityY + brakeDecel * Time.fixedDeltaTime, -landSpeed);
                    // Still far above the ground: fall again instead of crawling down at landSpeed.
                    if (velocityY <= -landSpeed + 0.1f && HeightAboveGround() > BrakeDistanceNeeded() + 6f)
                    {
                        phase = Phase.Fall;
                    }
                    break;
            }

            if (exhaust != null && phase == Phase.Brake)
            {
                trailTimer += Time.fixedDeltaTime;
                if (trailTimer >= 0.1f)
                {
                    trailTimer = 0f;
                    exhaust.Emit(new ParticleSystem.EmitParams
                    {
                        position = base.characterBody.corePosition + Vector3.down * 0.4f,
                        velocity = Vector3.down * 1.5f,
                        startLifetime = Random.Range(0.35f, 0.6f),
                        startSize = Random.Range(0.14f, 0.26f),
                    }, 1);
                }
            }

            if (!base.isAuthority) return;

            // The 0.4 s wait lets the launch clear the floor before landing can end the state.
            if (base.fixedAge > 0.4f && base.characterMotor.isGrounded)
            {
                outer.SetNextStateToMain();
                return;
            }

            if (base.inputBank != null)
            {
                // The stick steers the flight toward where you're pointing, up to the ceiling.
                Vector3 stick = base.inputBank.moveVector;
                stick.y = 0f;
                // Steering adds speed but never past flightMax, so it cannot build up without
                // limit.
                flight = Vector3.ClampMagnitude(flight + stick * (steerAccel * steer * Time.fixedDeltaTime), flightMax);
            }
            Vector3 v = new Vector3(flight.x, 0f, flight.z);
            base.characterMotor.velocity = v;

            if (base.characterDirection != null && v.sqrMagnitude > 0.1f)
            {
                base.characterDirection.moveVector = v.normalized;
            }

            if (driver != null)
            {
                // The driver, when present, owns upSpeed; otherwise the animator is set directly.
                driver.UpSpeedOverride = velocityY;
            }
            else if (animator != null)
            {
                animator.SetFloat("upSpeed", velocityY);
            }
            // The vertical motion goes through rootMotion, as in Roll.
            base.characterMotor.rootMotion.y += velocityY * Time.fixedDeltaTime;
        }

        public override void OnExit()
        {
            base.OnExit();
            Util.PlaySound("Play_JumpPack_Land", base.gameObject);

            ExhaustBurst(6, 0.16f, 0.28f, 2f);
            if (exhaust != null)
            {
                // The emitter is detached - clean it up once the last burst has faded.
                Object.Destroy(exhaust.gameObject, 3f);
            }

            if (driver != null)
            {
                driver.UpSpeedOverride = null;
            }
            base.characterMotor.rootMotion = Vector3.zero; // drop any leftover vertical motion
            base.characterMotor.disableAirControlUntilCollision = false;
            if (base.isAuthority)
            {
                // Only the authority zeroed air control, so only it restores the saved value.
                base.characterMotor.airControl = airControl;
            }
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.PrioritySkill;
        }
    }
}
