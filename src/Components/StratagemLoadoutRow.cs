/*
 * Builds and keeps current one row of the character loadout panel for a stratagem rack. Build
 * restyles the row's head, adds a tinted rim, removes the checkbox and spacer, then creates one
 * button per rack slot plus an edit button, each of which opens StratagemPicker. Each slot is
 * mapped to its position among the body's GenericSkill components; the picker writes through that
 * position and Variant reads the profile's chosen variant from it. Refresh rewrites every slot
 * button's icon, tooltip and hover text. It runs at the end of Build, on enable, and whenever this
 * row's profile changes its loadout. It does nothing until Build has created the buttons.
 */
using RoR2;
using RoR2.Skills;
using RoR2.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace HelldiversMod.Survivors.Helldiver.Components
{
    // One loadout row showing the rack's current stratagems, coloured like
    // the body, with an edit glyph that opens the picker.
    public class StratagemLoadoutRow : MonoBehaviour
    {
        private UserProfile profile;
        private BodyIndex bodyIndex;
        private Color bodyColor;
        private GenericSkill[] slots;

        // Which of the body's GenericSkills each rack slot paints - the same
        // mapping the picker writes through, so the two always agree.
        private int[] slotIndex;

        private HGButton[] slotButtons;

        private static Sprite editIcon;

        public void Build(LoadoutPanelController panel, UserProfile profile, BodyIndex bodyIndex,
            CharacterBody body, StratagemSlots slots, GameObject buttonPrefab)
        {
            this.profile = profile;
            this.bodyIndex = bodyIndex;
            bodyColor = body.bodyColor;
            this.slots = slots.slots;

            var bodySkills = body.GetComponents<GenericSkill>();
            slotIndex = new int[this.slots.Length];
            for (var i = 0; i < this.slots.Length; i++)
            {
                // The position in GetComponents order is what the loadout uses as the skill slot
                // index for this body.
                slotIndex[i] = System.Array.IndexOf(bodySkills, this.slots[i]);
            }

            var row = transform;
            // Places the row second to last among the panel's children, so with 5 children it
            // lands at index 3; with fewer than 2 children Max clamps it to 0.
            row.SetSiblingIndex(Mathf.Max(0, panel.transform.childCount - 2));

            // The section head, in the body's own colour.
            var label = row.Find("SlotLabel");
            label.GetComponent<LanguageTextMeshController>().token =
                "CALDAREX_HELLDIVER_LOADOUT_STRATAGEMS";
            label.GetComponent<HGTextMeshProUGUI>().color = bodyColor;

            // A "Rim" drawn from a copy of the highlight sprite, expanded by
            // 4 px on each side and tinted with the body's colour.
            var source = row.Find("ButtonSelectionHighlight, Checkbox/Highlight");
            var sourceImage = source != null ? source.GetComponent<Image>() : null;
            if (sourceImage != null)
            {
                var rim = new GameObject("Rim", typeof(RectTransform));
                // The rim is parented to the row rather than to the checkbox, so it stays visible
                // after the checkbox is deactivated.
                rim.transform.SetParent(row, false);
                // Last sibling draws the rim over the row's other children. Turning off
                // raycastTarget below keeps it from catching clicks meant for the buttons.
                rim.transform.SetAsLastSibling();
                var rimRect = (RectTransform)rim.transform;
                rimRect.anchorMin = Vector2.zero;
                rimRect.anchorMax = Vector2.one;
                // Negative min and positive max offsets grow the rect past the row's edges, by 4
                // units on every side.
                rimRect.offsetMin = new Vector2(-4f, -4f);
                rimRect.offsetMax = new Vector2(4f, 4f);

                var image = rim.AddComponent<Image>();
                image.sprite = sourceImage.sprite;
                image.type = sourceImage.type;
                image.material = sourceImage.material;
                image.pixelsPerUnitMultiplier = sourceImage.pixelsPerUnitMultiplier;
                image.color = bodyColor;
                image.raycastTarget = false;
            }

            // No box around the head.
            var checkbox = row.Find("ButtonSelectionHighlight, Checkbox");
            if (checkbox != null)
            {
                checkbox.gameObject.SetActive(false);
            }

            // Spacers belong to no bar.
            var rowButtons = row.Find("ButtonContainer");
            var spacer = rowButtons.Find("Spacer");
            if (spacer != null)
            {
                // Destroy is deferred until the end of the frame, so the spacer still exists
                // during the rest of Build.
                Destroy(spacer.gameObject);
            }

            // When the panel holds other scrollable rows, indent the buttons
            // to line up with them.
            for (var i = 0; i < panel.transform.childCount; i++)
            {
                var other = panel.transform.GetChild(i);
                if (other == row || other.Find("RowScrollPanel") == null)
                {
                    continue;
                }
                var buttonLayout = rowButtons.GetComponent<HorizontalLayoutGroup>();
                if (buttonLayout != null)
                {
                    buttonLayout.padding = new RectOffset(136, buttonLayout.padding.right,
                        buttonLayout.padding.top, buttonLayout.padding.bottom);
                }
                break;
            }

            // Clicking a box still edits that stratagem directly, which is how
            // a player who has learned the rack skips the glyph.
            slotButtons = new HGButton[this.slots.Length];
            for (var s = 0; s < this.slots.Length; s++)
            {
                // A per-iteration copy, so each click handler captures its own slot number instead
                // of the loop's final value.
                var slot = s;
                var button = Instantiate(buttonPrefab, rowButtons)
                    .GetComponent<HGButton>();
                button.updateTextOnHover = true;
                button.hoverLanguageTextMeshController = panel.hoverTextDescription;
                button.requiredTopLayer = panel.requiredUILayerKey;
                button.onClick.AddListener(() =>
                    StratagemPicker.Open(panel, profile, bodyIndex, body, this.slots, slotIndex, slot));

                var selectNav = button.navigation;
                selectNav.mode = Navigation.Mode.Automatic;
                button.navigation = selectNav;

                slotButtons[s] = button;
            }

            // The edit glyph, assembled here as a button beside the boxes.
            if (editIcon == null)
            {
                editIcon = LegacyResourcesAPI.Load<Sprite>("Textures/MiscIcons/texEditIcon");
            }
            var edit = new GameObject("Edit", typeof(RectTransform));
            edit.SetActive(false);
            edit.transform.SetParent(rowButtons, false);
            var editSize = edit.AddComponent<LayoutElement>();
            editSize.preferredWidth = 40f;
            editSize.preferredHeight = 76f;
            var glyph = new GameObject("Glyph", typeof(RectTransform));
            glyph.transform.SetParent(edit.transform, false);
            var icon = (RectTransform)glyph.transform;
            // Anchors and pivot sit at the top-left corner. The 42-unit glyph, shifted 6 units
            // left, overhangs its 40-unit-wide layout element.
            icon.anchorMax = icon.anchorMin = icon.pivot = new Vector2(0f, 1f);
            icon.anchoredPosition = new Vector2(-6f, 0f);
            icon.sizeDelta = new Vector2(42f, 42f);
            var iconImage = glyph.AddComponent<Image>();
            iconImage.sprite = editIcon;
            iconImage.preserveAspect = true;
            iconImage.color = new Color(0.92f, 0.92f, 0.92f, 1f);
            edit.AddComponent<MPEventSystemLocator>();
            var editButton = edit.AddComponent<HGButton>();
            editButton.targetGraphic = iconImage;
            editButton.showImageOnHover = false;
            var tooltip = edit.AddComponent<TooltipProvider>();
            edit.SetActive(true);

            editButton.updateTextOnHover = true;
            editButton.hoverLanguageTextMeshController = panel.hoverTextDescription;
            editButton.requiredTopLayer = panel.requiredUILayerKey;
            var editNav = editButton.navigation;
            editNav.mode = Navigation.Mode.Automatic;
            editButton.navigation = editNav;
            // The edit glyph always opens the picker at slot 0.
            editButton.onClick.AddListener(() => StratagemPicker.Open(panel, profile, bodyIndex,
                body, this.slots, slotIndex, 0));
            var editHint = Language.GetString("CALDAREX_HELLDIVER_LOADOUT_EDIT_HINT");
            if (tooltip != null)
            {
                tooltip.titleColor = bodyColor;
                tooltip.overrideTitleText = Language.GetString("CALDAREX_HELLDIVER_LOADOUT_EDIT");
                tooltip.overrideBodyText = editHint;
            }
            var tint = bodyColor;
            // A 20%-alpha copy of the body colour, passed as an RGBA hex string into the hover
            // format, matching what Refresh does for each slot.
            tint.a = 0.2f;
            editButton.hoverToken = Language.GetStringFormatted(
                "LOGBOOK_HOVER_DESCRIPTION_FORMAT",
                Language.GetString("CALDAREX_HELLDIVER_LOADOUT_EDIT"), editHint,
                ColorUtility.ToHtmlStringRGBA(tint));

            Refresh();
        }

        private void OnEnable()
        {
            // Subscribing here and calling Refresh means changes made while the row was disabled
            // still show. Before Build, Refresh just returns.
            UserProfile.onLoadoutChangedGlobal += OnLoadoutChanged;
            Refresh();
        }

        private void OnDisable()
        {
            // Unsubscribing keeps the global static event from calling into a disabled or
            // destroyed row.
            UserProfile.onLoadoutChangedGlobal -= OnLoadoutChanged;
        }

        private int Variant(int slot)
        {
            // Each call copies the profile's whole loadout, so Refresh makes one copy per slot.
            var loadout = new Loadout();
            profile.CopyLoadout(loadout);
            return (int)loadout.bodyLoadoutManager.GetSkillVariant(bodyIndex, slotIndex[slot]);
        }

        private void OnLoadoutChanged(UserProfile p)
        {
            // The event fires for every profile, so only changes to this row's profile trigger a
            // refresh.
            if (p == profile)
            {
                Refresh();
            }
        }

        private void Refresh()
        {
            if (slotButtons == null)
            {
                return;
            }
            for (var i = 0; i < slotButtons.Length; i++)
            {
                var family = slots[i].skillFamily;
                // Clamping keeps the index in range. A stored variant of 5 in a family of 3 shows
                // variant 2, and a negative value shows variant 0.
                var def = family.variants[Mathf.Clamp(Variant(i), 0, family.variants.Length - 1)].skillDef;

                // A swap has to update the tooltip provider and the hover
                // token directly.
                var skillName = Language.GetString(def.skillNameToken);
                var skillDescription = Language.GetString(def.skillDescriptionToken);
                var button = slotButtons[i];
                var tooltip = button.GetComponent<TooltipProvider>();
                if (tooltip != null)
                {
                    tooltip.titleColor = bodyColor;
                    tooltip.overrideTitleText = skillName;
                    tooltip.overrideBodyText = skillDescription;
                }
                var tint = bodyColor;
                tint.a = 0.2f;
                button.hoverToken = Language.GetStringFormatted(
                    "LOGBOOK_HOVER_DESCRIPTION_FORMAT", skillName, skillDescription,
                    ColorUtility.ToHtmlStringRGBA(tint));

                // The icon is only swapped when the prefab's target graphic is an Image; otherwise
                // only the text is updated.
                var icon = button.targetGraphic as Image;
                if (icon != null)
                {
                    icon.sprite = def.icon;
                }
            }
        }
    }
}
