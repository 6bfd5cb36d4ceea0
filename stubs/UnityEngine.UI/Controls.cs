// Stand-in for UnityEngine.UI's controls and layout (Selectable, Button, Slider, ScrollRect, LayoutElement,
// VerticalLayoutGroup, LayoutRebuilder): they hold their values and fire their events; a tap on a button is
// onClick.Invoke, called by the caller (a test, the start program) as the engine would.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;
    }

    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }

    public class Slider : Selectable
    {
        float _value;
        public float minValue { get; set; }
        public float maxValue { get; set; } = 1f;
        public float value { get => _value; set => _value = Mathf.Clamp(value, minValue, maxValue); }
    }

    public class ScrollRect : UIBehaviour
    {
        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2> { }

        Vector2 _normalizedPosition = new Vector2(0f, 1f);
        public ScrollRectEvent onValueChanged { get; set; } = new ScrollRectEvent();
        public bool vertical { get; set; } = true;
        public Vector2 velocity { get; set; }
        public float verticalNormalizedPosition
        {
            get => _normalizedPosition.y;
            set
            {
                if (_normalizedPosition.y == value) return;
                _normalizedPosition.y = value;
                onValueChanged.Invoke(_normalizedPosition);
            }
        }
    }

    public class LayoutElement : UIBehaviour
    {
        public float preferredWidth { get; set; } = -1f;
        public float preferredHeight { get; set; } = -1f;
    }

    public class VerticalLayoutGroup : UIBehaviour
    {
        public float spacing { get; set; }
    }

    public static class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
    }
}
