// Stand-in for Unity's UI (UnityEngine.UI), its events (UnityEngine.Events) and its event system
// (UnityEngine.EventSystems). Components keep what is set; there is no layout or drawing. The host
// clicks, drags and types through EventSystem.current, which hands each event to the handlers of the
// object or of its nearest parent that has one, as the engine's event system does.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public class Canvas : Behaviour { }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T>(T arg);
    public abstract class UnityEventBase { }
    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void Invoke() { foreach (var l in listeners.ToList()) l(); }
    }
    public class UnityEvent<T> : UnityEventBase
    {
        readonly List<UnityAction<T>> listeners = new List<UnityAction<T>>();
        public void AddListener(UnityAction<T> call) => listeners.Add(call);
        public void Invoke(T arg) { foreach (var l in listeners.ToList()) l(arg); }
    }
}

namespace UnityEngine.EventSystems
{
    public class BaseEventData { }
    public class PointerEventData : BaseEventData
    {
        public Vector2 position, delta;
    }
    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    /// <summary>
    /// Unity's EventTrigger passes each event to the entries in its triggers list. This one has no
    /// such list, so its handlers do nothing unless a subclass overrides them.
    /// </summary>
    public class EventTrigger : MonoBehaviour, IPointerClickHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public virtual void OnPointerClick(PointerEventData eventData) { }
        public virtual void OnBeginDrag(PointerEventData eventData) { }
        public virtual void OnDrag(PointerEventData eventData) { }
        public virtual void OnEndDrag(PointerEventData eventData) { }
    }

    public class EventSystem
    {
        /// <summary>
        /// Always present, and not a component. Unity's EventSystem.current stays null until an
        /// EventSystem component is enabled in the scene.
        /// </summary>
        public static EventSystem current { get; } = new EventSystem();
        public GameObject currentSelectedGameObject;

        static GameObject Handler<T>(GameObject go, out List<T> handlers)
        {
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                handlers = t.gameObject.GetComponents<T>().Where(h => !(h is Behaviour b) || b.isActiveAndEnabled).ToList();
                if (handlers.Count > 0) return t.gameObject;
            }
            handlers = null;
            return null;
        }

        /// <summary>A click on the object: its nearest click handlers answer. False when none does.</summary>
        public bool Click(GameObject go)
        {
            GameObject target = Handler<IPointerClickHandler>(go, out var handlers);
            if (target == null) return false;
            currentSelectedGameObject = target;
            var data = new PointerEventData { position = target.transform.position };
            foreach (var h in handlers) h.OnPointerClick(data);
            return true;
        }

        /// <summary>A drag of the object by delta, in the given number of frames.</summary>
        public bool Drag(GameObject go, Vector2 delta, int frames)
        {
            GameObject target = Handler<IDragHandler>(go, out var handlers);
            if (target == null) return false;
            var data = new PointerEventData { position = target.transform.position, delta = delta * (1f / frames) };
            foreach (var h in target.GetComponents<IBeginDragHandler>()) h.OnBeginDrag(data);
            for (int i = 0; i < frames; i++)
            {
                data.position += data.delta;
                foreach (var h in handlers) h.OnDrag(data);
                Engine.Frame();
            }
            foreach (var h in target.GetComponents<IEndDragHandler>()) h.OnEndDrag(data);
            return true;
        }

        /// <summary>Types over what the object's input field holds, a character at a time, then Enter.</summary>
        public bool Type(GameObject go, string text)
        {
            var field = go.GetComponentInChildren<UI.InputField>();
            if (field == null) return false;
            currentSelectedGameObject = field.gameObject;
            if (field.text.Length > 0)
            {
                field.text = string.Empty;
                field.onValueChange.Invoke(field.text);
            }
            foreach (char c in text)
            {
                // Every non-digit is dropped, including a leading minus sign, which Unity's
                // integer content type would accept.
                if (field.contentType == UI.InputField.ContentType.IntegerNumber && !char.IsDigit(c)) continue;
                field.text += c;
                field.onValueChange.Invoke(field.text);
            }
            field.onEndEdit.Invoke(field.text);
            field.OnSubmit(new BaseEventData());
            return true;
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
        public RectTransform rectTransform => (RectTransform)transform;
        public void SetAllDirty() { }
    }

    public class Image : Graphic
    {
        public enum FillMethod { Horizontal, Vertical, Radial360 }
        public enum Type { Simple, Sliced, Tiled, Filled }
        public Sprite sprite;
        public float fillAmount = 1;
        public FillMethod fillMethod;
        public Type type;
        /// <summary>
        /// Uses the whole texture's size. Unity uses the sprite's own rect, so a sprite cut from
        /// part of a texture gets its own smaller size there, not the texture's.
        /// </summary>
        public void SetNativeSize()
        {
            if (sprite != null) rectTransform.sizeDelta = new Vector2(sprite.texture.width, sprite.texture.height);
        }
    }

    public class Text : Graphic
    {
        public string text = string.Empty;
        public Font font;
        public int fontSize = 14;
        public TextAnchor alignment;
    }

    public struct ColorBlock
    {
        public Color normalColor, highlightedColor, pressedColor, disabledColor;
        public float colorMultiplier, fadeDuration;
        /// <summary>
        /// highlightedColor is plain white and disabledColor is left unset. Unity's default block
        /// uses light greys for both, with a half-transparent grey when disabled.
        /// </summary>
        public static ColorBlock defaultColorBlock => new ColorBlock
        {
            normalColor = Color.white, highlightedColor = Color.white, pressedColor = new Color(0.78f, 0.78f, 0.78f),
            colorMultiplier = 1, fadeDuration = 0.1f
        };
    }

    public class Selectable : MonoBehaviour
    {
        public ColorBlock colors = ColorBlock.defaultColorBlock;
        public Graphic targetGraphic;
        public bool interactable = true;
        public Image image { get { return targetGraphic as Image; } set { targetGraphic = value; } }
        public bool IsActive() => isActiveAndEnabled;
        protected virtual void Awake() { }
        protected virtual void OnDestroy() { }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive() && interactable) onClick.Invoke();
        }
    }

    public class InputField : Selectable
    {
        public enum ContentType { Standard, IntegerNumber, Password }
        public class SubmitEvent : UnityEvent<string> { }
        public class OnChangeEvent : UnityEvent<string> { }
        string value = string.Empty;
        public ContentType contentType;
        public Text textComponent;
        public SubmitEvent onEndEdit = new SubmitEvent();
        public OnChangeEvent onValueChange = new OnChangeEvent();
        public string text
        {
            get { return value; }
            // Setting text here fires no onValueChange, unlike Unity's InputField, which notifies
            // on every change; EventSystem.Type invokes the event itself after each character.
            set
            {
                this.value = value ?? string.Empty;
                if (textComponent != null) textComponent.text = contentType == ContentType.Password ? new string('*', this.value.Length) : this.value;
            }
        }
        public virtual void OnSubmit(BaseEventData eventData) { }
    }

    public class ScrollRect : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public bool horizontal = true, vertical = true;
        public RectTransform content;
        public virtual void OnBeginDrag(PointerEventData eventData) { }
        /// <summary>Moves the content with the pointer along the allowed axes.</summary>
        public virtual void OnDrag(PointerEventData eventData)
        {
            if (content == null) return;
            content.localPosition += new Vector3(horizontal ? eventData.delta.x : 0, vertical ? eventData.delta.y : 0, 0);
        }
        public virtual void OnEndDrag(PointerEventData eventData) { }
    }

    public class Mask : MonoBehaviour { public bool showMaskGraphic = true; }

    public class GridLayoutGroup : MonoBehaviour
    {
        public enum Constraint { Flexible, FixedColumnCount, FixedRowCount }
        public Vector2 cellSize, spacing;
        public TextAnchor childAlignment;
        public Constraint constraint;
        public int constraintCount;
    }

    public class CanvasScaler : MonoBehaviour { public Vector2 referenceResolution; }
}
