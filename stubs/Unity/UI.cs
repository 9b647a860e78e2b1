// Stand-in for Unity's uGUI (UnityEngine.UI and UnityEngine.EventSystems, not rebuilt): the components hold
// their state and raise their events; nothing is drawn and no layout is done.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        static Material s_defaultGraphicMaterial;

        public Color color = Color.white;
        [SerializeField] Material m_Material;

        public static Material defaultGraphicMaterial
        {
            get
            {
                if (s_defaultGraphicMaterial == null)
                    s_defaultGraphicMaterial = new Material { name = "Default UI Material" };
                return s_defaultGraphicMaterial;
            }
        }

        public Material material
        {
            get => m_Material != null ? m_Material : defaultGraphicMaterial;
            set => m_Material = value;
        }
    }

    public class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        public enum Type
        {
            Simple,
            Sliced,
            Tiled,
            Filled
        }

        public Sprite sprite;
        public Type type = Type.Simple;
        [SerializeField] float m_FillAmount = 1f;

        public float fillAmount
        {
            get => m_FillAmount;
            set => m_FillAmount = Mathf.Clamp01(value);
        }
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] string m_Text = "";

        public string text
        {
            get => m_Text;
            set => m_Text = value ?? "";
        }
    }

    public class Selectable : Behaviour
    {
        [SerializeField] Image m_Image;

        public Image image
        {
            // Falls back to an Image on the same object. Unity's Selectable returns its target
            // graphic cast to Image, with no lookup.
            get => m_Image != null ? m_Image : GetComponent<Image>();
            set => m_Image = value;
        }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get => m_OnClick;
            set => m_OnClick = value;
        }
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        [SerializeField] bool m_IsOn;
        ToggleEvent m_OnValueChanged = new ToggleEvent();
        ToggleGroup m_Group;

        public ToggleGroup group
        {
            get => m_Group;
            set
            {
                m_Group?.m_Toggles.Remove(this);
                m_Group = value;
                m_Group?.m_Toggles.Add(this);
            }
        }

        public ToggleEvent onValueChanged
        {
            get => m_OnValueChanged;
            set => m_OnValueChanged = value;
        }

        /// <summary>
        /// This group has no allowSwitchOff and ignores whether the group or the toggle is active.
        /// Unity's ToggleGroup lets the on toggle be switched off when allowSwitchOff is set.
        /// </summary>
        public bool isOn
        {
            get => m_IsOn;
            set
            {
                // In a group the toggle that is on stays on, and turning one on turns the others off.
                if (m_IsOn == value || (!value && m_Group != null))
                    return;
                m_IsOn = value;
                if (m_Group != null)
                {
                    foreach (Toggle other in m_Group.m_Toggles.ToArray())
                    {
                        if (other != this && other.m_IsOn)
                        {
                            other.m_IsOn = false;
                            other.m_OnValueChanged.Invoke(false);
                        }
                    }
                }
                m_OnValueChanged.Invoke(value);
            }
        }
    }

    public class ToggleGroup : Behaviour
    {
        internal readonly List<Toggle> m_Toggles = new List<Toggle>();
    }

    public class ScrollRect : Behaviour
    {
        public RectTransform content;
        public bool horizontal = true;
    }

    public class GridLayoutGroup : Behaviour
    {
        public int constraintCount = 2;
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : Behaviour
    {
        public int pixelDragThreshold = 10;
    }
}
