using UnityEngine;
using RoR2;

namespace HelldiversMod.Survivors.Helldiver.Components
{
    public class HelldiverRecoil : MonoBehaviour
    {
        public RecoilProfile Profile { get; private set; } = RecoilProfile.Liberator;

        public Vector2 Kick { get; private set; }     // spring-smoothed weapon kick
        public Vector2 Sway { get; private set; }     // sustained sway while running
        public Vector2 Offset { get { return Kick + Sway; } }
        /// <summary>
        /// The crosshair reads its spread from here; Update rewrites it every frame.
        /// </summary>
        public float BarSpread { get; private set; }  // crosshair push this frame: 0..1, owned here

        private CharacterBody body;
        private AimAnimator aimAnimator;
        private AimAnimator.DirectionOverrideRequest aimOverride;

        private Vector2 target, vel;     // spring state: kick-target position + velocity
        private Vector2 punch;           // aim override body-punch (decays over ~100ms)
        private float pop;               // crosshair bar pop (kicks to 1, decays over 120ms)
        private float moveBlend;         // smoothed movement factor for sway (~150ms)
        private float swayClock;         // accumulated noise time
        private float noiseSeed;         // phase offset per body so squads sway independently
        private int remoteShot;          // shot counter for bodies without authority
        private float lastKickTime;

        private void Awake()
        {
            body = GetComponent<CharacterBody>();
            noiseSeed = Random.value * 100f;
        }

        /// <summary>
        /// Adds one shot's recoil kick from the given profile.
        /// </summary>
        public void AddKick(RecoilProfile profile, int shot)
        {
            if (profile == null) return;
            var authority = body != null && body.hasEffectiveAuthority;
            if (!authority)
            {
                // Bodies without authority count shots themselves; a gap of half a second or more
                // restarts the pattern at shot 0.
                remoteShot = Time.time - lastKickTime < 0.5f ? remoteShot + 1 : 0;
                lastKickTime = Time.time;
                shot = remoteShot;
            }
            Profile = profile;

            var e = profile.Entry(shot);
            var j = profile.jitter;
            e.x *= 1f + Random.Range(-j, j);
            e.y *= 1f + Random.Range(-j, j);

            // The kick target never exceeds maxKick in length, however fast shots arrive.
            target = Vector2.ClampMagnitude(target + e, profile.maxKick);
            pop = Mathf.Clamp01(pop + profile.barPop);
            punch += e * profile.bodyPunch;

            // Only the authoritative body makes the screen shake, so remote players do not shake
            // the local camera.
            if (authority && profile.shake > 0f)
                ShakeEmitter.CreateSimpleShakeEmitter(body.corePosition, new Wave { amplitude = profile.shake, frequency = 22f, cycleOffset = 0f }, 0.12f, 12f, true);
        }

        /// <summary>Turns the fire ray by the current weapon kick.</summary>
        public Ray Kicked(Ray aim)
        {
            var o = Offset;
            if (o.sqrMagnitude < 1e-6f) return aim;
            return new Ray(aim.origin, Turn(aim.direction, o));
        }

        /// <summary>Point a direction up/down/left/right around its own axes.</summary>
        public static Vector3 Turn(Vector3 dir, Vector2 offset)
        {
            var right = Vector3.Cross(Vector3.up, dir);
            // When aiming straight up or down the cross product vanishes, so world right is used
            // as the pitch axis.
            if (right.sqrMagnitude < 1e-6f) right = Vector3.right;
            right.Normalize();
            // Offset x pitches around the horizontal right axis, and offset y yaws around world
            // up.
            return Quaternion.AngleAxis(offset.y, Vector3.up) * Quaternion.AngleAxis(-offset.x, right) * dir;
        }

        private void Update()
        {
            // Capping dt at 50 ms keeps one long frame from making the explicit spring blow up.
            var dt = Mathf.Min(Time.deltaTime, 0.05f);
            var p = Profile;

            // spring toward target: stiff enough to read as instant, damped so it never jitters
            var w = p.stiffness;
            // Critical damping is 2√k; profile damping scales it, so 1 settles with no overshoot.
            var c = 2f * Mathf.Sqrt(w) * p.damping;
            var force = -w * target - c * vel;
            vel += force * dt;
            var next = target + vel * dt;
            // Snapping to zero once nearly at rest stops endless tiny drift.
            if (next.sqrMagnitude < 1e-6f && vel.sqrMagnitude < 1e-4f) { next = Vector2.zero; vel = Vector2.zero; }
            target = next;

            // The response time-constant is riseTime, floored at 5 ms; Kick closes about 63
            // percent of the gap per riseTime.
            Kick = Vector2.Lerp(Kick, target, 1f - Mathf.Exp(-dt / Mathf.Max(0.005f, p.riseTime)));

            pop = Mathf.MoveTowards(pop, 0f, dt / 0.12f);
            punch = Vector2.Lerp(punch, Vector2.zero, 1f - Mathf.Exp(-dt / 0.045f));

            // sway: moving state with smooth ramp — no hard snap
            float move = 0f;
            // Only the authoritative body reads input, so remote bodies never sway.
            if (body != null && body.inputBank != null && body.hasEffectiveAuthority)
                move = Mathf.Clamp01(body.inputBank.moveVector.magnitude);
            moveBlend = Mathf.MoveTowards(moveBlend, move, dt / 0.15f);
            var nervous = 0f;
            if (moveBlend > 0f)
            {
                swayClock += dt;
                var amp = p.moveSway * moveBlend;
                // layered noise reads as a drifting mechanical bob instead of jitter
                var x = Noise(swayClock * 1.9f, noiseSeed) + 0.5f * Noise(swayClock * 5.3f, noiseSeed + 7f);
                var y = Noise(swayClock * 1.4f, noiseSeed + 31f) + 0.5f * Noise(swayClock * 4.1f, noiseSeed + 53f);
                Sway = new Vector2(x * amp * 0.7f, y * amp);
                nervous = 0.5f + 0.5f * Noise(swayClock * 2.7f, noiseSeed + 11f);
            }
            else Sway = Vector2.zero;

            // Kick adds spread in proportion to its size; at two-thirds of maxKick this term alone
            // is full spread.
            var firing = Mathf.Clamp01(Kick.magnitude / Mathf.Max(0.01f, p.maxKick) * 1.5f);
            BarSpread = Mathf.Clamp01(firing + pop + p.moveBars * moveBlend * (0.6f + 0.4f * nervous));
        }

        private void Start()
        {
            var anim = body && body.modelLocator ? body.modelLocator.modelTransform : null;
            aimAnimator = anim ? anim.GetComponent<AimAnimator>() : null;
            if (aimAnimator != null)
                aimOverride = aimAnimator.RequestDirectionOverride(FollowedAim);
        }

        private Vector3 FollowedAim()
        {
            var aim = body != null && body.inputBank != null ? body.inputBank.aimDirection : transform.forward;
            // Punch is added on top of the followed offset so the visible body jolts briefly on
            // each shot.
            var o = Offset * Profile.bodyFollow + punch;
            if (o.sqrMagnitude < 1e-6f) return aim;
            return Turn(aim, o);
        }

        private void OnDestroy()
        {
            aimOverride?.Dispose();
        }

        private static float Noise(float t, float seed)
        {
            // Turns Perlin output from 0..1 into -1..1 so sway is centred on zero.
            return (Mathf.PerlinNoise(t, seed) - 0.5f) * 2f;
        }

    }
}
