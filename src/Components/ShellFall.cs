/*
 * Animates a pooled effect shell falling from the effect's start point to its origin. It stays
 * hidden until the effect's data arrives, is placed and scaled once, is then moved in a straight
 * line over fallTime seconds, and is hidden again once it lands.
 */
using UnityEngine;
using RoR2;

namespace HelldiversMod.Survivors.Helldiver.Components
{
    public class ShellFall : MonoBehaviour
    {
        public const float fallTime = 0.45f;

        Renderer[] renderers;
        Vector3 baseScale = Vector3.one;
        Vector3 from, to;
        float age;
        bool ready;

        void Awake()
        {
            // Includes inactive children, so every renderer can be hidden and shown together.
            renderers = GetComponentsInChildren<Renderer>(true);

            if (transform.childCount > 0)
                baseScale = transform.GetChild(0).localScale;
        }

        void OnEnable()
        {
            // Reset on every enable, so a reused instance starts a new fall.
            age = 0f;
            ready = false;

            SetVisible(false);
        }

        void Update()
        {
            if (!ready)
            {
                var fx = GetComponent<EffectComponent>();
                // Waits frame by frame until the effect data is set.
                if (fx == null || fx.effectData == null) return;

                from = fx.effectData.start;  // where the shell starts
                to = fx.effectData.origin;  // where it lands

                // A scale of zero or less falls back to 1.
                float scale = fx.effectData.scale > 0 ? fx.effectData.scale : 1f;

                if (transform.childCount > 0)
                    transform.GetChild(0).localScale = baseScale * scale;

                transform.position = from;
                transform.rotation = Quaternion.LookRotation((to - from).normalized, Vector3.up);

                // shown only once it has been placed
                SetVisible(true);

                ready = true;
            }

            age += Time.deltaTime;

            // Fraction of the fall done: at age 0.225 the shell is halfway. At t of 1 or more it
            // is pinned to the landing point and hidden.
            float t = age / fallTime;
            if (t >= 1f)
            {
                transform.position = to;
                SetVisible(false);
                return;
            }

            transform.position = Vector3.LerpUnclamped(from, to, t);
        }

        void SetVisible(bool on)
        {
            if (renderers == null) return;

            foreach (var r in renderers)
                if (r) r.enabled = on;
        }
    }
}
