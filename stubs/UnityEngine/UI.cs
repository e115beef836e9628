// Stand-in for UnityEngine.UI: Text, Image, Button, Slider and ScrollRect keeping what is set; clicks go through EngineHost.Click.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
    }

    public class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        [SerializeField] string m_Text = "";
        public int fontSize = 14;
        public virtual string text { get => m_Text; set => m_Text = value ?? ""; }
    }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        public Sprite sprite;
        public Type type;
        float m_FillAmount = 1f;
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
    }

    public class Selectable : Behaviour
    {
        public bool interactable = true;
        public Graphic targetGraphic;
        public Image image { get => targetGraphic as Image; set => targetGraphic = value; }
    }

    public class Button : Selectable
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class Slider : Selectable
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }
        public SliderEvent onValueChanged = new SliderEvent();
        [SerializeField] float m_MinValue, m_MaxValue = 1f, m_Value;

        public float minValue { get => m_MinValue; set { m_MinValue = value; Set(m_Value); } }
        public float maxValue { get => m_MaxValue; set { m_MaxValue = value; Set(m_Value); } }
        public float value { get => m_Value; set => Set(value); }

        void Set(float input)
        {
            float v = Mathf.Clamp(input, m_MinValue, m_MaxValue);
            if (v == m_Value) return;
            m_Value = v;
            onValueChanged.Invoke(v);
        }
    }

    /// <summary>A held drag moves the content with the pointer where it is larger than the view (clamped, no inertia).</summary>
    public class ScrollRect : MonoBehaviour
    {
        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }
        public RectTransform content;
        public bool horizontal = true, vertical = true;
        public Vector2 velocity;
        public ScrollRectEvent onValueChanged = new ScrollRectEvent();
        Vector2 m_Normalized;

        public Vector2 normalizedPosition
        {
            get => m_Normalized;
            // Setting the normalized position here only stores it and raises onValueChanged;
            // content is never moved, unlike Unity, which repositions the content to match.
            set { if (m_Normalized == value) return; m_Normalized = value; onValueChanged.Invoke(value); }
        }
        public float horizontalNormalizedPosition { get => m_Normalized.x; set => normalizedPosition = new Vector2(value, m_Normalized.y); }
        public float verticalNormalizedPosition { get => m_Normalized.y; set => normalizedPosition = new Vector2(m_Normalized.x, value); }
        Vector3 lastPointer;

        void Update()
        {
            if (Input.GetMouseButton(0) && !Input.GetMouseButtonDown(0) && content != null)
            {
                Vector2 room = content.sizeDelta - ((RectTransform)transform).sizeDelta;
                Vector2 drag = Input.mousePosition - lastPointer;
                Vector2 position = m_Normalized;
                if (horizontal && room.x > 0) position.x = Mathf.Clamp01(position.x - drag.x / room.x);
                if (vertical && room.y > 0) position.y = Mathf.Clamp01(position.y - drag.y / room.y);
                normalizedPosition = position;
            }
            lastPointer = Input.mousePosition;
        }
    }
}
