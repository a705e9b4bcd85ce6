/*
 * Fades the Animator's "Gesture" layer in while that layer is playing, or moving to, any state
 * other than "Empty", and fades it out otherwise. The layer index is searched for every frame
 * until it is found, then cached.
 */
using UnityEngine;

namespace HelldiversMod.Survivors.Helldiver.Components
{
    public class GestureFade : MonoBehaviour
    {
        private const float fadeTime = 0.2f;

        private Animator animator;
        private int layer = -1;
        private float weight;

        private void Start()
        {
            animator = GetComponent<Animator>();
        }

        private void Update()
        {
            if (!animator) return;
            if (layer < 0)
            {
                for (int i = 0; i < animator.layerCount; i++)
                    if (animator.GetLayerName(i) == "Gesture") { layer = i; break; }
                if (layer < 0) return;
            }
            AnimatorStateInfo next = animator.GetNextAnimatorStateInfo(layer);
            bool active = !animator.GetCurrentAnimatorStateInfo(layer).IsName("Empty")
                          || (next.fullPathHash != 0 && !next.IsName("Empty"));
            // The step of deltaTime / 0.2 moves the weight across the full 0 to 1 range in 0.2 s.
            weight = Mathf.MoveTowards(weight, active ? 1f : 0f, Time.deltaTime / fadeTime);
            animator.SetLayerWeight(layer, weight);
        }
    }
}
