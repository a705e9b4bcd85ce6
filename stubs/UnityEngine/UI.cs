// Stand-in for Unity's uGUI (UnityEngine.UI, UnityEngine.EventSystems): plain kept values so the plug-in's code runs. Not Unity's code.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.EventSystems
{
    public partial class UIBehaviour : MonoBehaviour
    {
    }

    public partial class EventSystem : UIBehaviour
    {
        // The most recently enabled event system.
        public static EventSystem current { get; set; }

        public GameObject currentSelectedGameObject { get; private set; }

        private void OnEnable()
        {
            // In this stub the most recently enabled system becomes current. Unity keeps a list of
            // enabled event systems, and current is the earliest one unless it is set.
            current = this;
        }

        private void OnDisable()
        {
            if (current == this)
            {
                // In this stub disabling the current system leaves none. Unity falls back to
                // another enabled event system.
                current = null;
            }
        }

        /// <summary>
        /// This stub only stores the object. Unity's setter also sends deselect and select events
        /// to the old and new objects.
        /// </summary>
        public void SetSelectedObject(GameObject selected)
        {
            currentSelectedGameObject = selected;
        }
    }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public partial class Graphic : UIBehaviour
    {
        public Color color = Color.white;
        public bool raycastTarget = true;
        public Material material;

        public RectTransform rectTransform
        {
            get { return transform as RectTransform; }
        }
    }

    public partial class MaskableGraphic : Graphic
    {
    }

    public partial class Image : MaskableGraphic
    {
        public Sprite sprite;
        public Type type;
        public bool preserveAspect;
        public float pixelsPerUnitMultiplier = 1f;

        public enum Type
        {
            Simple,
            Sliced,
            Tiled,
            Filled
        }
    }

    public partial class RawImage : MaskableGraphic
    {
    }

    public partial struct Navigation
    {
        public Mode mode;
        public Selectable selectOnUp;
        public Selectable selectOnDown;
        public Selectable selectOnLeft;
        public Selectable selectOnRight;

        public enum Mode
        {
            None = 0,
            Horizontal = 1,
            Vertical = 2,
            Automatic = 3,
            Explicit = 4
        }
    }

    public partial struct ColorBlock
    {
        public float colorMultiplier;
    }

    public partial class Selectable : UIBehaviour
    {
        public Navigation navigation = new Navigation { mode = Navigation.Mode.Automatic };
        public ColorBlock colors = new ColorBlock { colorMultiplier = 1f };
        public bool interactable = true;
        public Graphic targetGraphic;
        public Transition transition = Transition.ColorTint;

        public enum Transition
        {
            None,
            ColorTint,
            SpriteSwap,
            Animation
        }
    }

    public partial class Button : Selectable
    {
        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        [System.Serializable]
        public partial class ButtonClickedEvent : UnityEvent
        {
        }
    }

    public partial class LayoutElement : UIBehaviour
    {
        public bool ignoreLayout;
        public float preferredWidth = -1f;
        public float preferredHeight = -1f;
    }

    [RequireComponent(typeof(RectTransform))]
    public partial class LayoutGroup : UIBehaviour
    {
        public RectOffset padding = new RectOffset();
        public TextAnchor childAlignment;
    }

    public partial class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        public float spacing;
        public bool childForceExpandWidth = true;
        public bool childForceExpandHeight = true;
        public bool childControlWidth = true;
        public bool childControlHeight = true;
    }

    public partial class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
    }

    public partial class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
    }

    [RequireComponent(typeof(RectTransform))]
    public partial class ContentSizeFitter : UIBehaviour
    {
        public FitMode verticalFit;

        public enum FitMode
        {
            Unconstrained,
            MinSize,
            PreferredSize
        }
    }
}
