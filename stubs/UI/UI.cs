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

        public bool interactable = true;
        public SliderEvent onValueChanged = new SliderEvent();

        /// <summary>Raises onValueChanged when the value changes.</summary>
        public float value
        {
            get => m_Value;
            set
            {
                if (m_Value == value) return;
                m_Value = value;
                onValueChanged.Invoke(value);
            }
        }

        public void SetValueWithoutNotify(float input) => m_Value = input;
    }
}
