// Stand-in for Unity's UI (UnityEngine.UI), UnityEvents (UnityEngine.Events) and TextMesh Pro (TMPro): the state the
// scripts set and read, the events the input commands fire, and what the "show" command prints.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        internal List<Delegate> calls = new List<Delegate>();
        public void RemoveAllListeners() => calls.Clear();
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => calls.Add(call);
        public void RemoveListener(UnityAction call) => calls.Remove(call);
        public void Invoke() => calls.Cast<UnityAction>().ToList().ForEach(c => c());
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => calls.Add(call);
        public void RemoveListener(UnityAction<T0> call) => calls.Remove(call);
        public void Invoke(T0 arg0) => calls.Cast<UnityAction<T0>>().ToList().ForEach(c => c(arg0));
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class Text : Graphic
    {
        public string text = "";
        internal override string Describe() => "\"" + text + "\"";
    }

    public struct ColorBlock
    {
        public Color normalColor, highlightedColor, pressedColor, selectedColor;
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;
        public ColorBlock colors;
        internal override string Describe() => interactable ? null : "[not interactable]";
    }

    public class Button : Selectable
    {
        public UnityEvent onClick = new UnityEvent();
    }

    public class Toggle : Selectable
    {
        [SerializeField] bool m_IsOn;
        public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();
        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (m_IsOn == value)
                    return;
                m_IsOn = value;
                onValueChanged.Invoke(value);
            }
        }
        internal override string Describe() => (m_IsOn ? "[on]" : "[off]") + base.Describe();
    }

    public class InputField : Selectable
    {
        public string text = "";
        internal override string Describe() => "\"" + text + "\"" + base.Describe();
    }
}

namespace TMPro
{
    public class TMP_Text : UnityEngine.UI.Graphic
    {
        public string text = "";
        internal override string Describe() => "\"" + text + "\"";
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TMP_Dropdown : UnityEngine.UI.Selectable
    {
        public class OptionData
        {
            public string text;
            public OptionData(string text) { this.text = text; }
        }

        public List<OptionData> options = new List<OptionData>();
        public TMP_Text captionText;
        public UnityEvent<int> onValueChanged = new UnityEvent<int>();
        [SerializeField] int m_Value;

        // Setting a new value shows its option and fires onValueChanged; the same value does nothing.
        public int value
        {
            get { return m_Value; }
            set
            {
                if (value == m_Value || options.Count == 0)
                    return;
                m_Value = Math.Clamp(value, 0, options.Count - 1);
                // captionText must be set, since this line dereferences it; TextMesh Pro leaves
                // the caption alone when it is null.
                captionText.text = options[m_Value].text;
                onValueChanged.Invoke(m_Value);
            }
        }
    }
}
