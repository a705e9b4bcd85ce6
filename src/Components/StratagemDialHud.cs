/*
 * Builds and drives a HUD panel that shows each stratagem slot as a cloned vanilla skill icon,
 * with the slot's arrow code in a sliding drawer beside it, and follows the StratagemDialer on the
 * HUD's target body. Init installs global hooks that queue a rebuild on every HUD or rebind one
 * HUD's widget when its target changes. Start waits a frame and then calls Rebuild before
 * BindDialer. Dialer events then update the open state, the codes and the row highlighting, while
 * Update animates the drawer toward open or closed. BuildGroup fills the per-slot arrays shared by
 * RefreshCodes and RefreshRows, and those methods do nothing while no group exists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BepInEx;
using BepInEx.Configuration;
using BepInEx.Bootstrap;
using HelldiversMod.Modules;
using RoR2;
using RoR2.UI;
using RoR2.Skills;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace HelldiversMod.Survivors.Helldiver.Components
{
    // Hud per stratagem slot: each active skill as a cloned vanilla skill
    // icon, its arrow code in a drawer beside it. Driven by StratagemDialer
    // events, only shown while the target body has a StratagemDialer.
    //
    // CleanestHud: it can reparent SkillDisplayRoot under
    // BottomCenterCluster. Then the panel is split in two groups beside the
    // bar and placed from world corners only, nothing of the bar is written.
    public class StratagemDialHud : MonoBehaviour
    {
        /// <summary>
        /// Arrow images are preallocated per row; LayoutCodeRow shows the first code-length of them
        /// and hides the rest.
        /// </summary>
        private const int MaxCode = 6;
        /// <summary>
        /// Seconds for a full drawer travel; at a 0.016 s frame, opening moves openAmount by about
        /// 0.133 per frame.
        /// </summary>
        private const float OpenTime = 0.12f;
        private const float CloseTime = 0.08f;
        /// <summary>
        /// Seconds the arrows stay red after a dial error.
        /// </summary>
        private const float ErrorFlash = 0.3f;

        /// <summary>
        /// Scratch buffer shared by every GetWorldCorners call; Unity fills it bottom-left,
        /// top-left, top-right, bottom-right.
        /// </summary>
        private static readonly Vector3[] corners = new Vector3[4];
        private static readonly Color CodeDim = new Color(1f, 1f, 1f, 0.55f);
        private static readonly Color CodeLit = new Color(1f, 0.85f, 0.2f, 1f);
        private static readonly Color CodeErr = new Color(1f, 0.25f, 0.2f, 1f);

        private const string CleanestHudGuid = "Lordryn.CleanestHud";
        private const string CleanestHudOldGuid = "LordVGames.CleanestHud";
        /// <summary>
        /// Set once in Init and read by every instance afterwards.
        /// </summary>
        private static bool cleanestHudLoaded;

        private HUD hud;
        private SkillIcon[] icons;
        private StratagemDialer dialer;
        private readonly List<Group> groups = new List<Group>();
        /// <summary>
        /// Per-slot arrays indexed by stratagem slot number, not by row; BuildGroup fills them for
        /// whichever group owns the slot.
        /// </summary>
        private CanvasGroup[] rowGroups = new CanvasGroup[StratagemSlots.Count];
        private CanvasGroup[] iconGroups = new CanvasGroup[StratagemSlots.Count];
        private HGTextMeshProUGUI[] names = new HGTextMeshProUGUI[StratagemSlots.Count];
        private Image[][] codeArrows = new Image[StratagemSlots.Count][];
        /// <summary>
        /// Written by every BuildGroup call; the two CleanestHud groups use the same skill rect,
        /// parent and factor, so they get equal values.
        /// </summary>
        private float arrowSize;
        private float arrowGap;
        /// <summary>
        /// True when the slot's arrows are right-aligned, with the code growing leftward toward the
        /// icon.
        /// </summary>
        private bool[] rowOpensLeft = new bool[StratagemSlots.Count];
        private StratagemHeroController.Direction[][] codes
            = new StratagemHeroController.Direction[StratagemSlots.Count][];
        /// <summary>
        /// Last known dialer open state; it drives drawer direction and whether typed input and
        /// candidates apply.
        /// </summary>
        private bool open;
        /// <summary>
        /// Update only moves the drawer while this is true; it is cleared once openAmount reaches
        /// its target.
        /// </summary>
        private bool animating;
        /// <summary>
        /// Collapses several rebuild requests in one frame into a single coroutine.
        /// </summary>
        private bool rebuildQueued;
        /// <summary>
        /// Layout mode of the last Rebuild, compared in BindDialer to detect that CleanestHud moved
        /// the bar.
        /// </summary>
        private bool builtCleanest;
        private float openAmount;
        /// <summary>
        /// Running error-flash coroutine; while it is non-null RefreshRows returns early so the red
        /// tint is not overwritten.
        /// </summary>
        private Coroutine flash;
        private static Sprite arrowSprite;

        // raised when the dial config changes: rebuild, Rebuild is idempotent
        private static event Action configChanged;

        /// <summary>
        /// The plugin counts as present under either GUID. The CleanestHud callback rebuilds every
        /// live HUD's panel after it restructures the HUD, and the target-change hook rebinds a
        /// HUD's widget to the new body's dialer.
        /// </summary>
        public static void Init()
        {
            Dictionary<string, PluginInfo> infos = Chainloader.PluginInfos;
            cleanestHudLoaded = infos.ContainsKey(CleanestHudGuid) || infos.ContainsKey(CleanestHudOldGuid);
            if (cleanestHudLoaded)
            {
                CleanestHudCompat.OnStructureFinished(new Action(delegate
                {
                    foreach (HUD hud in HUD.readOnlyInstanceList)
                        hud.GetComponent<StratagemDialHud>().QueueRebuild();
                }));
            }

            HUD.onHudTargetChangedGlobal += delegate(HUD h)
            {
                StratagemDialHud widget = h != null ? h.GetComponent<StratagemDialHud>() : null;
                if (widget != null) widget.BindDialer();
            };
        }

        /// <summary>
        /// Every instance subscribed in Start queues its own rebuild in response.
        /// </summary>
        public static void NotifyConfigChanged()
        {
            if (configChanged != null) configChanged();
        }

        private void Awake()
        {
            hud = GetComponent<HUD>();
        }

        private void Start()
        {
            // The event is static, so OnDestroy must remove this handler or it would keep reaching
            // a destroyed widget.
            configChanged += QueueRebuild;
            StartCoroutine(FirstBuild());
        }

        private void OnDestroy()
        {
            // Unbinding here also drops this widget's handlers from the dialer, which may outlive
            // the HUD.
            configChanged -= QueueRebuild;
            UnbindDialer();
        }

        private void OnDisable()
        {
            // Deactivation stops the flash coroutine before it clears itself.
            if (flash == null) return;
            // Without clearing flash here, RefreshRows would keep returning early after re-enable
            // and the arrows would stay red.
            flash = null;
            RefreshRows();
        }

        /// <summary>
        /// Rebuild runs first with no dialer bound, so the groups start hidden; BindDialer then
        /// shows them if the target has a dialer.
        /// </summary>
        private IEnumerator FirstBuild()
        {
            yield return null;
            Rebuild();
            BindDialer();
        }

        // Destroy is deferred, so the rebuild waits a frame. Coroutine needs active
        private void QueueRebuild()
        {
            // When the component is inactive the request is dropped, since a coroutine cannot
            // start on it.
            if (rebuildQueued || !isActiveAndEnabled) return;
            rebuildQueued = true;
            StartCoroutine(RebuildNextFrame());
        }

        private IEnumerator RebuildNextFrame()
        {
            yield return null;
            // The flag is cleared before Rebuild so a request raised during or after it schedules
            // a fresh pass.
            rebuildQueued = false;
            Rebuild();
        }

        /// <summary>
        /// Unbinding first keeps handlers from being subscribed twice to the same dialer. Before
        /// the first Rebuild only the subscription happens; the panel work below runs once groups
        /// exist.
        /// </summary>
        private void BindDialer()
        {
            UnbindDialer();
            GameObject targetBody = hud.targetBodyObject;
            dialer = targetBody != null ? targetBody.GetComponent<StratagemDialer>() : null;
            if (dialer != null)
            {
                dialer.OnOpened += OnOpened;
                dialer.OnClosed += OnClosed;
                dialer.OnInputChanged += RefreshRows;
                dialer.OnError += OnError;
            }
            if (groups.Count == 0) return;

            // target can change, CleanestHud can move the bar because of it
            if (cleanestHudLoaded && CleanestHudMovedBar() != builtCleanest)
                QueueRebuild();

            foreach (Group g in groups)
                if (g.root != null) g.root.gameObject.SetActive(dialer != null);
            BindIcons();
            open = dialer != null && dialer.IsOpen;
            RefreshCodes();
            RefreshRows();
            // Snaps the drawer to its resting state with no animation, since the new target may
            // already be mid-dial.
            SetDrawers(open || HelldiversStaticValues.dialShowCodesAlways ? 1f : 0f);
        }

        /// <summary>
        /// Each clone tracks the dialer's skill directly rather than a vanilla slot, because
        /// SkillSlot.None is set together with targetSkill. Icons for slots without a skill, or all
        /// of them when no dialer is bound, are hidden.
        /// </summary>
        private void BindIcons()
        {
            if (icons == null) return;
            PlayerCharacterMasterController pcmc = hud.targetMaster != null
                ? hud.targetMaster.playerCharacterMasterController : null;
            for (int i = 0; i < icons.Length; i++)
            {
                if (icons[i] == null) continue;
                GenericSkill slot = dialer != null ? dialer.Slot(i) : null;
                icons[i].targetSkillSlot = SkillSlot.None;
                icons[i].targetSkill = slot;
                icons[i].playerCharacterMasterController = pcmc;
                icons[i].gameObject.SetActive(slot != null);
            }
        }

        private void UnbindDialer()
        {
            if (dialer == null) return;
            dialer.OnOpened -= OnOpened;
            dialer.OnClosed -= OnClosed;
            dialer.OnInputChanged -= RefreshRows;
            dialer.OnError -= OnError;
            dialer = null;
        }

        private void OnOpened()
        {
            // Codes are re-read on each opening so the rows match the current loadout.
            open = true;
            RefreshCodes();
            RefreshRows();
            // Update takes over from here and slides the drawer open over OpenTime.
            animating = true;
        }

        private void OnClosed()
        {
            open = false;
            RefreshRows();
            animating = true;
        }

        // blink the arrows, then show the typed prefix again
        private void OnError()
        {
            if (groups.Count == 0) return;
            if (flash != null) StopCoroutine(flash);
            flash = StartCoroutine(FlashError());
        }

        private IEnumerator FlashError()
        {
            // Only visible arrows are tinted, so hidden spare arrows keep their colour.
            for (int i = 0; i < StratagemSlots.Count; i++)
                for (int j = 0; j < MaxCode; j++)
                    if (codeArrows[i][j].gameObject.activeSelf)
                        codeArrows[i][j].color = CodeErr;
            yield return new WaitForSeconds(ErrorFlash);
            flash = null;
            // Repaints lit and dim arrows from the dialer's current typed prefix.
            RefreshRows();
        }

        private void Update()
        {
            if (!animating || groups.Count == 0) return;
            bool show = open || HelldiversStaticValues.dialShowCodesAlways;
            float target = show ? 1f : 0f;
            // MoveTowards never overshoots; closing from 1 at 0.02 s per frame moves 0.25 per
            // frame and reaches 0 in four frames. With dialShowCodesAlways the target stays 1.
            openAmount = Mathf.MoveTowards(openAmount, target, Time.deltaTime / (show ? OpenTime : CloseTime));
            SetDrawers(openAmount);
            if (Mathf.Approximately(openAmount, target))
            {
                animating = false;
            }
        }

        // eased, deactivated when fully closed
        private void SetDrawers(float amount)
        {
            // Writing openAmount here lets direct calls snap the animation state, so Update
            // continues from the snapped value.
            openAmount = amount;
            // Quadratic ease-out: amount 0.5 gives 1 - 0.25 = 0.75, so the drawer moves fast first
            // and slows near the end.
            float eased = 1f - (1f - amount) * (1f - amount);
            bool on = amount > 0f;
            foreach (Group g in groups)
            {
                if (g.drawer == null) continue;
                // Scale is kept at 0.001 or above so the drawer never reaches zero width while
                // active.
                g.drawer.localScale = new Vector3(Mathf.Max(0.001f, eased), 1f, 1f);
                g.drawerGroup.alpha = eased;
                // The drawer is inactive only at exactly 0 and is reactivated on any positive
                // amount.
                if (g.drawer.gameObject.activeSelf != on) g.drawer.gameObject.SetActive(on);
            }
        }

        /// <summary>
        /// For each slot the code comes from StratagemDialer.CodeFor on the slot's skill. A null
        /// code lays out zero arrows, and an empty slot gets an empty name.
        /// </summary>
        private void RefreshCodes()
        {
            if (groups.Count == 0) return;

            for (int i = 0; i < StratagemSlots.Count; i++)
            {
                GenericSkill slot = dialer != null ? dialer.Slot(i) : null;
                SkillDef def = slot != null ? slot.skillDef : null;
                codes[i] = StratagemDialer.CodeFor(def);
                names[i].text = def != null
                    ? Language.GetString(def.skillNameToken).ToUpperInvariant() : "";
                LayoutCodeRow(i, codes[i] != null ? codes[i].Length : 0);
            }
        }

        /// <summary>
        /// Arrow j is lit only when its row is still a candidate and j is below the typed count.
        /// For example, two inputs typed against a four-arrow candidate code light arrows 0 and 1
        /// and dim 2 and 3.
        /// </summary>
        private void RefreshRows()
        {
            if (groups.Count == 0 || flash != null) return;

            // Typed input only counts while the dial is open, so a closed dial shows every arrow
            // dim.
            int typed = open && dialer != null ? dialer.Typed.Count : 0;

            for (int i = 0; i < StratagemSlots.Count; i++)
            {
                StratagemHeroController.Direction[] code = codes[i];
                int codeLength = code != null ? code.Length : 0;
                // When closed or unbound every row counts as a candidate, so no row fades.
                bool candidate = !open || dialer == null || dialer.Candidate[i];

                for (int j = 0; j < codeLength; j++)
                {
                    Image arrow = codeArrows[i][j];
                    // arrow art points up
                    arrow.rectTransform.localEulerAngles = new Vector3(0f, 0f, Rot(code[j]));
                    arrow.color = candidate && j < typed ? CodeLit : CodeDim;
                }
                // Rows that no longer match fade to 0.3.
                float rowAlpha = (open && !candidate) ? 0.3f : 1f;
                rowGroups[i].alpha = rowAlpha;
                iconGroups[i].alpha = rowAlpha;
            }
        }

        /// <summary>
        /// Returns a z rotation in degrees, where positive is counterclockwise, so Right is a
        /// clockwise quarter turn; Up and any other value leave the art unrotated.
        /// </summary>
        private static float Rot(StratagemHeroController.Direction d)
        {
            switch (d)
            {
                case StratagemHeroController.Direction.Right: return -90f;
                case StratagemHeroController.Direction.Down: return 180f;
                case StratagemHeroController.Direction.Left: return 90f;
                default: return 0f;
            }
        }

        /// <summary>
        /// X positions are measured from the row's aligned edge. With len 3, arrowSize 42 and gap 4
        /// the step is 46: opening right gives 21, 67, 113, and opening left gives -113, -67, -21,
        /// so the code reads left to right either way.
        /// </summary>
        private void LayoutCodeRow(int i, int len)
        {
            float step = arrowSize + arrowGap;

            for (int j = 0; j < MaxCode; j++)
            {
                Image arrow = codeArrows[i][j];
                bool used = j < len;
                if (arrow.gameObject.activeSelf != used) arrow.gameObject.SetActive(used);
                if (!used) continue;

                Vector2 p = arrow.rectTransform.anchoredPosition;
                p.x = rowOpensLeft[i]
                    ? -((len - 1 - j) * step + arrowSize * 0.5f)
                    : j * step + arrowSize * 0.5f;
                arrow.rectTransform.anchoredPosition = p;
            }
        }

        /// <summary>
        /// The first non-null equipment icon serves only as a placement reference.
        /// </summary>
        private RectTransform EquipmentRect()
        {
            if (hud.equipmentIcons == null) return null;
            foreach (EquipmentIcon icon in hud.equipmentIcons)
                if (icon != null) return icon.transform as RectTransform;
            return null;
        }

        /// <summary>
        /// The first non-null skill icon serves both as the size reference and as the prefab cloned
        /// for each slot.
        /// </summary>
        private SkillIcon SkillTemplate()
        {
            if (hud.skillIcons == null) return null;
            foreach (SkillIcon icon in hud.skillIcons)
                if (icon != null) return icon;
            return null;
        }

        private RectTransform SkillRect()
        {
            SkillIcon icon = SkillTemplate();
            return icon != null ? icon.transform as RectTransform : null;
        }

        private Transform SkillDisplayRoot()
        {
            ChildLocator cl = GetComponent<ChildLocator>();
            return cl != null ? cl.FindChild("SkillDisplayRoot") : null;
        }

        /// <summary>
        /// True only when the plugin is loaded and SkillDisplayRoot's direct parent is
        /// BottomCenterCluster.
        /// </summary>
        private bool CleanestHudMovedBar()
        {
            if (!cleanestHudLoaded) return false;
            ChildLocator cl = GetComponent<ChildLocator>();
            Transform root = cl != null ? cl.FindChild("SkillDisplayRoot") : null;
            Transform cluster = cl != null ? cl.FindChild("BottomCenterCluster") : null;
            return root != null && cluster != null && root.parent == cluster;
        }

        // idempotent: destroys the old panel first
        private void Rebuild()
        {
            // Destroy takes effect at frame end, so the old roots still exist briefly; clearing
            // the list at once makes the refresh methods ignore them.
            foreach (Group g in groups)
                if (g.root != null) Destroy(g.root.gameObject);
            groups.Clear();
            // The icons are reset before the early return, so BindIcons finds only nulls when the
            // vanilla icons are missing.
            icons = new SkillIcon[StratagemSlots.Count];

            RectTransform equipment = EquipmentRect();
            RectTransform skill = SkillRect();
            if (equipment == null || skill == null)
            {
                Log.Warning("vanilla icons missing, dial panel skipped");
                return;
            }

            bool cleanest = CleanestHudMovedBar();
            builtCleanest = cleanest;
            RectTransform space = hud.mainContainer.transform as RectTransform;

            if (cleanest)
            {
                // bar is docked and sized already: read world corners only, never write them
                Transform root = SkillDisplayRoot();
                // Positions are expressed in the bar's new parent, falling back to the HUD's main
                // container.
                RectTransform spaceCleanest = root != null && root.parent != null
                    ? root.parent as RectTransform : space;
                skill.GetWorldCorners(corners);
                // baseY is the bottom edge of the skill icon, leftX the left edge of the leftmost
                // visible skill, and rightX the right edge of the equipment icon.
                float baseY = spaceCleanest.InverseTransformPoint(corners[0]).y;
                RectTransform leftSkill = LeftmostSkill();
                if (!leftSkill) leftSkill = skill;
                leftSkill.GetWorldCorners(corners);
                float leftX = spaceCleanest.InverseTransformPoint(corners[0]).x;
                equipment.GetWorldCorners(corners);
                float rightX = spaceCleanest.InverseTransformPoint(corners[3]).x;
                // the health bar's ends take precedence over the icons when present
                RectTransform healthBar = hud.healthBar != null ? hud.healthBar.transform as RectTransform : null;
                if (healthBar != null)
                {
                    healthBar.GetWorldCorners(corners);
                    leftX = spaceCleanest.InverseTransformPoint(corners[0]).x;
                    rightX = spaceCleanest.InverseTransformPoint(corners[3]).x;
                }

                // Slots 0 and 1 form the left group, pivoted bottom-right at leftX so the group
                // extends away from the bar to the left.
                Group left = BuildGroup(new[] { 0, 1 }, spaceCleanest, skill, true, 1.15f);
                left.root.anchorMin = left.root.anchorMax = new Vector2(0.5f, 0.5f);
                left.root.pivot = new Vector2(1f, 0f);
                left.root.localPosition = new Vector3(leftX, baseY - left.iconBottom - left.pad + 1f, 0f);

                // Slots 2 and 3 form the right group, pivoted bottom-left at rightX so the group
                // extends to the right.
                Group right = BuildGroup(new[] { 2, 3 }, spaceCleanest, skill, false, 1.15f);
                right.root.anchorMin = right.root.anchorMax = new Vector2(0.5f, 0.5f);
                right.root.pivot = new Vector2(0f, 0f);
                right.root.localPosition = new Vector3(rightX, baseY - right.iconBottom - right.pad + 1f, 0f);
            }
            else
            {
                // stock hud: one panel above the equipment icon
                RectTransform bar = equipment.parent as RectTransform;
                Group group = BuildGroup(new[] { 0, 1, 2, 3 }, bar, skill, true, 1f);
                group.root.anchorMin = group.root.anchorMax = new Vector2(0.5f, 0.5f);
                group.root.pivot = new Vector2(1f, 0f);
                equipment.GetWorldCorners(corners);
                Vector3 right = bar.InverseTransformPoint(corners[2]);
                group.root.localPosition = new Vector3(right.x, right.y + 6f, 0f);
            }

            // The groups stay hidden until a dialer is bound, matching BindDialer.
            foreach (Group g in groups)
                g.root.gameObject.SetActive(dialer != null);
            BindIcons();
            SetDrawers(open || HelldiversStaticValues.dialShowCodesAlways ? 1f : 0f);
            RefreshCodes();
            RefreshRows();
        }

        /// <summary>
        /// Picks the active icon with the smallest world-space left x, returning null when none is
        /// active so that Rebuild falls back to the first skill icon.
        /// </summary>
        private RectTransform LeftmostSkill()
        {
            RectTransform best = null;
            float bestX = float.MaxValue;
            if (hud.skillIcons == null) return null;
            foreach (SkillIcon icon in hud.skillIcons)
            {
                if (icon == null || !icon.gameObject.activeInHierarchy) continue;
                RectTransform rect = icon.transform as RectTransform;
                rect.GetWorldCorners(corners);
                if (corners[0].x < bestX)
                {
                    bestX = corners[0].x;
                    best = rect;
                }
            }
            return best;
        }

        /// <summary>
        /// Every size derives from vis, the skill icon's width in the parent's space times
        /// sizeFactor. With vis 100: arrowSize 42, gap 4, drop 8, row 120, rowPad 22, row width
        /// 470, drawer width 594, and for four slots a drawer height of 488. The call also writes
        /// the shared per-slot arrays and arrowSize, and adds the group to groups.
        /// </summary>
        private Group BuildGroup(int[] slots, RectTransform parent, RectTransform sk, bool opensLeft, float sizeFactor = 1f)
        {
            float vis = WidthIn(sk, parent) * sizeFactor;
            // This scale makes the clone's visible width equal vis; when the template's width is
            // zero it falls back to sizeFactor.
            float iconScale = sk.sizeDelta.x > 0f ? vis / sk.sizeDelta.x : sizeFactor;
            float drop = vis * 0.08f;
            arrowSize = vis * 0.42f;
            arrowGap = vis * 0.04f;

            float iconSlot = vis * 0.2f;
            float row = vis + iconSlot;
            float nameBoxHeight = vis * 0.3f;
            float rowContentHeight = nameBoxHeight + arrowSize + vis * 0.04f;
            float rowPad = (row - rowContentHeight) * 0.5f;
            float rowWidth = vis * 4.7f;
            float drawerWidth = rowWidth + drop * 3f + vis;
            float drawerHeight = slots.Length * row + drop;
            float drawerLift = vis * 0.15f;
            float align = opensLeft ? 1f : 0f;
            float dir = opensLeft ? -1f : 1f;

            Group g = new Group();
            g.root = NewRect("StratagemDialPanel", parent);
            // ignoreLayout keeps a layout group on the parent from moving or resizing the panel.
            g.root.gameObject.AddComponent<LayoutElement>().ignoreLayout = true;
            g.root.sizeDelta = new Vector2(drawerWidth, drawerHeight + drawerLift);
            g.root.localScale = Vector3.one;
            g.root.localRotation = Quaternion.identity;

            g.drawer = NewRect("Drawer", g.root);
            g.drawer.anchorMin = g.drawer.anchorMax = new Vector2(align, 0f);
            // With the pivot on the aligned edge, SetDrawers' x scale grows the drawer outward
            // from the icon column.
            g.drawer.pivot = new Vector2(align, 0f);
            g.drawer.sizeDelta = new Vector2(drawerWidth, drawerHeight);
            g.drawer.anchoredPosition = new Vector2(0f, drawerLift);
            g.drawerGroup = g.drawer.gameObject.AddComponent<CanvasGroup>();
            Image backdrop = g.drawer.gameObject.AddComponent<Image>();
            backdrop.color = new Color(0.02f, 0.03f, 0.04f, 0.6f);
            backdrop.raycastTarget = false;

            for (int r = 0; r < slots.Length; r++)
            {
                int slot = slots[r];
                rowOpensLeft[slot] = opensLeft;
                RectTransform rowRect = NewRect("Row" + (slot + 1), g.drawer);
                rowRect.anchorMin = rowRect.anchorMax = new Vector2(align, 1f);
                rowRect.pivot = new Vector2(align, 1f);
                rowRect.sizeDelta = new Vector2(rowWidth, row);
                // Rows are pushed outward by vis + 2·drop to clear the icon column and stacked
                // down one row height each; row 1 at vis 100 sits at y = -(4 + 120) = -124.
                rowRect.anchoredPosition = new Vector2(dir * (vis + drop * 2f), -(drop * 0.5f + r * row));
                rowGroups[slot] = rowRect.gameObject.AddComponent<CanvasGroup>();

                GameObject nameGo = new GameObject("Name", typeof(RectTransform));
                RectTransform nameRect = nameGo.GetComponent<RectTransform>();
                nameRect.SetParent(rowRect, false);
                nameRect.anchorMin = new Vector2(0f, 1f);
                nameRect.anchorMax = new Vector2(1f, 1f);
                nameRect.pivot = new Vector2(align, 1f);
                // The name stretches across the row's top, nameBoxHeight tall, rowPad below the
                // row's top edge.
                nameRect.offsetMin = new Vector2(0f, -(rowPad + nameBoxHeight));
                nameRect.offsetMax = new Vector2(0f, -rowPad);
                HGTextMeshProUGUI text = nameGo.AddComponent<HGTextMeshProUGUI>();
                text.fontSize = vis * 0.27f;
                text.alignment = opensLeft ? TextAlignmentOptions.MidlineRight : TextAlignmentOptions.MidlineLeft;
                text.enableWordWrapping = false;
                text.overflowMode = TextOverflowModes.Overflow;
                text.color = Color.white;
                text.raycastTarget = false;
                names[slot] = text;

                codeArrows[slot] = new Image[MaxCode];
                for (int j = 0; j < MaxCode; j++)
                {
                    Image arrow = NewArrow("Code" + j, rowRect, arrowSize);
                    arrow.rectTransform.anchorMin = arrow.rectTransform.anchorMax = new Vector2(align, 0f);
                    arrow.rectTransform.pivot = new Vector2(0.5f, 0.5f);
                    // Arrows start hidden and vertically centred in the space below the name;
                    // LayoutCodeRow sets their x.
                    arrow.rectTransform.anchoredPosition = new Vector2(0f, rowPad + arrowSize * 0.5f);
                    codeArrows[slot][j] = arrow;
                    arrow.gameObject.SetActive(false);
                }
            }

            for (int r = 0; r < slots.Length; r++)
            {
                int slot = slots[r];
                // Icons are parented to the root, not the drawer, so they stay visible and
                // unscaled while the drawer is closed.
                RectTransform iconRect = NewRect("Icon" + (slot + 1), g.root);
                iconRect.anchorMin = iconRect.anchorMax = new Vector2(align, 1f);
                iconRect.pivot = new Vector2(align, 1f);
                iconRect.sizeDelta = new Vector2(vis, vis);
                // The row is vis + iconSlot tall, so the extra iconSlot·0.5 offset centres the
                // icon vertically in its row.
                iconRect.anchoredPosition = new Vector2(dir * drop, -(drop * 0.5f + iconSlot * 0.5f + r * row));
                iconGroups[slot] = iconRect.gameObject.AddComponent<CanvasGroup>();

                icons[slot] = Instantiate(SkillTemplate(), iconRect, false);
                icons[slot].name = "StratagemIcon" + (slot + 1);
                // The clone starts unbound; BindIcons assigns its skill once a dialer is known.
                icons[slot].targetSkill = null;
                RectTransform iconChild = icons[slot].transform as RectTransform;
                iconChild.anchorMin = iconChild.anchorMax = new Vector2(0f, 0f);
                iconChild.pivot = new Vector2(0f, 0f);
                iconChild.anchoredPosition = Vector2.zero;
                iconChild.sizeDelta = sk.sizeDelta;
                iconChild.localScale = Vector3.one * iconScale;
                iconChild.localRotation = Quaternion.identity;
                MakeKeyLabel(slot, iconRect, opensLeft, vis, iconScale);
            }
            g.iconBottom = drawerLift + drop * 0.5f + iconSlot * 0.5f;
            g.pad = drop;
            // The drawer starts inactive; SetDrawers activates it for any positive amount.
            g.drawer.gameObject.SetActive(false);
            groups.Add(g);
            return g;
        }

        // the clone's key binding display is hidden; with a quick key set,
        // a copy of it beside the icon shows that key as plain text
        private void MakeKeyLabel(int i, RectTransform iconRect, bool opensLeft, float iconVis, float iconScale)
        {
            InputBindingDisplayController controller = icons[i].GetComponentInChildren<InputBindingDisplayController>(true);
            if (controller == null) return;

            // the direct child of the icon that holds the binding display
            RectTransform wrap = controller.transform as RectTransform;
            // Walks up from the binding controller to the icon's direct child, giving up if the
            // controller is not under this icon.
            while (wrap.parent != null && wrap.parent != icons[i].transform)
                wrap = wrap.parent as RectTransform;
            if (wrap.parent != icons[i].transform) return;

            wrap.gameObject.SetActive(false);

            // A label is made only in input mode 0 for a slot with a configured quick key; an
            // unset key yields an empty name and no label.
            string quick = DialInputMode.Current == 0
                && i < HelldiversStaticValues.quickKeys.Length
                ? KeyName(HelldiversStaticValues.quickKeys[i]) : "";
            if (quick.Length == 0) return;

            GameObject go = UnityEngine.Object.Instantiate(wrap.gameObject, iconRect, false);
            go.name = "Key";
            foreach (InputBindingDisplayController c in go.GetComponentsInChildren<InputBindingDisplayController>(true))
            {
                TextMeshProUGUI tmp = c.GetComponent<TextMeshProUGUI>();
                // The copied controllers are removed so that only the quick-key text is shown.
                UnityEngine.Object.Destroy(c);
                if (tmp != null) tmp.text = quick;
            }

            RectTransform rt = go.transform as RectTransform;
            float align = opensLeft ? 1f : 0f;
            rt.anchorMin = rt.anchorMax = new Vector2(align, 0.5f);
            // The pivot is opposite the anchor, so the label hangs outside the icon on the
            // drawer's far side, 0.12 of an icon width away.
            rt.pivot = new Vector2(1f - align, 0.5f);
            // The label is drawn 1.25 times the icon's scale.
            rt.localScale = Vector3.one * iconScale * 1.25f;
            rt.anchoredPosition = new Vector2((opensLeft ? 1f : -1f) * iconVis * 0.12f, 0f);
            go.SetActive(true);
        }

        /// <summary>
        /// Modifiers are prepended in iteration order, so LeftShift with Alpha3 gives "Shift+3",
        /// and modifiers Ctrl then Shift give "Shift+Ctrl+3".
        /// </summary>
        private static string KeyName(KeyboardShortcut k)
        {
            if (k.MainKey == KeyCode.None) return "";
            string s = ShortKey(k.MainKey);
            foreach (KeyCode m in k.Modifiers)
                s = ShortKey(m) + "+" + s;
            return s;
        }

        /// <summary>
        /// Alpha3 becomes "3", Keypad5 "Num5", KeypadEnter "NumEnter", and Mouse0 "M1", using the
        /// Mouse key codes' consecutive enum values. Any other key keeps its enum name.
        /// </summary>
        private static string ShortKey(KeyCode c)
        {
            switch (c)
            {
                case KeyCode.LeftControl: case KeyCode.RightControl: return "Ctrl";
                case KeyCode.LeftShift: case KeyCode.RightShift: return "Shift";
                case KeyCode.LeftAlt: case KeyCode.RightAlt: return "Alt";
            }
            string s = c.ToString();
            if (s.StartsWith("Alpha")) return s.Substring(5);
            if (s.StartsWith("Keypad")) return "Num" + s.Substring(6);
            if (s.StartsWith("Mouse")) return "M" + ((int)c - (int)KeyCode.Mouse0 + 1);
            return s;
        }

        /// <summary>
        /// Measures the distance between the bottom-left and bottom-right corners in the space's
        /// local units, so any scale between the two transforms is included.
        /// </summary>
        private static float WidthIn(RectTransform rt, Transform space)
        {
            rt.GetWorldCorners(corners);
            Vector3 a = space.InverseTransformPoint(corners[0]);
            Vector3 b = space.InverseTransformPoint(corners[3]);
            return Vector3.Distance(a, b);
        }

        private static RectTransform NewRect(string name, Transform parent)
        {
            RectTransform rt = new GameObject(name, typeof(RectTransform)).GetComponent<RectTransform>();
            rt.SetParent(parent, false);
            return rt;
        }

        private static Image NewArrow(string name, Transform parent, float size)
        {
            RectTransform rt = NewRect(name, parent);
            rt.sizeDelta = new Vector2(size, size);
            Image img = rt.gameObject.AddComponent<Image>();
            img.sprite = ArrowSprite();
            img.raycastTarget = false;
            img.color = CodeDim;
            return img;
        }

        private static Sprite ArrowSprite()
        {
            // The sprite is loaded from the bundle on first use and cached for every arrow
            // afterwards.
            if (arrowSprite != null) return arrowSprite;
            arrowSprite = Asset.LoadAssetBundle("helldiverbundle").LoadAsset<Sprite>("UpArrow");
            return arrowSprite;
        }

        /// <summary>
        /// The root holds the icons and the drawer. iconBottom and pad are kept for Rebuild's
        /// vertical placement in the CleanestHud layout.
        /// </summary>
        private class Group
        {
            public RectTransform root;
            public RectTransform drawer;
            public CanvasGroup drawerGroup;
            public float iconBottom;
            public float pad;
        }
    }
}
