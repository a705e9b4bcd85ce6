/*
 * Shows the object's renderers for a timed window each time it is enabled: they start visible, or
 * hidden until showAfter if that is positive, and are hidden once delay seconds have passed.
 */
using UnityEngine;

namespace HelldiversMod.Survivors.Helldiver.Components {
    public class HideRendererAfterDelay : MonoBehaviour {
        public float delay = 2f;
        public float showAfter = 0f;

        private Renderer[] renderers;

        private void Awake() {
            // Inactive children are included so renderers that turn on later are still controlled.
            renderers = GetComponentsInChildren<Renderer>(true);
        }

        private void OnEnable() {
            SetRenderersEnabled(showAfter <= 0f);
            // Pending calls from an earlier enable are cancelled so a re-enable restarts both
            // timers rather than stacking them.
            CancelInvoke(nameof(HideRenderer));
            CancelInvoke(nameof(ShowRenderer));
            if (showAfter > 0f) Invoke(nameof(ShowRenderer), showAfter);
            // Both timers count from the same moment, so a showAfter larger than delay runs the
            // hide first and leaves the renderers visible afterwards.
            Invoke(nameof(HideRenderer), delay);
        }

        private void OnDisable() {
            CancelInvoke(nameof(HideRenderer));
            CancelInvoke(nameof(ShowRenderer));
        }

        private void ShowRenderer() {
            SetRenderersEnabled(true);
        }

        private void HideRenderer() {
            SetRenderersEnabled(false);
        }

        private void SetRenderersEnabled(bool enabled) {
            if (renderers == null) {
                return;
            }

            for (int i = 0; i < renderers.Length; i++) {
                if (renderers[i] != null) {
                    renderers[i].enabled = enabled;
                }
            }
        }
    }
}
