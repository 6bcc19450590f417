// Part of the Unity engine stand-in: Unity UI components as plain values (no layout, no drawing); events fire as in Unity.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class VertexHelper
    {
        public void Clear() { }
    }

    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] bool m_RaycastTarget = true;
        [SerializeField] Material m_Material;
        [NonSerialized] UnityAction m_OnDirtyLayout, m_OnDirtyMaterial, m_OnDirtyVertices;

        /// <summary>
        /// Dirties the vertices even when the colour is unchanged; Unity dirties only on a change.
        /// </summary>
        public virtual Color color { get { return m_Color; } set { m_Color = value; SetVerticesDirty(); } }
        public bool raycastTarget { get { return m_RaycastTarget; } set { m_RaycastTarget = value; } }
        /// <summary>
        /// Runs the material callback on every set; Unity skips an unchanged material.
        /// </summary>
        public virtual Material material { get { return m_Material; } set { m_Material = value; if (m_OnDirtyMaterial != null) m_OnDirtyMaterial(); } }
        public RectTransform rectTransform { get { return transform as RectTransform; } }
        // No drawing: fades only keep the target values.
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) { }
        protected virtual void OnPopulateMesh(VertexHelper vh) { vh.Clear(); }
        protected void SetVerticesDirty() { if (m_OnDirtyVertices != null) m_OnDirtyVertices(); }
        protected void SetLayoutDirty() { if (m_OnDirtyLayout != null) m_OnDirtyLayout(); }
        public void RegisterDirtyLayoutCallback(UnityAction action) { m_OnDirtyLayout += action; }
        public void UnregisterDirtyLayoutCallback(UnityAction action) { m_OnDirtyLayout -= action; }
        public void RegisterDirtyMaterialCallback(UnityAction action) { m_OnDirtyMaterial += action; }
        public void UnregisterDirtyMaterialCallback(UnityAction action) { m_OnDirtyMaterial -= action; }
        public void RegisterDirtyVerticesCallback(UnityAction action) { m_OnDirtyVertices += action; }
        public void UnregisterDirtyVerticesCallback(UnityAction action) { m_OnDirtyVertices -= action; }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Filled }
        public enum FillMethod { Horizontal, Radial360 }
        public enum OriginHorizontal { Left }
        [SerializeField] Sprite m_Sprite;
        [SerializeField] Type m_Type;
        [SerializeField] float m_FillAmount = 1f;
        [SerializeField] FillMethod m_FillMethod = FillMethod.Radial360;
        [SerializeField] int m_FillOrigin;
        [SerializeField] bool m_FillClockwise = true;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; SetVerticesDirty(); } }
        /// <summary>
        /// Type, fill method, fill origin and fill clockwise dirty nothing here; Unity dirties the
        /// vertices when they change.
        /// </summary>
        public Type type { get { return m_Type; } set { m_Type = value; } }
        /// <summary>
        /// Dirties even when the clamped amount is unchanged, unlike Unity.
        /// </summary>
        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); SetVerticesDirty(); } }
        public FillMethod fillMethod { get { return m_FillMethod; } set { m_FillMethod = value; } }
        public int fillOrigin { get { return m_FillOrigin; } set { m_FillOrigin = value; } }
        public bool fillClockwise { get { return m_FillClockwise; } set { m_FillClockwise = value; } }
    }

    public class RawImage : MaskableGraphic
    {
        [SerializeField] Texture m_Texture;
        public Texture texture { get { return m_Texture; } set { m_Texture = value; SetVerticesDirty(); } }
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] string m_Text = "";
        [SerializeField] int m_FontSize = 14;
        public virtual string text { get { return m_Text; } set { if (m_Text == value) return; m_Text = value ?? ""; SetVerticesDirty(); SetLayoutDirty(); } }
        // No font is measured: a character is half the font size wide, a line the font size high.
        public float preferredWidth { get { return m_Text.Split('\n').Max(l => l.Length) * m_FontSize * 0.5f; } }
        public float preferredHeight { get { return m_Text.Split('\n').Length * m_FontSize; } }
    }

    public class CanvasScaler : UIBehaviour
    {
        [SerializeField] Vector2 m_ReferenceResolution = new Vector2(800, 600);
        public Vector2 referenceResolution { get { return m_ReferenceResolution; } set { m_ReferenceResolution = value; } }
    }

    public class LayoutElement : UIBehaviour
    {
        public float minWidth { get; set; } = -1;
        public float minHeight { get; set; } = -1;
    }

    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField] bool m_Interactable = true;
        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
        // Interactable unless a CanvasGroup above says otherwise, as in Unity.
        public virtual bool IsInteractable()
        {
            if (!m_Interactable) return false;
            for (var t = transform; t != null; t = t.parent)
            {
                var groups = t.GetComponents<CanvasGroup>().Where(g => g.enabled).ToArray();
                if (groups.Any(g => !g.interactable)) return false;
                if (groups.Any(g => g.ignoreParentGroups)) break;
            }
            return true;
        }
        public virtual void OnPointerDown(PointerEventData eventData) { }
        public virtual void OnPointerUp(PointerEventData eventData) { }
        public virtual void OnPointerEnter(PointerEventData eventData) { }
        public virtual void OnPointerExit(PointerEventData eventData) { }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }
        void Press() { if (IsActive() && IsInteractable()) m_OnClick.Invoke(); }
        public virtual void OnPointerClick(PointerEventData eventData) { if (eventData.button == PointerEventData.InputButton.Left) Press(); }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }
        [SerializeField] bool m_IsOn;
        public ToggleEvent onValueChanged = new ToggleEvent();
        public bool isOn
        {
            get { return m_IsOn; }
            set { if (m_IsOn == value) return; m_IsOn = value; onValueChanged.Invoke(m_IsOn); }
        }
        void Press() { if (IsActive() && IsInteractable()) isOn = !isOn; }
        /// <summary>
        /// Any mouse button toggles here; Unity toggles on the left button only.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData) { Press(); }
    }

    public class Slider : Selectable
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }
        [SerializeField] float m_MinValue;
        [SerializeField] float m_MaxValue = 1f;
        [SerializeField] bool m_WholeNumbers;
        [SerializeField] float m_Value;
        [SerializeField] SliderEvent m_OnValueChanged = new SliderEvent();
        public SliderEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
        public float value
        {
            get { return m_WholeNumbers ? Mathf.Round(m_Value) : m_Value; }
            set
            {
                var v = Mathf.Clamp(value, m_MinValue, m_MaxValue);
                if (m_WholeNumbers) v = Mathf.Round(v);
                if (m_Value == v) return;
                m_Value = v;
                m_OnValueChanged.Invoke(v);
            }
        }
    }

    public class Scrollbar : Selectable
    {
        [Serializable] public class ScrollEvent : UnityEvent<float> { }
        [SerializeField] float m_Value;
        [SerializeField] float m_Size = 0.2f;
        [SerializeField] ScrollEvent m_OnValueChanged = new ScrollEvent();
        public ScrollEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
        public float size { get { return m_Size; } set { m_Size = Mathf.Clamp01(value); } }
        public float value
        {
            get { return m_Value; }
            set { var v = Mathf.Clamp01(value); if (m_Value == v) return; m_Value = v; m_OnValueChanged.Invoke(v); }
        }
    }

    public class Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            [SerializeField] string m_Text;
            [SerializeField] Sprite m_Image;
            public string text { get { return m_Text; } set { m_Text = value; } }
            public Sprite image { get { return m_Image; } set { m_Image = value; } }
        }
        [Serializable] public class DropdownEvent : UnityEvent<int> { }
        [SerializeField] List<OptionData> m_Options = new List<OptionData>();
        [SerializeField] int m_Value;
        [SerializeField] DropdownEvent m_OnValueChanged = new DropdownEvent();
        public DropdownEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
        public int value
        {
            get { return m_Value; }
            set
            {
                var v = Mathf.Clamp(value, 0, Math.Max(0, m_Options.Count - 1));
                if (m_Value == v) return;
                m_Value = v;
                m_OnValueChanged.Invoke(v);
            }
        }
        public List<OptionData> options { get { return m_Options; } set { m_Options = value; } }
        public void AddOptions(List<OptionData> options) { m_Options.AddRange(options); }
        public void ClearOptions() { m_Options.Clear(); m_Value = 0; }
    }

    public class InputField : Selectable, ISubmitHandler
    {
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        [SerializeField] string m_Text = "";
        [SerializeField] SubmitEvent m_OnEndEdit = new SubmitEvent();
        [SerializeField] OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        public SubmitEvent onEndEdit { get { return m_OnEndEdit; } set { m_OnEndEdit = value; } }
        public OnChangeEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
        public string text
        {
            get { return m_Text; }
            set
            {
                var v = value ?? "";
                if (m_Text == v) return;
                m_Text = v;
                m_OnValueChanged.Invoke(v);
            }
        }
        /// <summary>
        /// Fires onEndEdit at once, with no active or interactable check. Unity's OnSubmit only
        /// focuses the field, and onEndEdit comes when editing ends.
        /// </summary>
        public virtual void OnSubmit(BaseEventData eventData) { m_OnEndEdit.Invoke(m_Text); }
    }

    public class ScrollRect : UIBehaviour, IInitializePotentialDragHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }
        [SerializeField] RectTransform m_Content;
        [SerializeField] bool m_Horizontal = true;
        [SerializeField] bool m_Vertical = true;
        [SerializeField] RectTransform m_Viewport;
        [SerializeField] Scrollbar m_VerticalScrollbar;
        [SerializeField] ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();
        [SerializeField] Vector2 m_NormalizedPosition = new Vector2(0, 1);

        public RectTransform content { get { return m_Content; } set { m_Content = value; } }
        public bool horizontal { get { return m_Horizontal; } set { m_Horizontal = value; } }
        public bool vertical { get { return m_Vertical; } set { m_Vertical = value; } }
        public Scrollbar verticalScrollbar { get { return m_VerticalScrollbar; } set { m_VerticalScrollbar = value; } }
        public ScrollRectEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
        public Vector2 normalizedPosition
        {
            get { return m_NormalizedPosition; }
            // Fires at once. Unity raises onValueChanged in LateUpdate after the content has
            // moved.
            set { if (m_NormalizedPosition == value) return; m_NormalizedPosition = value; m_OnValueChanged.Invoke(value); }
        }
        public float horizontalNormalizedPosition { get { return m_NormalizedPosition.x; } set { normalizedPosition = new Vector2(value, m_NormalizedPosition.y); } }
        public float verticalNormalizedPosition { get { return m_NormalizedPosition.y; } set { normalizedPosition = new Vector2(m_NormalizedPosition.x, value); } }
        public virtual void OnInitializePotentialDrag(PointerEventData eventData) { }
        public virtual void OnBeginDrag(PointerEventData eventData) { }
        /// <summary>
        /// Empty, so dragging never moves the content here, unlike Unity.
        /// </summary>
        public virtual void OnDrag(PointerEventData eventData) { }
        public virtual void OnEndDrag(PointerEventData eventData) { }
    }
}
