/*
 * Adds a stratagem row to a loadout panel, with one icon button per stratagem slot and a separate
 * edit button, each opening StratagemPicker at a slot. Build must run first: it caches the panel,
 * profile and body, and maps each slot to its index among the body's GenericSkill components, the
 * index the profile's body loadout uses for skill variants. Refresh reads the chosen variant for
 * every slot and updates icons and tooltips; it runs at the end of Build and whenever the global
 * loadout-changed event fires for the same profile. Clear removes the handler and the row, and
 * OnDestroy also removes the handler.
 */
using R2API;
using RoR2;
using RoR2.Skills;
using RoR2.UI;
using System;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace HelldiversMod.Survivors.Helldiver.Components
{
    // row for the loadout manage panel. LoadoutPickerController only builds rows for the default skill
    // families, so our primaries never show up otherwise
    public class StratagemLoadoutPanel : MonoBehaviour
    {
        private LoadoutPanelController panel;
        private UserProfile profile;
        private BodyIndex bodyIndex;
        private CharacterBody body;
        private Color bodyColor;
        private GenericSkill[] slots;
        /// <summary>
        /// Position of each stratagem slot in the body's GenericSkill array, parallel to slots;
        /// Variant passes it as the skill slot index when reading the profile loadout.
        /// </summary>
        private int[] slotIndex;
        private GameObject row;
        private HGButton[] slotButtons;

        /// <summary>
        /// Static, so the icon is loaded once and shared by every panel instance.
        /// </summary>
        private static Sprite editIcon;

        public void Build(LoadoutPanelController panel, UserProfile profile, BodyIndex bodyIndex, CharacterBody body, StratagemSlots slots, GameObject rowPrefab, GameObject buttonPrefab)
        {
            this.panel = panel;
            this.profile = profile;
            this.bodyIndex = bodyIndex;
            this.body = body;
            this.bodyColor = body.bodyColor;
            this.slots = slots.slots;

            GenericSkill[] all = body.GetComponents<GenericSkill>();
            slotIndex = new int[this.slots.Length];
            for (int i = 0; i < this.slots.Length; i++)
            {
                // Array.IndexOf gives -1 when a slot is not among the body's components.
                slotIndex[i] = Array.IndexOf(all, this.slots[i]);
            }

            row = Instantiate(rowPrefab, panel.transform);
            // childCount already counts the new row, so with 5 children it moves to index 3,
            // second to last; Mathf.Max keeps the index at 0 when the panel held no other child.
            row.transform.SetSiblingIndex(Mathf.Max(0, panel.transform.childCount - 2));

            Transform labelTransform = row.transform.Find("SlotLabel");
            labelTransform.GetComponent<LanguageTextMeshController>().token = "CALDAREX_HELLDIVER_LOADOUT_STRATAGEMS";
            labelTransform.GetComponent<HGTextMeshProUGUI>().color = bodyColor;

            // border around the row, tinted with the body colour
            Transform highlightTransform = row.transform.Find("ButtonSelectionHighlight, Checkbox/Highlight");
            // Find returns null when the path is absent, so the rim is only built when the row has
            // a highlight image to copy.
            Image highlight = highlightTransform != null ? highlightTransform.GetComponent<Image>() : null;
            if (highlight != null)
            {
                // The rim stretches over the whole row and extends 4 units past each edge, reusing
                // the highlight's sprite and material but tinted with the body colour.
                GameObject rim = new GameObject("Rim", typeof(RectTransform));
                rim.transform.SetParent(row.transform, false);
                // Last sibling draws on top of the row's other graphics.
                rim.transform.SetAsLastSibling();
                RectTransform rimRect = (RectTransform)rim.transform;
                rimRect.anchorMin = Vector2.zero;
                rimRect.anchorMax = Vector2.one;
                rimRect.offsetMin = new Vector2(-4f, -4f);
                rimRect.offsetMax = new Vector2(4f, 4f);
                Image rimImage = rim.AddComponent<Image>();
                rimImage.sprite = highlight.sprite;
                rimImage.type = highlight.type;
                rimImage.material = highlight.material;
                rimImage.pixelsPerUnitMultiplier = highlight.pixelsPerUnitMultiplier;
                rimImage.color = bodyColor;
                // Without this the rim, lying over the buttons, would catch their clicks.
                rimImage.raycastTarget = false;
            }

            // checkbox is for toggling a toggleable SkillDef which we don't have
            Transform checkboxTransform = row.transform.Find("ButtonSelectionHighlight, Checkbox");
            if (checkboxTransform != null) checkboxTransform.gameObject.SetActive(false);

            Transform container = row.transform.Find("ButtonContainer");
            Transform spacer = container.Find("Spacer");
            // Unity's Transform bool conversion makes this false when the spacer is missing.
            if (spacer) Destroy(spacer.gameObject);

            // line the buttons up with the other rows when the panel has a scrolling skill row
            for (int i = 0; i < panel.transform.childCount; i++)
            {
                Transform child = panel.transform.GetChild(i);
                if (child == row.transform || child.Find("RowScrollPanel") == null) continue;

                HorizontalLayoutGroup layout = container.GetComponent<HorizontalLayoutGroup>();
                if (layout != null)
                {
                    layout.padding = new RectOffset(136, layout.padding.right, layout.padding.top, layout.padding.bottom);
                }
                break;
            }

            // one button per slot
            slotButtons = new HGButton[this.slots.Length];
            for (int i = 0; i < this.slots.Length; i++)
            {
                // The for variable is shared across iterations, so each listener captures its own
                // copy instead of the final value.
                int slot = i;
                HGButton button = Instantiate(buttonPrefab, container).GetComponent<HGButton>();
                button.updateTextOnHover = true;
                button.hoverLanguageTextMeshController = panel.hoverTextDescription;
                button.requiredTopLayer = panel.requiredUILayerKey;
                button.onClick.AddListener(() => StratagemPicker.Open(panel, profile, bodyIndex, body, this.slots, slotIndex, slot));
                Navigation nav = button.navigation;
                nav.mode = Navigation.Mode.Automatic;
                button.navigation = nav;
                slotButtons[i] = button;
            }

            // edit button is separate from the selection area
            if (editIcon == null)
            {
                editIcon = LegacyResourcesAPI.Load<Sprite>("Textures/MiscIcons/texEditIcon");
            }

            GameObject editObject = new GameObject("Edit", typeof(RectTransform));
            // Inactive while components are added, so their Awake and OnEnable wait until it is
            // switched on after HGButton and TooltipProvider are both attached.
            editObject.SetActive(false);
            editObject.transform.SetParent(container, false);
            LayoutElement editLayout = editObject.AddComponent<LayoutElement>();
            editLayout.preferredWidth = 40f;
            editLayout.preferredHeight = 76f;

            GameObject glyph = new GameObject("Glyph", typeof(RectTransform));
            glyph.transform.SetParent(editObject.transform, false);
            RectTransform glyphRect = (RectTransform)glyph.transform;
            // The glyph hangs from the top-left corner, shifted 6 units left and sized 42 by 42,
            // slightly wider than the 40-unit layout slot.
            glyphRect.anchorMin = glyphRect.anchorMax = new Vector2(0f, 1f);
            glyphRect.pivot = new Vector2(0f, 1f);
            glyphRect.anchoredPosition = new Vector2(-6f, 0f);
            glyphRect.sizeDelta = new Vector2(42f, 42f);
            Image glyphImage = glyph.AddComponent<Image>();
            glyphImage.sprite = editIcon;
            glyphImage.preserveAspect = true;
            glyphImage.color = new Color(0.92f, 0.92f, 0.92f, 1f);

            editObject.AddComponent<MPEventSystemLocator>();
            HGButton editButton = editObject.AddComponent<HGButton>();
            editButton.targetGraphic = glyphImage;
            editButton.showImageOnHover = false;

            editObject.AddComponent<TooltipProvider>();

            editObject.SetActive(true);
            editButton.updateTextOnHover = true;
            editButton.hoverLanguageTextMeshController = panel.hoverTextDescription;
            editButton.requiredTopLayer = panel.requiredUILayerKey;
            // The edit button opens the picker at the first slot.
            editButton.onClick.AddListener(() => StratagemPicker.Open(panel, profile, bodyIndex, body, this.slots, slotIndex, 0));

            Navigation editNav = editButton.navigation;
            editNav.mode = Navigation.Mode.Automatic;
            editButton.navigation = editNav;

            string editHint = Language.GetString("CALDAREX_HELLDIVER_LOADOUT_EDIT_HINT");
            // Finds the TooltipProvider added above.
            TooltipProvider editTooltip = editButton.GetComponent<TooltipProvider>();
            if (editTooltip != null)
            {
                editTooltip.titleColor = bodyColor;
                editTooltip.overrideTitleText = Language.GetString("CALDAREX_HELLDIVER_LOADOUT_EDIT");
                editTooltip.overrideBodyText = editHint;
            }

            Color editDim = bodyColor;
            editDim.a = 0.2f;
            // The hover text shows title and hint, with the body colour at alpha 0.2 written as an
            // RGBA hex string, matching the format Refresh uses for the slot buttons.
            editButton.hoverToken = Language.GetStringFormatted("LOGBOOK_HOVER_DESCRIPTION_FORMAT", Language.GetString("CALDAREX_HELLDIVER_LOADOUT_EDIT"), editHint, ColorUtility.ToHtmlStringRGBA(editDim));

            RoR2.UserProfile.onLoadoutChangedGlobal += OnLoadoutChanged;
            Refresh();
        }

        /// <summary>
        /// Copies the whole profile loadout into a new Loadout on every call, so Refresh does one
        /// copy per slot.
        /// </summary>
        private int Variant(int slot)
        {
            Loadout loadout = new Loadout();
            profile.CopyLoadout(loadout);
            return (int)loadout.bodyLoadoutManager.GetSkillVariant(bodyIndex, slotIndex[slot]);
        }

        private void OnLoadoutChanged(UserProfile p)
        {
            // The event fires for every profile, so other profiles' changes are ignored.
            if (p == profile) Refresh();
        }

        // refresh picture and tooltip for stratagems changed
        private void Refresh()
        {
            // Before Build or after Clear there are no buttons to update.
            if (slotButtons == null || profile == null) return;

            for (int i = 0; i < slotButtons.Length; i++)
            {
                SkillFamily family = slots[i].skillFamily;
                // The stored variant is clamped into the family's range, so a variant of 5 in a
                // 3-variant family shows variant 2 and a negative one shows variant 0.
                SkillDef skill = family.variants[Mathf.Clamp(Variant(i), 0, family.variants.Length - 1)].skillDef;

                HGButton button = slotButtons[i];
                string name = Language.GetString(skill.skillNameToken);
                string description = Language.GetString(skill.skillDescriptionToken);

                TooltipProvider tooltip = button.GetComponent<TooltipProvider>();
                if (tooltip != null)
                {
                    tooltip.titleColor = bodyColor;
                    tooltip.overrideTitleText = name;
                    tooltip.overrideBodyText = description;
                }

                var dim = bodyColor;
                dim.a = 0.2f;
                button.hoverToken = Language.GetStringFormatted("LOGBOOK_HOVER_DESCRIPTION_FORMAT", name, description, ColorUtility.ToHtmlStringRGBA(dim));

                // Only an Image target graphic gets the skill icon; other graphic types keep their
                // look.
                Image graphic = button.targetGraphic as Image;
                if (graphic != null) graphic.sprite = skill.icon;
            }
        }


        /// <summary>
        /// After this, slotButtons being null makes any later Refresh return at once.
        /// </summary>
        public void Clear()
        {
            RoR2.UserProfile.onLoadoutChangedGlobal -= OnLoadoutChanged;
            if (row != null) Destroy(row);
            row = null;
            slotButtons = null;
        }
        /// <summary>
        /// Removing a handler that was already removed by Clear leaves the event unchanged.
        /// </summary>
        private void OnDestroy() => RoR2.UserProfile.onLoadoutChangedGlobal -= OnLoadoutChanged;
    }
}
