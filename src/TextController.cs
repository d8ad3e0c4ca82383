/*
 * Shows a line of dialogue in a child TextMeshPro text with a sound, then clears it after a set
 * time. Start must run before SetDialogue, because it finds the audio source and the text
 * component.
 */
using MyBox;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class TextController : MonoBehaviour
{
    private AudioSource audioSource;

    private TextMeshProUGUI text;

    public float DefaultDuration;

    // Start is called before the first frame update
    void Start()
    {
        audioSource = GetComponent<AudioSource>();
        text = GetComponentInChildren<TextMeshProUGUI>();
    }

    public void SetDialogue(string text, float duration = -1) {
        // A duration of zero or less falls back to DefaultDuration.
        if (duration <= 0) { duration = DefaultDuration; }
        // Each call starts its own timer coroutine.
        StartCoroutine(DisplayDialogue(text, duration));
    }

    IEnumerator DisplayDialogue(string text, float duration = -1) {
        audioSource.PlayOneShot(audioSource.clip);
        this.text.text = text;
        yield return new WaitForSeconds(duration);
        // Clears the text once the duration has passed.
        this.text.text = "";
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
