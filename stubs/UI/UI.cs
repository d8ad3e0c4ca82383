// Stand-in for Unity's UI package (UnityEngine.UI): Image and Slider, nothing drawn.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Image : MonoBehaviour
    {
        public Color color = Color.white;
        public float fillAmount = 1;
    }

    public class Slider : MonoBehaviour
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float> { }

        [SerializeField]
        private float m_Value;

        public float minValue;
        public float maxValue = 1;
        public bool wholeNumbers;
        public bool interactable = true;
        public SliderEvent onValueChanged = new SliderEvent();

        /// <summary>Kept within minValue..maxValue, whole when wholeNumbers is set; raises onValueChanged when it changes.</summary>
        public float value
        {
            get => m_Value;
            set
            {
                value = Clamp(value);
                if (m_Value == value) return;
                m_Value = value;
                onValueChanged.Invoke(value);
            }
        }

        public void SetValueWithoutNotify(float input) => m_Value = Clamp(input);

        private float Clamp(float input)
        {
            input = Math.Min(Math.Max(input, minValue), maxValue);
            return wholeNumbers ? (float)Math.Round(input) : input;
        }
    }
}
