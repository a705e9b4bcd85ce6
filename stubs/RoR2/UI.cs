// Stand-in for the game's RoR2.UI API (HUD, HGButton, HGTextMeshProUGUI, LoadoutPanelController, SkillIcon, TypewriteTextController...): plain data and behaviour so the plug-in's code runs. Not the game's code.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using RoR2;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace RoR2.UI
{
    /// <summary>A player's HUD; every enabled one is listed in <see cref="readOnlyInstanceList"/>.</summary>
    public partial class HUD : MonoBehaviour
    {
        private static readonly List<HUD> instancesList = new List<HUD>();

        public static readonly ReadOnlyCollection<HUD> readOnlyInstanceList = new ReadOnlyCollection<HUD>(instancesList);

        public static event Action<HUD> onHudTargetChangedGlobal;

        public LocalUser localUserViewer;
        public GameObject mainContainer;
        public CameraRigController cameraRigController;
        public HealthBar healthBar;
        public SkillIcon[] skillIcons = new SkillIcon[0];
        public EquipmentIcon[] equipmentIcons = new EquipmentIcon[0];

        private CharacterMaster _targetMaster;

        /// <summary>Setting a different master raises <see cref="onHudTargetChangedGlobal"/>.</summary>
        public CharacterMaster targetMaster
        {
            get => _targetMaster;
            set
            {
                if (_targetMaster == value)
                {
                    return;
                }
                _targetMaster = value;
                onHudTargetChangedGlobal?.Invoke(this);
            }
        }

        public GameObject targetBodyObject => _targetMaster ? _targetMaster.GetBodyObject() : null;

        private void Awake()
        {
            global::On.RoR2.UI.HUD.Run_Awake(s => { }, this);
        }

        private void OnEnable()
        {
            instancesList.Add(this);
        }

        private void OnDisable()
        {
            instancesList.Remove(this);
        }
    }

    public partial class HudElement : MonoBehaviour
    {
        public HUD hud;
        public CharacterBody targetCharacterBody;
    }

    public partial class HealthBar : MonoBehaviour
    {
    }

    public partial class EquipmentIcon : MonoBehaviour
    {
    }

    public partial class SkillIcon : MonoBehaviour
    {
        public SkillSlot targetSkillSlot;
        public GenericSkill targetSkill;
        public PlayerCharacterMasterController playerCharacterMasterController;
    }

    public partial class CrosshairController : MonoBehaviour
    {
        public float maxSpreadAngle;
        public SpritePosition[] spriteSpreadPositions = new SpritePosition[0];
        public SkillStockSpriteDisplay[] skillStockSpriteDisplays = new SkillStockSpriteDisplay[0];
        public RawImage[] remapSprites = new RawImage[0];

        public partial struct SpritePosition
        {
        }

        public partial struct SkillStockSpriteDisplay
        {
        }
    }

    public partial class InputBindingDisplayController : MonoBehaviour
    {
    }

    /// <summary>Types its text out key by key; the delays are seconds.</summary>
    public partial class TypewriteTextController : MonoBehaviour
    {
        public float delayBetweenKeys;
        public float delayBetweenSentences;
        public float delayBetweenNewLines;
        public float delayBetweenTexts;
    }

    public partial class LanguageTextMeshController : MonoBehaviour
    {
        public string token;
    }

    public partial class HGTextMeshProUGUI : TextMeshProUGUI
    {
    }

    /// <summary>A Button that only reacts while <see cref="requiredTopLayer"/> is the top UI layer.</summary>
    public partial class MPButton : Button
    {
        public UILayerKey requiredTopLayer;
        public bool disableGamepadClick;
        public bool disablePointerClick;
    }

    public partial class HGButton : MPButton
    {
        public bool showImageOnHover = true;
        public bool updateTextOnHover;
        public LanguageTextMeshController hoverLanguageTextMeshController;
        public string hoverToken;
        public UnityEvent onSelect = new UnityEvent();
    }

    public partial class TooltipProvider : MonoBehaviour
    {
        public Color titleColor = Color.white;
        public string overrideTitleText;
        public string overrideBodyText;
    }

    public partial class ViewableTag : MonoBehaviour
    {
        public string viewableName;
    }

    public partial class UILayer : ScriptableObject
    {
        public int priority;
    }

    public partial class UILayerKey : MonoBehaviour
    {
        public UILayer layer;
        public UnityEvent onBeginRepresentTopLayer = new UnityEvent();
        public UnityEvent onEndRepresentTopLayer = new UnityEvent();
        public bool representsTopLayer;
    }

    public partial class MPEventSystem : EventSystem
    {
        public LocalUser localUser;
        public InputSource currentInputSource;
        public Rewired.Player player;

        public enum InputSource
        {
            Keyboard,
            Gamepad,
        }
    }

    public partial class MPEventSystemLocator : MonoBehaviour
    {
        private MPEventSystem assignedEventSystem;

        // The event system set on it, else the one its screen's MPEventSystemProvider hands out.
        public MPEventSystem eventSystem
        {
            get
            {
                if (assignedEventSystem)
                {
                    return assignedEventSystem;
                }
                MPEventSystemProvider provider = GetComponentInParent<MPEventSystemProvider>();
                return provider ? provider.eventSystem : null;
            }
            set { assignedEventSystem = value; }
        }
    }

    public partial class LoadoutPanelController : MonoBehaviour
    {
        public LanguageTextMeshController hoverTextDescription;
        public UILayerKey requiredUILayerKey;
        // The profile and body the panel shows (the game's field, public as in a publicized assembly).
        public DisplayData currentDisplayData;

        public struct DisplayData
        {
            public UserProfile userProfile;
            public BodyIndex bodyIndex;
        }

        /// <summary>Shows that profile and body: the panel is rebuilt for them.</summary>
        public void SetDisplayData(DisplayData displayData)
        {
            currentDisplayData = displayData;
            Rebuild();
        }

        public void Rebuild()
        {
            // The step passed in as the original does nothing in this stub, so a Rebuild only runs
            // whatever is hooked onto it; the game's Rebuild builds the panel's rows again for the
            // current profile and body.
            global::On.RoR2.UI.LoadoutPanelController.Run_Rebuild(self => { }, this);
        }
    }

    public partial class CharacterSelectController : MonoBehaviour
    {
        public void ClientSetReady()
        {
            // The original step is empty here too, so nothing becomes ready unless hooked code
            // does it; in the game this submits the local players' readiness.
            global::On.RoR2.UI.CharacterSelectController.Run_ClientSetReady(self => { }, this);
        }
    }
}
