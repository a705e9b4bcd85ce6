using HelldiversMod.Modules;
using RoR2;
using RoR2.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace HelldiversMod.Survivors.Helldiver.Components {

    // The hacking game: a teal screen on the HUD, Round and Score up top, the
    // current stratagem name and its icon in the middle with the order behind it, and the
    // directions to press in the order you have to press them. The bar under it counts the
    // time left down, turning red as it runs out.
    //
    // There is no art to pull these from, so the panel, the bars and the frame are built
    // out of plain Images and the UpArrow sprite already shipped with the mod.
    // The text is the game's own UI text, so it comes out sharp at any size. The panel
    // builds once, on the local HUD, and only shows and hides from then on.
    [RequireComponent(typeof(StratagemHeroController))]
    public class StratagemHeroUI : MonoBehaviour {
        private StratagemHeroController ctrl;
        private Sprite arrow;

        private RectTransform root;
        private GameObject game;
        private GameObject result;

        private RectTransform panel;
        private HGTextMeshProUGUI round;
        private HGTextMeshProUGUI score;
        private HGTextMeshProUGUI nameText;
        private Image currentIcon;
        private readonly Image[] queue = new Image[QueueLength];
        private readonly Image[] arrows = new Image[MaxArrows];
        private HGTextMeshProUGUI resultText;

        private RectTransform timerFill;
        private Image timerFillImage;
        private float timerWidth;

        // the arrow row, measured against the panel once it is built
        private float arrowSize;
        private float arrowGap;
        private float arrowY;
        private float panelW;

        private const float ResultTime = 4f;

        private const int QueueLength = 5;

        // the longest sequence there is, so every arrow is built once and only shown
        // and hidden after that
        private const int MaxArrows = 12;

        private const float LabelSize = 22f;

        private const float NumberSize = 48f;

        // the stratagem name, on the yellow banner just above the arrow row
        private const float NameSize = 24f;

        // The screen's own colours, so the game reads the same whatever Risk of Rain's colours are
        static readonly Color ScreenBg = new Color(0.075f, 0.1f, 0.09f, 0.97f);
        static readonly Color BandBg = new Color(0.09f, 0.12f, 0.11f, 0.97f);
        static readonly Color Cyan = new Color(0.25f, 1f, 1f, 1f);
        static readonly Color NeonGreen = new Color(0.55f, 1f, 0.55f, 1f);
        static readonly Color Yellow = new Color(0.97f, 0.88f, 0.12f, 1f);
        static readonly Color BannerText = new Color(0.42f, 0.4f, 0.13f, 1f);
        static readonly Color ArrowGray = new Color(0.58f, 0.62f, 0.6f, 1f);
        static readonly Color ArrowDone = new Color(1f, 1f, 1f, 1f);
        static readonly Color WrongRed = new Color(1f, 0.22f, 0.15f, 1f);
        static readonly Color TrackGray = new Color(0.42f, 0.45f, 0.44f, 1f);

        private void Awake() {
            ctrl = GetComponent<StratagemHeroController>();
            ctrl.OnGameStart += OnGameStart;
            ctrl.OnChanged += Redraw;
            ctrl.OnGameEnd += OnGameEnd;

            AssetBundle bundle = Asset.LoadAssetBundle("helldiverbundle");
            arrow = bundle.LoadAsset<Sprite>("UpArrow");

            // Left off until a game starts, so Update does no timer work while nothing is on
            // screen.
            enabled = false;
        }

        private void OnDestroy() {
            if (ctrl != null) {
                ctrl.OnGameStart -= OnGameStart;
                ctrl.OnChanged -= Redraw;
                ctrl.OnGameEnd -= OnGameEnd;
            }
            if (root != null) {
                Destroy(root.gameObject);
            }
        }

        // ---- the game itself ----

        private void OnGameStart() {
            // A result banner still waiting to hide from the last game is cancelled, so it cannot
            // hide anything after this start.
            CancelInvoke(nameof(HideResult));

            if (root == null) {
                Build();
            }
            // With no HUD up yet there is nothing to build on, so the panel is tried again
            // the next time the game starts
            if (root == null) {
                return;
            }

            result.SetActive(false);
            game.SetActive(true);
            enabled = true;
        }

        private void OnGameEnd() {
            // Turned off before the null check, so the timer stops updating even when the panel
            // was never built.
            enabled = false;
            if (root == null) {
                return;
            }

            game.SetActive(false);

            resultText.text = ctrl.GameWon
                ? Language.GetStringFormatted("CALDAREX_HELLDIVER_HERO_COMPLETE", ctrl.Score)
                : Language.GetStringFormatted("CALDAREX_HELLDIVER_HERO_FAILED", ctrl.CurrentRound, ctrl.TotalRounds, ctrl.Score);
            result.SetActive(true);
            // The banner hides itself after ResultTime seconds unless another game starts first
            // and cancels it.
            Invoke(nameof(HideResult), ResultTime);
        }

        private void HideResult() {
            if (result != null) {
                result.SetActive(false);
            }
        }

        // ---- building it ----

        private static float Angle(StratagemHeroController.Direction dir) {
            switch (dir) {
                case StratagemHeroController.Direction.Right: return 90f;
                case StratagemHeroController.Direction.Down: return 180f;
                case StratagemHeroController.Direction.Left: return 270f;
                default: return 0f;
            }
        }

        // The HUD belonging to the local player, or null if there isn't one yet.
        private static HUD LocalHud() {
            LocalUser localUser = LocalUserManager.GetFirstLocalUser();
            foreach (HUD hud in HUD.readOnlyInstanceList) {
                if (hud != null && hud.localUserViewer == localUser) {
                    return hud;
                }
            }
            return null;
        }

        /// <summary>
        /// Everything is placed from the parent's top-left corner with y counted downward, so
        /// callers pass y as a positive distance and it is negated here.
        /// </summary>
        private static RectTransform Piece(string name, Transform parent, float x, float y, float w, float h) {
            RectTransform rt = new GameObject(name, typeof(RectTransform)).GetComponent<RectTransform>();
            rt.SetParent(parent, false);
            Vector2 topLeft = new Vector2(0f, 1f);
            rt.anchorMin = topLeft;
            rt.anchorMax = topLeft;
            rt.pivot = topLeft;
            rt.anchoredPosition = new Vector2(x, -y);
            rt.sizeDelta = new Vector2(w, h);
            return rt;
        }

        private static Image Fill(string name, Transform parent, float x, float y, float w, float h, Color color) {
            Image img = Piece(name, parent, x, y, w, h).gameObject.AddComponent<Image>();
            img.color = color;
            img.raycastTarget = false;
            return img;
        }

        private static Image Picture(string name, Transform parent, float x, float y, float w, float h, Sprite sprite) {
            Image img = Fill(name, parent, x, y, w, h, Color.white);
            img.sprite = sprite;
            img.preserveAspect = true;
            // With no sprite the Image is switched off rather than drawn as a plain white square.
            img.enabled = sprite != null;
            return img;
        }

        // Placed in its own box and left to overflow rather than wrap, so a sentence
        // that is too wide for the box runs past it instead of down a second line.
        private static HGTextMeshProUGUI Text(string name, Transform parent, float x, float y, float w, float h, float size, Color color, TextAlignmentOptions align, string text) {
            HGTextMeshProUGUI t = Piece(name, parent, x, y, w, h).gameObject.AddComponent<HGTextMeshProUGUI>();
            t.fontSize = size;
            t.fontStyle = FontStyles.Bold;
            t.alignment = align;
            t.color = color;
            t.enableWordWrapping = false;
            t.overflowMode = TextOverflowModes.Overflow;
            t.raycastTarget = false;
            t.text = text;
            return t;
        }

        private void Build() {
            HUD hud = LocalHud();
            if (hud == null || hud.mainContainer == null) {
                return;
            }

            root = new GameObject("StratagemHeroScreen", typeof(RectTransform)).GetComponent<RectTransform>();
            root.SetParent(hud.mainContainer.transform, false);
            root.anchorMin = Vector2.zero;
            root.anchorMax = Vector2.one;
            root.offsetMin = Vector2.zero;
            root.offsetMax = Vector2.zero;
            // Drawn after every other HUD child, so it sits on top of them.
            root.SetAsLastSibling();

            // The container has to be told its own size is settled before anything is
            // placed in it.
            Canvas.ForceUpdateCanvases();
            float w = root.rect.width;
            float h = root.rect.height;
            // The panel is 62% wide and 58% tall; on a 1920x1080 HUD that is about 1190x626,
            // placed 16% of the height down from the top.
            float pw = w * 0.62f;
            float ph = h * 0.58f;
            panelW = pw;
            panel = Piece("Game", root, (w - pw) / 2f, h * 0.16f, pw, ph);
            game = panel.gameObject;

            // the dark screen with its cyan edges, cut into a top band, the field and a
            // bottom band
            float bar = ph * 0.1f;
            const float edge = 5f;
            // The field is what is left between the two bands; each band is 10% of the panel
            // height, so the field is 80%.
            float screen = ph - 2f * bar;
            Fill("TopBand", panel, 0f, 0f, pw, bar, BandBg);
            Fill("Field", panel, 0f, bar, pw, screen, ScreenBg);
            Fill("BottomBand", panel, 0f, ph - bar, pw, bar, BandBg);
            Fill("TopBar", panel, 0f, bar - edge, pw, edge, Cyan);
            Fill("BottomBar", panel, 0f, ph - bar, pw, edge, Cyan);

            RectTransform contents = Piece("Contents", panel, 0f, bar, pw, screen);

            // ---- the two labels and numbers ----
            float row = screen * 0.3f;
            float icon = row * 0.52f;
            float iconX = pw * 0.215f;
            float topY = screen * 0.1f;

            // the two pairs of labels and numbers are each centered near their own edge of
            // the panel, Round on the left and Score on the right
            const float frameWidth = 4f;
            const float labelH = 28f;
            const float numH = 56f;
            float pairW = pw * 0.18f;
            // Centres the label and number stack, 28 + 56 = 84 tall, on the middle of the icon
            // row.
            float numY = topY + row / 2f - (labelH + numH) / 2f;
            // Both values are left edges, chosen so each pair centres on 10% and 90% of the panel
            // width.
            float leftPairX = pw * 0.1f - pairW / 2f;
            float rightPairX = pw * 0.9f - pairW / 2f;

            Text("RoundLabel", contents, leftPairX, numY, pairW, labelH, LabelSize, NeonGreen, TextAlignmentOptions.Center, Language.GetString("CALDAREX_HELLDIVER_HERO_ROUND"));
            round = Text("Round", contents, leftPairX, numY + labelH, pairW, numH, NumberSize, NeonGreen, TextAlignmentOptions.Center, "");

            Text("ScoreLabel", contents, rightPairX, numY, pairW, labelH, LabelSize, NeonGreen, TextAlignmentOptions.Center, Language.GetString("CALDAREX_HELLDIVER_HERO_SCORE"));
            score = Text("Score", contents, rightPairX, numY + labelH, pairW, numH, NumberSize, NeonGreen, TextAlignmentOptions.Center, "");

            // ---- the icon the player has to watch, in its own yellow frame ----
            Fill("FrameTop", contents, iconX - frameWidth, topY - frameWidth, row + 2f * frameWidth, frameWidth, Yellow);
            Fill("FrameBottom", contents, iconX - frameWidth, topY + row, row + 2f * frameWidth, frameWidth, Yellow);
            Fill("FrameLeft", contents, iconX - frameWidth, topY, frameWidth, row, Yellow);
            Fill("FrameRight", contents, iconX + row, topY, frameWidth, row, Yellow);
            currentIcon = Picture("Current", contents, iconX, topY, row, row, null);

            // every icon after it, in a row out to the right while they fit
            float next = iconX + row + frameWidth + 22f;
            float nextY = topY + row / 2f - icon / 2f;
            for (int idx = 0; idx < QueueLength; idx++) {
                queue[idx] = Picture("Next" + (idx + 1), contents, next, nextY, icon, icon, null);
                next += icon + 16f;
                // Stops once the next icon would reach past 80% of the panel width, so on narrow
                // screens some queue slots stay null; Redraw skips those.
                if (next + icon > pw * 0.8f) {
                    break;
                }
            }

            // ---- the directions, between the icon row and the timer ----
            float arrowsTop = topY + row + frameWidth + 14f;

            // ---- the stratagem name, on a yellow banner over the arrow row ----
            const float nameH = 40f;
            float bandW = pw * 0.6f;
            Fill("Banner", contents, iconX - frameWidth, arrowsTop, bandW, nameH, Yellow);
            nameText = Text("Name", contents, iconX - frameWidth, arrowsTop, bandW, nameH, NameSize, BannerText, TextAlignmentOptions.Center, "");

            // The arrows are rotated in place rather than swapping sprites, so every one
            // of them is built here and only shown and hidden afterwards
            arrowSize = screen * 0.2f;
            arrowGap = arrowSize * 0.22f;
            arrowY = arrowsTop + nameH + screen * 0.09f;
            for (int idx = 0; idx < MaxArrows; idx++) {
                Image img = Picture("Arrow" + idx, contents, 0f, 0f, arrowSize, arrowSize, arrow);
                // Centre pivot so the rotation spins each arrow in place; Redraw places arrows by
                // their centre for the same reason.
                img.rectTransform.pivot = new Vector2(0.5f, 0.5f);
                img.enabled = false;
                arrows[idx] = img;
            }

            // ---- the timer, along the bottom of the screen band ----
            const float trackH = 18f;
            // The track sits 6% of the field height above its bottom edge.
            float trackY = screen - trackH - screen * 0.06f;
            float trackX = iconX - frameWidth;
            timerWidth = bandW;
            Fill("TimerTrack", contents, trackX, trackY, timerWidth, trackH, TrackGray);
            // The fill starts full width on top of the track; Update shrinks only its width,
            // keeping the left edge fixed.
            timerFillImage = Fill("TimerFill", contents, trackX, trackY, timerWidth, trackH, Yellow);
            timerFill = timerFillImage.rectTransform;

            // ---- banner that comes up when the whole game is won or lost ----
            const float resultPad = 3f;
            float resultW = 680f;
            float resultH = NumberSize;
            RectTransform resultRoot = Piece("Result", root, (w - resultW) / 2f, h * 0.28f, resultW, resultH);
            result = resultRoot.gameObject;
            Fill("Back", resultRoot, 0f, 0f, resultW, resultH, ScreenBg);
            Fill("TopBar", resultRoot, 0f, 0f, resultW, resultPad, Cyan);
            Fill("BottomBar", resultRoot, 0f, resultH - resultPad, resultW, resultPad, Cyan);
            resultText = Text("Text", resultRoot, 0f, 0f, resultW, resultH, 19f, Yellow, TextAlignmentOptions.Center, "");

            // Hidden until the game actually starts, rather than showing on the HUD as soon as
            // it is built.
            game.SetActive(false);
            result.SetActive(false);
        }

        // ---- drawing it ----

        private void Update() {
            // Skipped before the panel exists, and when the limit is zero or less, so the division
            // below never runs on a zero limit.
            if (timerFill == null || ctrl.RoundTimeLimit <= 0f) {
                return;
            }

            float fraction = Mathf.Clamp01(ctrl.TimeRemaining / ctrl.RoundTimeLimit);
            timerFill.sizeDelta = new Vector2(timerWidth * fraction, timerFill.sizeDelta.y);
            // Turns red once a quarter or less of the round's time is left.
            timerFillImage.color = fraction > 0.25f ? Yellow : WrongRed;
        }

        private void Redraw() {
            if (root == null) {
                return;
            }

            round.text = ctrl.CurrentRound.ToString();
            score.text = ctrl.Score.ToString();
            nameText.text = ctrl.CurrentName != null ? ctrl.CurrentName.ToUpperInvariant() : "";

            currentIcon.sprite = ctrl.CurrentIcon;
            currentIcon.enabled = ctrl.CurrentIcon != null;

            // What comes after the one the player is on, run across in order, stopping at
            // the first gap so a blank icon never sits between two that are there
            bool keepGoing = true;
            for (int idx = 0; idx < QueueLength; idx++) {
                if (queue[idx] == null) {
                    continue;
                }
                // After the first missing icon every later slot is cleared, even where the
                // controller would still return one.
                Sprite sprite = keepGoing ? ctrl.IconForOffset(idx + 1) : null;
                if (sprite == null) {
                    keepGoing = false;
                }
                queue[idx].sprite = sprite;
                queue[idx].enabled = sprite != null;
            }

            // the direction list, shown in the order it has to be pressed in
            StratagemHeroController.Direction[] steps = ctrl.CurrentSequence;
            // Sequences longer than MaxArrows show only their first 12 directions.
            int count = steps != null ? Mathf.Min(steps.Length, MaxArrows) : 0;
            // Width from the first arrow's left edge to the last one's right edge, without a
            // trailing gap; with count 0 it goes negative, but no arrow is then placed.
            float rowWidth = count * (arrowSize + arrowGap) - arrowGap;
            // Centred across the whole panel width, not under the banner.
            float startX = (panelW - rowWidth) / 2f;

            for (int idx = 0; idx < MaxArrows; idx++) {
                Image img = arrows[idx];
                if (idx >= count) {
                    img.enabled = false;
                    continue;
                }
                img.enabled = true;
                img.rectTransform.anchoredPosition = new Vector2(
                    startX + idx * (arrowSize + arrowGap) + arrowSize / 2f,
                    -(arrowY + arrowSize / 2f));
                img.transform.localRotation = Quaternion.Euler(0f, 0f, -Angle(steps[idx]));

                // Arrows before InputIndex are already entered; only the arrow at InputIndex turns
                // red after a wrong press.
                if (idx < ctrl.InputIndex) {
                    img.color = ArrowDone;
                } else if (idx == ctrl.InputIndex && ctrl.LastInputResult == StratagemHeroController.InputResult.Wrong) {
                    img.color = WrongRed;
                } else {
                    img.color = ArrowGray;
                }
            }
        }
    }
}
