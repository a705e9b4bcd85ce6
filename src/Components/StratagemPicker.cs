/*
 * Builds a full-screen overlay on the root canvas of a loadout panel, where the player picks one
 * skill variant for each stratagem slot. Open keeps at most one live picker in a static field;
 * calling it again only moves to another slot. Build lays out a column with the equipped-slot
 * buttons, their numbers and one icon row per stratagem family found in the first slot's skill
 * family, then wires explicit gamepad navigation. Pick writes the chosen variant into a copy of
 * the profile's loadout, saves it, and then moves to the next slot or closes. The overlay closes
 * on a backdrop click, on the close button, or on UICancel while its layer is on top.
 */
using System;
using System.Collections.Generic;
using RoR2;
using RoR2.Skills;
using RoR2.UI;
using R2API;
using Object = UnityEngine.Object;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace HelldiversMod.Survivors.Helldiver.Components
{
    public class StratagemPicker : MonoBehaviour
    {
        /// <summary>
        /// Shared by every picker and created once in LoadPrefabs; a non-null value also marks that
        /// all the static assets have been loaded.
        /// </summary>
        static UILayer layer;
        static GameObject rowPrefab;
        static GameObject loadoutButtonPrefab;
        static GameObject menuButtonPrefab;
        static Sprite lockedIcon;
        static Sprite plateSprite;
        /// <summary>
        /// The one live picker; Close and OnDestroy clear it only when it still points at their own
        /// instance.
        /// </summary>
        static StratagemPicker open;

        public static bool IsOpen { get { return open != null; } }

        /// <summary>
        /// slots and slotIndex run in parallel: slotIndex[i] is the index the body loadout manager
        /// uses for slots[i]. When a picker is already open, every argument except slot is ignored.
        /// </summary>
        public static void Open(LoadoutPanelController panel, UserProfile profile, BodyIndex bodyIndex, CharacterBody body, GenericSkill[] slots, int[] slotIndex, int slot)
        {
            if (open != null)
            {
                open.Show(slot);
                return;
            }

            // Must run before Build, which clones rowPrefab, loadoutButtonPrefab and
            // menuButtonPrefab.
            LoadPrefabs();

            Canvas host = panel.GetComponentInParent<Canvas>();
            // With no parent canvas nothing is built and open stays null.
            if (host == null) return;

            GameObject go = new GameObject("StratagemPicker", typeof(RectTransform));
            // Built inactive so the added components only wake once the layer, events and fields
            // are set; it is switched on after Build.
            go.SetActive(false);
            // The last sibling of the root canvas draws above the panel, and the stretched anchors
            // make the overlay cover the whole canvas.
            go.transform.SetParent(host.rootCanvas.transform, false);
            go.transform.SetAsLastSibling();
            RectTransform rect = (RectTransform)go.transform;
            rect.anchorMin = Vector2.zero;
            rect.anchorMax = Vector2.one;
            rect.offsetMin = rect.offsetMax = Vector2.zero;

            StratagemPicker picker = go.AddComponent<StratagemPicker>();
            picker.profile = profile;
            picker.bodyIndex = bodyIndex;
            picker.slots = slots;
            picker.slotIndex = slotIndex;
            picker.bodyColor = body.bodyColor;
            picker.locator = go.AddComponent<MPEventSystemLocator>();
            picker.key = go.AddComponent<UILayerKey>();
            // Buttons take this key as their requiredTopLayer, and Update checks it before
            // handling cancel.
            picker.key.layer = layer;
            picker.key.onBeginRepresentTopLayer = new UnityEvent();
            picker.key.onEndRepresentTopLayer = new UnityEvent();
            picker.Build();
            open = picker;
            go.SetActive(true);
            // Show runs only after activation; if the locator yields no event system it just
            // refreshes without moving the selection.
            picker.Show(slot);
        }

        static void LoadPrefabs()
        {
            // Guards the whole load, so the assets load once per process no matter how many
            // pickers are opened.
            if (layer != null) return;
            layer = ScriptableObject.CreateInstance<UILayer>();
            layer.priority = 1000;
            rowPrefab = RoR2.LegacyResourcesAPI.Load<GameObject>("Prefabs/UI/Loadout/Row");
            loadoutButtonPrefab = RoR2.LegacyResourcesAPI.Load<GameObject>("Prefabs/UI/Loadout/LoadoutButton");
            lockedIcon = RoR2.LegacyResourcesAPI.Load<Sprite>("Textures/MiscIcons/texUnlockIcon");
            // WaitForCompletion blocks until the Addressables load finishes, so both assets are
            // ready once LoadPrefabs returns.
            menuButtonPrefab = UnityEngine.AddressableAssets.Addressables.LoadAssetAsync<GameObject>(RoR2BepInExPack.GameAssetPathsBetter.RoR2_Base_UI.NakedButton_prefab).WaitForCompletion();
            plateSprite = UnityEngine.AddressableAssets.Addressables.LoadAssetAsync<Sprite>(RoR2BepInExPack.GameAssetPathsBetter.RoR2_Base_UI.texUIPopupRect_png_texUIPopupRect_).WaitForCompletion();
        }

        /// <summary>
        /// Sets the top-to-bottom order of the family sections; a variant whose family is not
        /// listed here never gets a button.
        /// </summary>
        static readonly StratagemFamily[] FamilyOrder =
        {
            StratagemFamily.Orbital, StratagemFamily.Eagle,
            StratagemFamily.Sentry, StratagemFamily.SupportWeapon,
            StratagemFamily.Support
        };

        UserProfile profile;
        BodyIndex bodyIndex;
        GenericSkill[] slots;
        int[] slotIndex;
        Color bodyColor;
        UILayerKey key;
        MPEventSystemLocator locator;

        /// <summary>
        /// Index into slots of the slot being edited; Show always clamps it into range.
        /// </summary>
        int active;
        HGButton[] slotButtons;
        /// <summary>
        /// entries holds every picker button in one flat list for matching the current def, and
        /// rows groups the same entries per family section for navigation.
        /// </summary>
        readonly List<Entry> entries = new List<Entry>();
        readonly List<List<Entry>> rows = new List<List<Entry>>();
        /// <summary>
        /// Resized in Refresh so the active slot's tile and its number label widen from Tile to
        /// BigTile.
        /// </summary>
        LayoutElement[] slotSize;
        LayoutElement[] slotNumbers;
        const float Tile = 76f;
        const float BigTile = 96f;
        MPButton closeButton;
        /// <summary>
        /// Highlight frames that Park moves onto the active slot button and onto the current pick.
        /// </summary>
        RectTransform slotFrame;
        RectTransform pickFrame;

        class Entry
        {
            public HGButton button;
            public SkillDef def;
            /// <summary>
            /// Index into slots[0].skillFamily.variants, which Pick writes into whichever slot is
            /// active.
            /// </summary>
            public int variant;
        }

        void Build()
        {
            Image dim = gameObject.AddComponent<Image>();
            dim.color = new Color(0f, 0f, 0f, 0.5f);
            // The dimming image is a raycast target, so any click that lands outside the column
            // reaches this button and closes the picker.
            Button backdrop = gameObject.AddComponent<Button>();
            backdrop.transition = Selectable.Transition.None;
            backdrop.onClick.AddListener(Close);
            Navigation backdropNav = backdrop.navigation; backdropNav.mode = Navigation.Mode.None; backdrop.navigation = backdropNav;

            GameObject column = new GameObject("Column", typeof(RectTransform));
            column.transform.SetParent(transform, false);
            Button inert = column.AddComponent<Button>();
            inert.transition = Selectable.Transition.None;
            // Navigation is off so a gamepad never selects this click-absorbing button.
            Navigation inertNav = inert.navigation; inertNav.mode = Navigation.Mode.None; inert.navigation = inertNav;
            RectTransform colRect = (RectTransform)column.transform;
            colRect.anchorMin = colRect.anchorMax = new Vector2(0.5f, 0.5f);
            colRect.pivot = new Vector2(0.5f, 0.5f);
            // The column is fixed at 640 wide; its height of 0 is replaced by the
            // ContentSizeFitter below with the column's preferred height.
            colRect.sizeDelta = new Vector2(640f, 0f);
            colRect.anchoredPosition = Vector2.zero;

            VerticalLayoutGroup group = column.AddComponent<VerticalLayoutGroup>();
            group.spacing = 6f;
            group.childAlignment = TextAnchor.UpperCenter;
            group.childControlWidth = true;
            group.childControlHeight = true;
            group.childForceExpandWidth = true;
            group.childForceExpandHeight = false;
            ContentSizeFitter fit = column.AddComponent<ContentSizeFitter>();
            fit.verticalFit = ContentSizeFitter.FitMode.PreferredSize;

            // Both frames are parented to the picker root rather than the column, so they take no
            // layout space, and they stay hidden until Park.
            slotFrame = TakeFrame();
            pickFrame = TakeFrame();
            // The backing ignores layout and stretches over the column, padding included, behind
            // every row.
            Backing(column.transform);
            group.padding = new RectOffset(32, 32, 20, 28);

            Label(column.transform, "LOADOUT_STRATAGEMS", 30f, 48f);
            Label(column.transform, "LOADOUT_EQUIPPED", 18f, 26f, 0f, new Color(0.85f, 0.85f, 0.85f));

            Transform equip = IconRow(column.transform, 100f);
            slotButtons = new HGButton[slots.Length];
            slotSize = new LayoutElement[slots.Length];
            slotNumbers = new LayoutElement[slots.Length];
            for (int i = 0; i < slots.Length; i++)
            {
                // A fresh copy for each pass; if the delegate captured i instead, every delegate
                // would read its final value, slots.Length.
                int slot = i;
                // Created with no icon and no text; Refresh fills them in from the current
                // loadout.
                slotButtons[i] = IconButton(equip, null, "", "", delegate { Show(slot); }, true);
                slotSize[i] = slotButtons[i].GetComponent<LayoutElement>();
            }
            Transform numbers = IconRow(column.transform, 24f);
            for (int i = 0; i < slots.Length; i++)
            {
                HGTextMeshProUGUI label = Label(numbers, null, 18, 24f, 0f, bodyColor, Tile);
                // The localizing controller is removed at once so that the plain number set below
                // is what the label shows.
                Object.DestroyImmediate(label.GetComponent<LanguageTextMeshController>());
                label.text = (i + 1).ToString();
                slotNumbers[i] = label.GetComponent<LayoutElement>();
            }

            Rule(column.transform);

            // Only the first slot's family is scanned, and each entry's variant index is later
            // written to whichever slot is active.
            SkillFamily family = slots[0].skillFamily;
            foreach (StratagemFamily stratagemFamily in FamilyOrder)
            {
                Transform row = null;
                List<Entry> line = null;
                for (int i = 0; i < family.variants.Length; i++)
                {
                    SkillDef def = family.variants[i].skillDef;
                    StratagemProfile prof = StratagemCatalog.FromSkillDef(def);
                    if (prof == null || prof.Family != stratagemFamily) continue;

                    // The heading and row are made only when a family's first matching variant
                    // turns up, so a family with no variants leaves no empty section.
                    if (row == null)
                    {
                        // Orbital gives LOADOUT_FAMILY_ORBITAL, which Label prefixes to
                        // CALDAREX_HELLDIVER_LOADOUT_FAMILY_ORBITAL.
                        Label(column.transform, "LOADOUT_FAMILY_" + stratagemFamily.ToString().ToUpperInvariant(), 22f, 34f, 10f);
                        row = IconRow(column.transform);
                        line = new List<Entry>();
                        rows.Add(line);
                    }

                    UnlockableDef unlock = family.variants[i].unlockableDef;
                    // A variant with no unlockable is always available.
                    bool have = unlock == null || profile.HasUnlockable(unlock);
                    int variant = i;
                    // Locked variants show the lock icon, an unidentified title and the unlock
                    // hint, and get a gray title with clicks disabled.
                    HGButton button = IconButton(row, have ? def.icon : lockedIcon,
                        have ? Language.GetString(def.skillNameToken) : Language.GetString("UNIDENTIFIED"),
                        have ? Language.GetString(def.skillDescriptionToken) : unlock.getHowToUnlockString(),
                        delegate { Pick(variant); }, have);
                    // New-content tags are added only to unlocked variants.
                    if (have) NewTag(button, def);

                    Entry entry = new Entry { button = button, def = def, variant = variant };
                    line.Add(entry);
                    entries.Add(entry);
                }
            }
            // The close button must exist before Wire, which links the last row down to it.
            CloseButton(column.transform);
            Wire();
            // Removed again in OnDestroy.
            UserProfile.onLoadoutChangedGlobal += OnLoadoutChanged;
        }

        RectTransform TakeFrame()
        {
            // Copies the selection highlight child out of the loadout row prefab.
            GameObject frame = Object.Instantiate(rowPrefab.transform.Find("ButtonSelectionHighlight, Checkbox"), transform, false).gameObject;
            frame.SetActive(false);
            return (RectTransform)frame.transform;
        }

        void Backing(Transform column)
        {
            GameObject panel = new GameObject("Backing", typeof(RectTransform));
            panel.transform.SetParent(column, false);
            panel.transform.SetAsFirstSibling();
            RectTransform fill = (RectTransform)panel.transform;
            fill.anchorMin = Vector2.zero;
            fill.anchorMax = Vector2.one;
            fill.offsetMin = fill.offsetMax = Vector2.zero;
            Image fillImage = panel.AddComponent<Image>();
            fillImage.color = new Color(0.16f, 0.17f, 0.19f, 1f);
            // It catches clicks on the padding and gaps, which the column's inert button keeps
            // from the backdrop.
            fillImage.raycastTarget = true;

            GameObject edge = new GameObject("Edge", typeof(RectTransform));
            edge.transform.SetParent(panel.transform, false);
            RectTransform b = (RectTransform)edge.transform;
            b.anchorMin = Vector2.zero;
            b.anchorMax = Vector2.one;
            b.offsetMin = b.offsetMax = Vector2.zero;
            Image border = edge.AddComponent<Image>();
            border.sprite = plateSprite;
            border.type = Image.Type.Sliced;
            border.color = new Color(0.6f, 0.6f, 0.65f, 1f);
            border.raycastTarget = false;

            // Keeps the vertical group from placing the backing as a row of its own; its anchors
            // size it instead.
            panel.AddComponent<LayoutElement>().ignoreLayout = true;
        }

        void CloseButton(Transform column)
        {
            GameObject air = new GameObject("Air", typeof(RectTransform));
            air.transform.SetParent(column, false);
            air.AddComponent<LayoutElement>().preferredHeight = 10f;
            Transform row = IconRow(column, 48f);
            GameObject go = Object.Instantiate<GameObject>(menuButtonPrefab, row);
            go.name = "Close";
            closeButton = go.GetComponent<MPButton>();
            // A new event carries none of the listeners that came with the prefab, so only Close
            // runs on click.
            closeButton.onClick = new Button.ButtonClickedEvent();
            closeButton.onClick.AddListener(Close);
            // The button responds only while the picker's layer is the top layer.
            closeButton.requiredTopLayer = key;
            go.AddComponent<LanguageTextMeshController>().token = "CALDAREX_HELLDIVER_LOADOUT_CLOSE";
            LayoutElement le = go.AddComponent<LayoutElement>();
            le.preferredWidth = 200f;
            le.preferredHeight = 48f;
        }

        void Rule(Transform parent)
        {
            GameObject rule = new GameObject("Rule", typeof(RectTransform));
            rule.transform.SetParent(parent, false);
            Image image = rule.AddComponent<Image>();
            image.color = new Color(0.6f, 0.6f, 0.65f, 0.5f);
            image.raycastTarget = false;
            LayoutElement le = rule.AddComponent<LayoutElement>();
            le.preferredHeight = 2f;
            // A 6-unit spacer follows the 2-unit line, so the rule takes 8 units plus the group's
            // spacing.
            GameObject air = new GameObject("Air", typeof(RectTransform));
            air.transform.SetParent(parent, false);
            LayoutElement leair = air.AddComponent<LayoutElement>();
            leair.preferredHeight = 6f;
        }

        HGTextMeshProUGUI Label(Transform parent, string token, float size, float height, float topPad = 0f, Color? color = null, float width = 0f)
        {
            // Clones the row prefab's SlotLabel and prefixes the token; a null token leaves the
            // clone's own token alone. preferredHeight adds topPad to height, so a family heading
            // (34, pad 10) takes 44 units, and the margin pushes its text 10 units down.
            Transform clone = Object.Instantiate(rowPrefab.transform.Find("SlotLabel"), parent, false);
            if (token != null) clone.GetComponent<LanguageTextMeshController>().token = "CALDAREX_HELLDIVER_" + token;
            RectTransform r = (RectTransform)clone;
            r.anchorMin = Vector2.zero;
            r.anchorMax = Vector2.one;
            r.offsetMin = r.offsetMax = Vector2.zero;
            HGTextMeshProUGUI tmp = clone.GetComponent<HGTextMeshProUGUI>();
            tmp.fontSize = size;
            tmp.alignment = TMPro.TextAlignmentOptions.Center;
            // With no color given, the label takes the body's color.
            tmp.color = color ?? bodyColor;
            tmp.margin = new Vector4(0f, topPad, 0f, 0f);
            LayoutElement le = clone.gameObject.AddComponent<LayoutElement>();
            le.preferredHeight = height + topPad;
            if (width > 0f) le.preferredWidth = width;
            return tmp;
        }

        Transform IconRow(Transform parent, float height = 80f)
        {
            GameObject go = new GameObject("Row", typeof(RectTransform));
            go.transform.SetParent(parent, false);
            // Children are centered and keep their preferred sizes, which is what lets Refresh
            // widen the active slot tile.
            HorizontalLayoutGroup group = go.AddComponent<HorizontalLayoutGroup>();
            group.spacing = 16f;
            group.childAlignment = TextAnchor.MiddleCenter;
            group.childControlWidth = true;
            group.childControlHeight = true;
            group.childForceExpandWidth = false;
            group.childForceExpandHeight = false;
            LayoutElement le = go.AddComponent<LayoutElement>();
            le.preferredHeight = height;
            return go.transform;
        }

        HGButton IconButton(Transform parent, Sprite icon, string title, string body, UnityAction onClick, bool have)
        {
            // Locked buttons stay interactable, so they can be selected and show their tooltip,
            // but pointer and gamepad clicks are both disabled.
            GameObject go = Object.Instantiate<GameObject>(loadoutButtonPrefab, parent);
            HGButton b = go.GetComponent<HGButton>();
            b.requiredTopLayer = key;
            b.updateTextOnHover = false;
            b.onClick.AddListener(onClick);
            b.interactable = true;
            b.disableGamepadClick = !have;
            b.disablePointerClick = !have;
            Tip(b, icon, title, body, have ? bodyColor : Color.gray);
            return b;
        }

        void NewTag(HGButton b, SkillDef def)
        {
            // Gathers the viewable node names for this def across every slot's family, since the
            // same def may sit in several families.
            var names = new System.Collections.Generic.List<string>();
            for (int s = 0; s < slots.Length; s++)
            {
                var vs = slots[s].skillFamily.variants;
                for (int i = 0; i < vs.Length; i++)
                    if (vs[i].skillDef == def && vs[i].viewableNode != null)
                        names.Add(vs[i].viewableNode.fullName);
            }
            if (names.Count == 0) return;
            ViewableTag tag = b.GetComponent<ViewableTag>();
            if (tag != null)
            {
                // The tag shows the first name the profile has not viewed yet, or the first name
                // if all are viewed; selecting the button marks every name as viewed.
                string shown = names[0];
                for (int i = 0; i < names.Count; i++)
                    if (!profile.HasViewedViewable(names[i])) { shown = names[i]; break; }
                tag.viewableName = shown;
            }
            b.onSelect.AddListener(delegate
            {
                for (int i = 0; i < names.Count; i++)
                    ViewableTrigger.TriggerView(names[i]);
            });
        }

        /// <summary>
        /// A missing tooltip provider or a target graphic that is not an Image is simply skipped.
        /// </summary>
        static void Tip(HGButton b, Sprite icon, string title, string body, Color color)
        {
            TooltipProvider tip = b.GetComponent<TooltipProvider>();
            if (tip != null)
            {
                tip.titleColor = color;
                tip.overrideTitleText = title;
                tip.overrideBodyText = body;
            }
            Image image = b.targetGraphic as Image;
            if (image != null) image.sprite = icon;
        }

        void Wire()
        {
            // Slot buttons wrap left and right. Down goes to the first family row at the same
            // position, clamped to its length, so slot index 3 over a row of 2 lands on entry 1.
            for (int i = 0; i < slotButtons.Length; i++)
            {
                Navigation nav = new Navigation();
                nav.mode = Navigation.Mode.Explicit;
                nav.selectOnLeft = slotButtons[(i + slotButtons.Length - 1) % slotButtons.Length];
                nav.selectOnRight = slotButtons[(i + 1) % slotButtons.Length];
                if (rows.Count > 0) nav.selectOnDown = rows[0][Mathf.Min(i, rows[0].Count - 1)].button;
                slotButtons[i].navigation = nav;
            }
            for (int r = 0; r < rows.Count; r++)
            {
                List<Entry> group = rows[r];
                for (int i = 0; i < group.Count; i++)
                {
                    Navigation nav = new Navigation();
                    nav.mode = Navigation.Mode.Explicit;
                    nav.selectOnLeft = group[(i + group.Count - 1) % group.Count].button;
                    nav.selectOnRight = group[(i + 1) % group.Count].button;
                    // Up from the first row returns to the slot buttons, clamped the same way;
                    // down from the last row goes to the close button.
                    nav.selectOnUp = r > 0 ? rows[r - 1][Mathf.Min(i, rows[r - 1].Count - 1)].button : slotButtons[Mathf.Min(i, slotButtons.Length - 1)];
                    if (r + 1 < rows.Count) nav.selectOnDown = rows[r + 1][Mathf.Min(i, rows[r + 1].Count - 1)].button;
                    else nav.selectOnDown = closeButton;
                    group[i].button.navigation = nav;
                }
            }
            Navigation close = new Navigation();
            close.mode = Navigation.Mode.Explicit;
            // The close button only links up, to the first entry of the last row.
            if (rows.Count > 0) close.selectOnUp = rows[rows.Count - 1][0].button;
            closeButton.navigation = close;
        }

        int Variant(int slot)
        {
            // Reads a fresh copy of the profile's loadout on every call, so it always reflects the
            // latest saved choice.
            Loadout loadout = new Loadout();
            profile.CopyLoadout(loadout);
            return (int)loadout.bodyLoadoutManager.GetSkillVariant(bodyIndex, slotIndex[slot]);
        }

        SkillDef Current(int slot)
        {
            SkillFamily family = slots[slot].skillFamily;
            // A stored variant outside the family is clamped, so 7 in a family of 5 variants reads
            // as index 4.
            return family.variants[Mathf.Clamp(Variant(slot), 0, family.variants.Length - 1)].skillDef;
        }

        public void Show(int slot)
        {
            // An out-of-range slot is clamped, so 9 with four slots becomes 3.
            active = Mathf.Clamp(slot, 0, slots.Length - 1);
            Refresh();
            MPEventSystem es = locator != null ? locator.eventSystem : null;
            // Selection is moved onto the current pick for every input source, so a gamepad
            // navigates inside the picker rather than on a control behind it.
            if (es != null)
            {
                SkillDef current = Current(active);
                for (int i = 0; i < entries.Count; i++)
                    if (entries[i].def == current) { es.SetSelectedObject(entries[i].button.gameObject); return; }
            }
        }

        void Pick(int variant)
        {
            Loadout loadout = new Loadout();
            profile.CopyLoadout(loadout);
            loadout.bodyLoadoutManager.SetSkillVariant(bodyIndex, slotIndex[active], (uint)variant);
            // The change is made on a copy and saved through SetLoadout, the same path the Variant
            // reads come from.
            profile.SetLoadout(loadout);

            // With four slots, a pick on slot 1 moves to slot 2, and a pick on slot 3 closes the
            // picker.
            if (active + 1 < slots.Length) Show(active + 1);
            else Close();
        }

        void OnLoadoutChanged(UserProfile p)
        {
            // Changes made to other profiles are ignored.
            if (p == profile) Refresh();
        }

        void Refresh()
        {
            // Returns early if called before Build has created the slot buttons.
            if (slotButtons == null) return;
            for (int i = 0; i < slotButtons.Length; i++)
            {
                SkillDef def = Current(i);
                Tip(slotButtons[i], def.icon, Language.GetString(def.skillNameToken), Language.GetString(def.skillDescriptionToken), bodyColor);
                bool on = i == active;
                // The active slot is at full brightness and the others at 0.6; non-current entries
                // drop to 0.5.
                Dim(slotButtons[i], on ? 1f : 0.6f);
                slotSize[i].preferredWidth = slotSize[i].preferredHeight = on ? BigTile : Tile;
                slotNumbers[i].preferredWidth = on ? BigTile : Tile;
            }
            Park(slotFrame, slotButtons[active]);

            SkillDef current = Current(active);
            HGButton framed = null;
            for (int i = 0; i < entries.Count; i++)
            {
                bool on = entries[i].def == current;
                if (on) framed = entries[i].button;
                Dim(entries[i].button, on ? 1f : 0.5f);
            }
            // When no entry matches the current def, framed stays null and Park hides the pick
            // frame.
            Park(pickFrame, framed);
        }

        static void Dim(Selectable b, float f)
        {
            ColorBlock c = b.colors;
            c.colorMultiplier = f;
            b.colors = c;
        }

        static void Park(RectTransform frame, HGButton on)
        {
            if (frame == null) return;
            if (on == null)
            {
                frame.gameObject.SetActive(false);
                return;
            }
            // Moves the frame into the button and insets it 4 units from each edge.
            frame.SetParent(on.transform, false);
            frame.anchorMin = Vector2.zero;
            frame.anchorMax = Vector2.one;
            frame.offsetMin = new Vector2(4f, 4f);
            frame.offsetMax = new Vector2(-4f, -4f);
            frame.gameObject.SetActive(true);
        }

        void Update()
        {
            MPEventSystem es = locator != null ? locator.eventSystem : null;
            // Cancel is acted on only while the picker's layer is on top, so a cancel meant for a
            // layer above it leaves the picker open.
            if (es != null && es.player != null && key != null && key.representsTopLayer && es.player.GetButtonDown("UICancel"))
                Close();
        }

        public void Close()
        {
            // Destroy is deferred, so open is cleared here to make IsOpen false at once; OnDestroy
            // clears it again for destruction that bypasses Close.
            if (open == this) open = null;
            Object.Destroy(gameObject);
        }

        void OnDestroy()
        {
            // Unhooks the subscription made in Build so a destroyed picker is no longer refreshed.
            UserProfile.onLoadoutChangedGlobal -= OnLoadoutChanged;
            if (open == this) open = null;
        }
    }
}
