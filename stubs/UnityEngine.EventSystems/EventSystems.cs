// Stand-in for UnityEngine.EventSystems: there is no input module; a caller (a test) delivers pointer events by
// calling the handlers (OnPointerClick, ...) with a PointerEventData, as the engine would.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
    /// <summary>
    /// Nothing raycasts or dispatches pointer events here. EventTrigger answers only
    /// OnPointerClick, invoking its PointerClick entries from a copy of the list, so PointerDown
    /// and PointerUp entries are never called.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public class UIBehaviour : MonoBehaviour { }

    public class EventSystem : UIBehaviour
    {
        static EventSystem _current;
        public int pixelDragThreshold { get; set; } = 10;

        // The scene's event system; a scene without one gets a blank one, as the game expects one to be there.
        public static EventSystem current
        {
            get
            {
                if (_current == null) _current = FindObjectOfType<EventSystem>();
                if (_current == null) _current = new GameObject("EventSystem").AddComponent<EventSystem>();
                return _current;
            }
        }
    }

    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }

    public class BaseEventData
    {
        /// <summary>
        /// The event system argument is not kept.
        /// </summary>
        public BaseEventData(EventSystem eventSystem) { }
    }

    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public RaycastResult pointerCurrentRaycast { get; set; }
    }

    public enum EventTriggerType { PointerDown = 2, PointerUp = 3, PointerClick = 4 }

    public class EventTrigger : MonoBehaviour, IPointerClickHandler
    {
        [System.Serializable]
        public class TriggerEvent : UnityEvent<BaseEventData> { }

        [System.Serializable]
        public class Entry
        {
            public EventTriggerType eventID = EventTriggerType.PointerClick;
            public TriggerEvent callback = new TriggerEvent();
        }

        List<Entry> _triggers;
        public List<Entry> triggers { get => _triggers ?? (_triggers = new List<Entry>()); set => _triggers = value; }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            foreach (var entry in triggers.ToArray())
                if (entry.eventID == EventTriggerType.PointerClick) entry.callback?.Invoke(eventData);
        }
    }
}
