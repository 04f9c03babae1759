// Stand-in for UnityEngine.UI, TMPro and UnityEngine.EventSystems: the components keep their state
// (text, colour, value, isOn, interactable) and raise their events as Unity's do; nothing is drawn.
// The host clicks, types and points through StandIn.Pointer.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine
{
    /// <summary>
    /// Keeps UI widget state and fires value events while drawing nothing. StandIn.Pointer drives
    /// hover, clicks and typing by calling handlers, onClick and the value setters directly, and
    /// the hovered object is the only raycast hit.
    /// </summary>
    public class Canvas : Behaviour { }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class Graphic : Behaviour
    {
        [SerializeField] private Color m_Color = Color.white;

        public virtual Color color { get { return m_Color; } set { m_Color = value; } }

        public RectTransform rectTransform { get { return transform as RectTransform; } }
    }

    public class Text : Graphic
    {
        [SerializeField] private string m_Text = "";

        public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
    }

    public class Image : Graphic
    {
        [SerializeField] private Sprite m_Sprite;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
    }

    public class Outline : Behaviour
    {
        [SerializeField] private Color m_EffectColor = new Color(0, 0, 0, 0.5f);
        [SerializeField] private Vector2 m_EffectDistance = new Vector2(1, -1);

        public Color effectColor { get { return m_EffectColor; } set { m_EffectColor = value; } }

        public Vector2 effectDistance { get { return m_EffectDistance; } set { m_EffectDistance = value; } }
    }

    public class LayoutElement : Behaviour
    {
        [SerializeField] private float m_PreferredHeight = -1;

        public float preferredHeight { get { return m_PreferredHeight; } set { m_PreferredHeight = value; } }
    }

    public class CanvasScaler : Behaviour
    {
        [SerializeField] private float m_MatchWidthOrHeight;

        public float matchWidthOrHeight { get { return m_MatchWidthOrHeight; } set { m_MatchWidthOrHeight = value; } }
    }

    public class Selectable : Behaviour
    {
        [SerializeField] private bool m_Interactable = true;

        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
    }

    public class Button : Selectable
    {
        [Serializable]
        internal class ButtonClickedEvent : UnityEvent { }

        [SerializeField] private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        internal ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }
    }

    public class Toggle : Selectable
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool> { }

        [SerializeField] private bool m_IsOn;

        public ToggleEvent onValueChanged = new ToggleEvent();

        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (m_IsOn == value) return;
                m_IsOn = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class Slider : Selectable
    {
        [Serializable]
        internal class SliderEvent : UnityEvent<float> { }

        [SerializeField] private float m_MinValue;
        [SerializeField] private float m_MaxValue = 1;
        [SerializeField] private float m_Value;

        [SerializeField] internal SliderEvent onValueChanged = new SliderEvent();

        internal float minValue { get { return m_MinValue; } set { m_MinValue = value; } }

        internal float maxValue { get { return m_MaxValue; } set { m_MaxValue = value; } }

        public float value
        {
            get { return m_Value; }
            set
            {
                float v = Mathf.Clamp(value, m_MinValue, m_MaxValue);
                if (v == m_Value) return;
                m_Value = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    public class InputField : Selectable
    {
        [Serializable]
        internal class OnChangeEvent : UnityEvent<string> { }

        [SerializeField] private string m_Text = "";

        [SerializeField] internal OnChangeEvent onValueChanged = new OnChangeEvent();

        /// <summary>True once ActivateInputField has given it the keyboard focus.</summary>
        internal bool isFocused { get; set; }

        public string text
        {
            get { return m_Text; }
            // Unlike Unity, no content type, character validation or character limit is applied to
            // the text.
            set
            {
                string v = value ?? "";
                if (v == m_Text) return;
                m_Text = v;
                onValueChanged.Invoke(v);
            }
        }

        /// <summary>
        /// Unlike Unity, where focus is taken on a later update, this stub sets isFocused at once
        /// and clears it on every other InputField.
        /// </summary>
        public void ActivateInputField()
        {
            foreach (InputField other in StandIn.Engine.FindObjectsOfType<InputField>()) other.isFocused = false;
            isFocused = true;
        }
    }
}

namespace TMPro
{
    public class TMP_Text : UnityEngine.UI.Graphic
    {
        [UnityEngine.SerializeField] private string m_text = "";

        public virtual string text { get { return m_text; } set { m_text = value ?? ""; } }
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TMP_InputField : UnityEngine.UI.Selectable
    {
        [UnityEngine.SerializeField] private string m_Text = "";

        /// <summary>
        /// Unlike TextMesh Pro, setting text raises no onValueChanged event, because this stub has
        /// none.
        /// </summary>
        public string text { get { return m_Text; } set { m_Text = value ?? ""; } }
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
        public PointerEventData(EventSystem eventSystem) { }

        public Vector2 position { get; set; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
    }

    public interface IPointerEnterHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }

    public interface IPointerExitHandler
    {
        void OnPointerExit(PointerEventData eventData);
    }

    public class EventSystem : Behaviour
    {
        public static EventSystem current { get; private set; }

        /// <summary>
        /// Never cleared: unlike Unity, disabling or destroying the EventSystem leaves current
        /// pointing at it.
        /// </summary>
        private void OnEnable() { current = this; }

        /// <summary>The UI object under the pointer is the one the host points at (StandIn.Pointer.Hover).</summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            GameObject hovered = StandIn.Pointer.Hovered;
            if (hovered != null && hovered.activeInHierarchy) raycastResults.Add(new RaycastResult { gameObject = hovered });
        }
    }
}

namespace StandIn
{
    using UnityEngine;
    using UnityEngine.EventSystems;
    using UnityEngine.UI;

    /// <summary>What the host's pointer does to the UI: hover (enter and exit handlers), click, type.</summary>
    public static class Pointer
    {
        public static GameObject Hovered { get; private set; }

        public static void Hover(GameObject target)
        {
            if (Hovered == target) return;
            GameObject previous = Hovered;
            Hovered = target;
            PointerEventData data = new PointerEventData(EventSystem.current);
            if (previous != null && !previous.destroyed)
            {
                foreach (IPointerExitHandler h in Handlers<IPointerExitHandler>(previous)) h.OnPointerExit(data);
            }
            if (target != null)
            {
                foreach (IPointerEnterHandler h in Handlers<IPointerEnterHandler>(target)) h.OnPointerEnter(data);
            }
        }

        private static List<T> Handlers<T>(GameObject go)
        {
            List<T> found = new List<T>();
            for (Transform t = go.transform; t != null; t = t.parent) found.AddRange(t.gameObject.GetComponents<T>().Where(h => !(h is Behaviour b) || b.isActiveAndEnabled));
            return found;
        }

        /// <summary>Clicks a Button or a Toggle as a player would; false when it can't be clicked.</summary>
        public static bool Click(GameObject target)
        {
            if (target == null || !target.activeInHierarchy) return false;
            Hover(target);
            Button button = target.GetComponent<Button>();
            if (button != null && button.enabled)
            {
                if (!button.interactable) return false;
                button.onClick.Invoke();
                return true;
            }
            Toggle toggle = target.GetComponent<Toggle>();
            if (toggle != null && toggle.enabled)
            {
                if (!toggle.interactable) return false;
                toggle.isOn = !toggle.isOn;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Types into an InputField (focus, then the whole text) or a TMP_InputField; on a Slider,
        /// drags it to the typed value.
        /// </summary>
        public static bool Type(GameObject target, string text)
        {
            if (target == null || !target.activeInHierarchy) return false;
            TMPro.TMP_InputField tmp = target.GetComponent<TMPro.TMP_InputField>();
            if (tmp != null && tmp.interactable)
            {
                tmp.text = text;
                return true;
            }
            Slider slider = target.GetComponent<Slider>();
            if (slider != null && slider.interactable && float.TryParse(text, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float value))
            {
                slider.value = value;
                return true;
            }
            InputField field = target.GetComponent<InputField>();
            if (field == null || !field.interactable) return false;
            field.ActivateInputField();
            field.text = text;
            return true;
        }
    }
}
