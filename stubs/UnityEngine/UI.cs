// Stand-in for Unity's UI components (UnityEngine.UI) and events (UnityEngine.Events): they hold
// their values, and sliders and input fields raise their change events as Unity's do.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events {
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase { }

    public class UnityEvent : UnityEventBase {
        readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => listeners.Add(call);
        public void RemoveAllListeners() => listeners.Clear();

        public void Invoke() {
            foreach (UnityAction call in listeners.ToArray()) {
                call();
            }
        }
    }

    public class UnityEvent<T0> : UnityEventBase {
        readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) => listeners.Add(call);
        public void RemoveAllListeners() => listeners.Clear();

        public void Invoke(T0 arg0) {
            foreach (UnityAction<T0> call in listeners.ToArray()) {
                call(arg0);
            }
        }
    }
}

namespace UnityEngine.UI {
    public class Graphic : Behaviour {
        public Color color = Color.white;
    }

    public class Image : Graphic {
        public Sprite sprite;
    }

    public class Text : Graphic {
        public string text = "";
    }

    public class Selectable : Behaviour {
        public bool interactable = true;
        /// <summary>
        /// Reads the Image with GetComponent on every access; Unity's Selectable.image instead
        /// returns the target graphic cast to Image, which need not be on the same object.
        /// </summary>
        public Image image => GetComponent<Image>();

        /// <summary>
        /// Does nothing in this stub, while Unity's Select makes this object the current
        /// EventSystem's selected object.
        /// </summary>
        public void Select() { }
    }

    public class Button : Selectable {
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class InputField : Selectable {
        public class OnChangeEvent : UnityEvent<string> { }

        public OnChangeEvent onValueChanged = new OnChangeEvent();
        string m_Text = "";

        public string text {
            get => m_Text;
            set {
                value = value ?? "";
                if (m_Text != value) {
                    m_Text = value;
                    onValueChanged.Invoke(value);
                }
            }
        }
    }

    public class Slider : Selectable {
        public class SliderEvent : UnityEvent<float> { }

        public SliderEvent onValueChanged = new SliderEvent();
        float m_MinValue, m_MaxValue = 1, m_Value;

        public float minValue {
            get => m_MinValue;
            set { m_MinValue = value; Set(m_Value); }
        }

        public float maxValue {
            get => m_MaxValue;
            set { m_MaxValue = value; Set(m_Value); }
        }

        /// <summary>Kept inside minValue..maxValue; a change raises onValueChanged.</summary>
        public float value {
            get => m_Value;
            set => Set(value);
        }

        void Set(float input) {
            float clamped = Mathf.Clamp(input, m_MinValue, m_MaxValue);
            if (clamped != m_Value) {
                m_Value = clamped;
                onValueChanged.Invoke(clamped);
            }
        }
    }

    public class ScrollRect : Behaviour { }

    public class LayoutElement : Behaviour {
        public float minWidth, minHeight, flexibleWidth;
    }

    public class VerticalLayoutGroup : Behaviour {
        public float spacing;
        public bool childControlHeight, childControlWidth, childForceExpandHeight, childForceExpandWidth;
    }
}
