/*
 * Binds each child AudioSlider to the AudioMixer parameter named by its Key, converting between
 * the slider's linear 0 to 1 volume and the mixer's decibels in both directions, then hides the
 * panel until ToggleVisibility shows it.
 */
using UnityEngine;
using UnityEngine.Audio;

public class AudioUIController : MonoBehaviour
{
    public GameObject AudioPanel;
    public AudioMixer Mixer;

    private AudioSlider[] sliders;

    private void Start()
    {
        sliders = GetComponentsInChildren<AudioSlider>();
        foreach (var item in sliders)
        {
            if (Mixer.GetFloat(item.Key, out var initialMixerValue))
            {
                // Decibels back to linear: -6 dB gives about 0.5, and 0 dB gives 1.
                item.SetValue(Mathf.Pow(10.0f, initialMixerValue / 20.0f));
                item.OnValueChanged += UpdateMixerValue;
            }
            else
            {
                item.SetValue(0);
                item.Enable(false);
            }
        }
        AudioPanel.SetActive(false);
    }

    private void UpdateMixerValue(string key, float volume)
    {
        // Linear to decibels: 0.5 gives about -6 dB, and 0 gives the mixer's floor of -80 dB.
        Mixer.SetFloat(key, Mathf.Log10(Mathf.Max(volume, 0.0001f)) * 20.0f);
    }

    public void ToggleVisibility()
    {
        AudioPanel.SetActive(!AudioPanel.activeSelf);
    }
}
