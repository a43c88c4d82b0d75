// Stand-in for the Unity engine's UI (UnityEngine.UI, CanvasGroup, Canvas): components that hold what the
// scripts set; Selectable with explicit navigation; a click does what Unity's does.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
        public bool ignoreParentGroups { get; set; }
    }

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public class Canvas : Behaviour
    {
        public int sortingOrder { get; set; }
    }
}

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour
    {
        public bool IsActive()
        {
            return isActiveAndEnabled;
        }
    }

    public interface IEventSystemHandler { }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public interface ISubmitHandler : IEventSystemHandler
    {
        void OnSubmit(BaseEventData eventData);
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem)
        {
            // The EventSystem passed in doubles as currentInputModule here, whereas Unity's gives
            // that EventSystem's current input module.
            currentInputModule = eventSystem;
        }

        public EventSystem currentInputModule { get; private set; }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left, Right, Middle }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
            button = InputButton.Left;
        }

        public InputButton button { get; set; }
    }

    // The selected object of the UI; the first EventSystem enabled becomes current.
    public class EventSystem : UIBehaviour
    {
        private static EventSystem _current;
        private GameObject _selected;

        public static EventSystem current
        {
            get { return _current; }
            set { _current = value; }
        }

        public GameObject currentSelectedGameObject
        {
            get { return _selected; }
        }

        public GameObject lastSelectedGameObject { get; private set; }

        public GameObject firstSelectedGameObject { get; set; }

        private void OnEnable()
        {
            if (_current == null) _current = this;
        }

        private void OnDisable()
        {
            // Disabling the current EventSystem leaves none current here, even if another one is
            // enabled; in Unity the next enabled one takes over.
            if (_current == this) _current = null;
        }

        public void SetSelectedGameObject(GameObject selected)
        {
            // No deselect or select events reach the old or new object, and the pointer overload
            // drops its argument. Unity sends both events and returns early when the object is
            // already selected; here that re-selection still makes it lastSelectedGameObject.
            if (_selected != null) lastSelectedGameObject = _selected;
            _selected = selected;
        }

        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            SetSelectedGameObject(selected);
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public enum UnityEventCallState
    {
        Off = 0,
        EditorAndRuntime = 1,
        RuntimeOnly = 2
    }

    // Persistent listeners are those wired in a scene (the host adds them); runtime ones come from AddListener
    // and, as in Unity, are not copied by Instantiate.
    [Serializable]
    public abstract class UnityEventBase
    {
        private System.Collections.Generic.List<Delegate> _persistent = new System.Collections.Generic.List<Delegate>();
        private System.Collections.Generic.List<UnityEventCallState> _states = new System.Collections.Generic.List<UnityEventCallState>();
        [NonSerialized]
        private System.Collections.Generic.List<Delegate> _runtime = new System.Collections.Generic.List<Delegate>();

        public int GetPersistentEventCount()
        {
            return _persistent.Count;
        }

        public void SetPersistentListenerState(int index, UnityEventCallState state)
        {
            _states[index] = state;
        }

        public UnityEventCallState GetPersistentListenerState(int index)
        {
            return _states[index];
        }

        public void RemoveAllListeners()
        {
            _runtime.Clear();
        }

        internal void AddPersistent(Delegate call)
        {
            _persistent.Add(call);
            _states.Add(UnityEventCallState.RuntimeOnly);
        }

        internal void AddRuntime(Delegate call)
        {
            _runtime.Add(call);
        }

        internal void RemoveRuntime(Delegate call)
        {
            // List.Remove drops only the first matching entry, so a listener added twice still
            // fires once; Unity's RemoveListener removes every match.
            _runtime.Remove(call);
        }

        internal void InvokeAll(object[] args)
        {
            for (int i = 0; i < _persistent.Count; i++)
                if (_states[i] != UnityEventCallState.Off) _persistent[i].DynamicInvoke(args);
            foreach (Delegate d in _runtime.ToArray()) d.DynamicInvoke(args);
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { AddRuntime(call); }
        public void RemoveListener(UnityAction call) { RemoveRuntime(call); }
        public void Invoke() { InvokeAll(new object[0]); }

        // Host side: a listener wired in the scene, as the Inspector does.
        public void AddPersistentListener(UnityAction call) { AddPersistent(call); }
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { AddRuntime(call); }
        public void RemoveListener(UnityAction<T0> call) { RemoveRuntime(call); }
        public void Invoke(T0 arg0) { InvokeAll(new object[] { arg0 }); }
        public void AddPersistentListener(UnityAction<T0> call) { AddPersistent(call); }
    }
}

namespace UnityEngine.SceneManagement
{
    // Unity 5.3's scene API; the scripts only name the namespace, and load scenes through Application.
    public static class SceneManager { }
}

namespace UnityEngine.UI
{
    public class Graphic : UIBehaviour
    {
        public Color color { get; set; } = Color.white;

        public RectTransform rectTransform
        {
            get { return (RectTransform)transform; }
        }

        // Fades the alpha to the target over the duration (in unscaled time when asked).
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            // The fade writes color.a itself, whereas Unity's CrossFadeAlpha tweens the
            // CanvasRenderer's alpha and leaves color unchanged.
            if (!gameObject.activeInHierarchy || duration <= 0f)
            {
                Color c = color;
                c.a = alpha;
                color = c;
                return;
            }
            StartCoroutine(Fade(alpha, duration, ignoreTimeScale));
        }

        private System.Collections.IEnumerator Fade(float alpha, float duration, bool ignoreTimeScale)
        {
            float start = color.a, elapsed = 0f;
            while (elapsed < duration)
            {
                yield return null;
                elapsed += ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
                Color c = color;
                c.a = Mathf.Lerp(start, alpha, elapsed / duration);
                color = c;
            }
        }
    }

    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

    public class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        public string text { get; set; } = "";
        public int fontSize { get; set; } = 14;
        public FontStyle fontStyle { get; set; }
        public TextAnchor alignment { get; set; }
    }

    public class Image : MaskableGraphic
    {
        public Sprite sprite { get; set; }
        public Sprite overrideSprite { get; set; }
        public float fillAmount { get; set; } = 1f;
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }
    }

    [Serializable]
    public struct Navigation
    {
        public enum Mode { None = 0, Horizontal = 1, Vertical = 2, Automatic = 3, Explicit = 4 }

        public Mode mode { get; set; }
        public Selectable selectOnUp { get; set; }
        public Selectable selectOnDown { get; set; }
        public Selectable selectOnLeft { get; set; }
        public Selectable selectOnRight { get; set; }

        public static Navigation defaultNavigation
        {
            get { Navigation n = new Navigation(); n.mode = Mode.Automatic; return n; }
        }
    }

    // Navigation is explicit here: the Automatic mode's spatial search is not simulated.
    public class Selectable : UIBehaviour
    {
        private bool _interactable = true;

        public Navigation navigation { get; set; } = Navigation.defaultNavigation;
        public Graphic targetGraphic { get; set; }

        public bool interactable
        {
            get { return _interactable; }
            set { _interactable = value; }
        }

        public Animator animator
        {
            get { return GetComponent<Animator>(); }
        }

        // As Unity's: a CanvasGroup that is not interactable, on this object or a parent, turns it off; a group
        // that ignores parent groups ends the search upward.
        public virtual bool IsInteractable()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                bool ignoreParents = false;
                foreach (CanvasGroup group in t.GetComponents<CanvasGroup>())
                {
                    if (!group.interactable) return false;
                    if (group.ignoreParentGroups) ignoreParents = true;
                }
                if (ignoreParents) break;
            }
            return _interactable;
        }

        public Selectable FindSelectableOnUp() { return navigation.mode == Navigation.Mode.Explicit ? navigation.selectOnUp : null; }
        public Selectable FindSelectableOnDown() { return navigation.mode == Navigation.Mode.Explicit ? navigation.selectOnDown : null; }
        public Selectable FindSelectableOnLeft() { return navigation.mode == Navigation.Mode.Explicit ? navigation.selectOnLeft : null; }
        public Selectable FindSelectableOnRight() { return navigation.mode == Navigation.Mode.Explicit ? navigation.selectOnRight : null; }

        public virtual void Select()
        {
            if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(gameObject);
        }
    }

    public class Button : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        private void Press()
        {
            if (IsActive() && IsInteractable()) onClick.Invoke();
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left) Press();
        }

        public virtual void OnSubmit(BaseEventData eventData)
        {
            Press();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool> { }

        private bool _isOn;

        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();
        public Graphic graphic { get; set; }

        public bool isOn
        {
            get { return _isOn; }
            set
            {
                if (_isOn == value) return;
                _isOn = value;
                // The graphic is neither shown nor hidden here, whereas Unity fades it in or out
                // to match the new value.
                onValueChanged.Invoke(value);
            }
        }

        private void Flip()
        {
            if (IsActive() && IsInteractable()) isOn = !isOn;
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left) Flip();
        }

        public virtual void OnSubmit(BaseEventData eventData)
        {
            Flip();
        }
    }

    public class InputField : Selectable, IPointerClickHandler
    {
        /// <summary>
        /// characterLimit is not applied when text is set, whereas Unity's setter truncates text to
        /// a positive limit.
        /// </summary>
        public string text { get; set; } = "";
        public int characterLimit { get; set; }
        public bool isFocused { get; private set; }

        public void ActivateInputField()
        {
            // Focus is immediate here, whereas Unity's InputField becomes focused on its next
            // update.
            isFocused = true;
        }

        public void DeactivateInputField()
        {
            isFocused = false;
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            // Any mouse button focuses the field here, whereas Unity's InputField ignores clicks
            // other than the left button.
            Select();
            ActivateInputField();
        }
    }

    public class Scrollbar : Selectable
    {
        /// <summary>
        /// Neither value nor size is clamped to 0..1 or snapped to numberOfSteps here, as Unity's
        /// Scrollbar does.
        /// </summary>
        public float value { get; set; }
        public float size { get; set; } = 1f;
        public int numberOfSteps { get; set; }
    }

    public class LayoutGroup : UIBehaviour { }

    public class GridLayoutGroup : LayoutGroup
    {
        public enum Corner { UpperLeft, UpperRight, LowerLeft, LowerRight }
        public enum Axis { Horizontal, Vertical }

        public Corner startCorner { get; set; }
        public Axis startAxis { get; set; }
        public TextAnchor childAlignment { get; set; }
        public Vector2 spacing { get; set; }
        public Vector2 cellSize { get; set; } = new Vector2(100, 100);
        public int constraintCount { get; set; } = 2;
    }

    public class ContentSizeFitter : UIBehaviour
    {
        public enum FitMode { Unconstrained, MinSize, PreferredSize }

        public FitMode horizontalFit { get; set; }
        public FitMode verticalFit { get; set; }
    }
}
