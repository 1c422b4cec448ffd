// Stand-in for the Unity engine's UI and event system: the state the game's scripts set and read.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class Text : Behaviour
    {
        public string text = "";
    }

    public class InputField : Behaviour
    {
        public string text = "";
    }

    public class ScrollRect : Behaviour
    {
        public Vector2 normalizedPosition = new Vector2(0, 1);
    }

    public class CanvasScaler : Behaviour { }

    public class Toggle : Behaviour
    {
        public bool isOn;
    }
}

namespace UnityEngine.EventSystems
{
    public class BaseEventData { }

    public class PointerEventData : BaseEventData
    {
        public Vector2 position;
        public Vector2 delta;
    }

    public interface IPointerDownHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public enum EventTriggerType { BeginDrag, Drag, EndDrag }

    public class EventTrigger : MonoBehaviour
    {
        public List<Entry> triggers = new List<Entry>();

        public class Entry
        {
            public EventTriggerType eventID;
            public TriggerEvent callback = new TriggerEvent();
        }

        public class TriggerEvent
        {
            private readonly List<Action<BaseEventData>> listeners = new List<Action<BaseEventData>>();
            public void AddListener(Action<BaseEventData> call) { listeners.Add(call); }
            public void Invoke(BaseEventData data) { foreach (Action<BaseEventData> call in listeners) call(data); }
        }

        public void OnBeginDrag(PointerEventData data) { Run(EventTriggerType.BeginDrag, data); }
        public void OnDrag(PointerEventData data) { Run(EventTriggerType.Drag, data); }
        public void OnEndDrag(PointerEventData data) { Run(EventTriggerType.EndDrag, data); }

        private void Run(EventTriggerType type, BaseEventData data)
        {
            foreach (Entry entry in triggers)
                if (entry.eventID == type)
                    entry.callback.Invoke(data);
        }
    }
}
