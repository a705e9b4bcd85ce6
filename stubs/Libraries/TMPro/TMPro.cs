// Stand-in for TextMesh Pro (TMPro): plain kept text settings so the plug-in's code runs. Not TextMesh Pro's code.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public enum TextAlignmentOptions
    {
        TopLeft = 257,
        Top = 258,
        TopRight = 260,
        Left = 513,
        Center = 514,
        Right = 516,
        BottomLeft = 1025,
        Bottom = 1026,
        BottomRight = 1028,
        MidlineLeft = 4097,
        Midline = 4098,
        MidlineRight = 4100
    }

    public enum TextOverflowModes
    {
        Overflow,
        Ellipsis,
        Masking,
        Truncate,
        ScrollRect,
        Page,
        Linked
    }

    [System.Flags]
    public enum FontStyles
    {
        Normal = 0,
        Bold = 1,
        Italic = 2,
        Underline = 4,
        LowerCase = 8,
        UpperCase = 16,
        SmallCaps = 32,
        Strikethrough = 64
    }

    public partial class TMP_Text : MaskableGraphic
    {
        /// <summary>
        /// These are plain fields here, so setting the text or any style changes nothing drawn,
        /// while TextMesh Pro's matching properties mark the text for a mesh rebuild.
        /// </summary>
        public string text = "";
        public float fontSize = 36f;
        public FontStyles fontStyle;
        public TextAlignmentOptions alignment = TextAlignmentOptions.TopLeft;
        public bool enableWordWrapping = true;
        public TextOverflowModes overflowMode;
        public Vector4 margin;
    }

    public partial class TextMeshProUGUI : TMP_Text
    {
    }

    public partial class TMP_InputField : Selectable
    {
    }
}
