/*
 * Fades one animator layer toward full weight while the utility slot holds the skill named
 * HelldiversJumpPack, and toward zero otherwise. Start hooks the slot's skill-change event, so
 * each swap recomputes the target and re-enables the component. Update finds the model's animator
 * and the CapeOverride layer lazily, steps the weight, and disables itself once it reaches the
 * target.
 */
using RoR2;
using UnityEngine;

namespace HelldiversMod.Survivors.Helldiver.Components
{
    //fades the CapeOverride animator layer in while the jump pack is the equipped utility, and out otherwise
    public class CapeOverrideDriver : MonoBehaviour
    {
        private const float fadeTime = 0.3f;

        private CharacterBody body;
        private GenericSkill utility;
        private Animator animator;
        private float weight;
        private float target;
        /// <summary>
        /// Stays at -1 until a layer named CapeOverride is found.
        /// </summary>
        private int layer = -1;

        private void Start()
        {
            body = GetComponent<CharacterBody>();
            utility = body != null && body.skillLocator ? body.skillLocator.utility : null;
            if (utility != null) utility.onSkillChanged += OnSkillChanged;
            Retarget();
        }

        private void OnDestroy()
        {
            // Unhooks the event so the slot no longer calls a destroyed driver.
            if (utility != null) utility.onSkillChanged -= OnSkillChanged;
        }

        private void OnSkillChanged(GenericSkill skill)
        {
            Retarget();
        }

        private void Retarget()
        {
            target = utility != null && utility.skillDef != null
                     && utility.skillDef.skillName == "HelldiversJumpPack"
                ? 1f : 0f;
            // Re-enabling restarts Update, so a swap during or after a fade moves toward the new
            // target.
            enabled = true;
        }

        private void Update()
        {
            if (!body) return;
            if (!animator)
            {
                ModelLocator locator = body.modelLocator;
                // Until the model, animator and layer exist, Update returns early and stays
                // enabled, retrying every frame.
                if (locator == null || locator.modelTransform == null) return;
                animator = locator.modelTransform.GetComponent<Animator>();
                if (!animator) return;
            }
            if (layer < 0)
            {
                for (int i = 0; i < animator.layerCount; i++)
                {
                    if (animator.GetLayerName(i) != "CapeOverride") continue;
                    layer = i;
                    break;
                }
                if (layer < 0) return;
            }

            // The step is 1/0.3 per second, so a full fade takes 0.3 s, about 0.056 per frame at
            // 60 fps. MoveTowards lands exactly on the target, which the equality check below
            // relies on.
            weight = Mathf.MoveTowards(weight, target, Time.deltaTime / fadeTime);
            animator.SetLayerWeight(layer, weight);
            if (weight == target) enabled = false;
        }
    }
}
