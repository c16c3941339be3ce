// Unity engine stand-in: UnityEngine.Events and the UnityEngine.UI pieces the scripts use.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public abstract class UnityEventBase
    {
        /// <summary>
        /// This list holds only listeners added at runtime; unlike Unity, this stub has no
        /// persistent listeners set in the Inspector, which Unity's RemoveAllListeners would leave
        /// in place.
        /// </summary>
        internal readonly List<UnityAction> listeners = new List<UnityAction>();
        public void RemoveAllListeners() => listeners.Clear();
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void RemoveListener(UnityAction call) => listeners.Remove(call);
        public void Invoke()
        {
            foreach (UnityAction a in listeners.ToArray()) a();
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour { }
    public class BaseRaycaster : UIBehaviour { }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : EventSystems.UIBehaviour
    {
        public bool raycastTarget { get; set; } = true;
        public RectTransform rectTransform => transform as RectTransform;
    }

    public class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        public Sprite sprite { get; set; }
        public void CalculateLayoutInputHorizontal() { }
        public void CalculateLayoutInputVertical() { }
    }

    public class Text : MaskableGraphic
    {
        public string text { get; set; } = string.Empty;
        public Font font { get; set; }
        public int fontSize { get; set; } = 14;
        public FontStyle fontStyle { get; set; }
        public TextAnchor alignment { get; set; }
        public HorizontalWrapMode horizontalOverflow { get; set; }
        public VerticalWrapMode verticalOverflow { get; set; }
    }

    public class Selectable : EventSystems.UIBehaviour
    {
        public enum Transition { None, ColorTint, SpriteSwap, Animation }
        public bool interactable { get; set; } = true;
        public Transition transition { get; set; } = Transition.ColorTint;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : Events.UnityEvent { }
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }

    public class GraphicRaycaster : EventSystems.BaseRaycaster { }
}
