using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One audio-settings slider; Key is the mixer parameter it controls.
/// </summary>
public class AudioSlider : MonoBehaviour
{
    public string Key;
    public Action<string, float> OnValueChanged;

    private Slider slider;

    private void Awake()
    {
        slider = GetComponent<Slider>();
        slider.onValueChanged.AddListener(value => OnValueChanged?.Invoke(Key, value));
    }

    public void SetValue(float value)
    {
        slider.SetValueWithoutNotify(value);
    }

    public void Enable(bool enable)
    {
        slider.interactable = enable;
    }
}
