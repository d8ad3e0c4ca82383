/*
 * Shows the Filter object for a randomized duration at randomized intervals, playing the attached
 * AudioSource's own clip each time if one is present.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class PeriodicEvent : MonoBehaviour
{
    public float Timer = 5;
    public float Variation = 1;

    public float Duration = 1;
    public float DurationVariation = 0.5f;

    private float time;
    public GameObject Filter;

    private AudioSource audioSource;

    private void Start()
    {
        audioSource = GetComponent<AudioSource>();
        // The first event waits about twice as long; Timer 5 and Variation 1 give 9 to 11 seconds
        // here, and 4 to 6 for later events.
        time = 2 * Timer + Random.Range(-Variation, Variation);
    }

    IEnumerator ShowFilter()
    {
        Filter.SetActive(true);
        yield return new WaitForSeconds(Duration + Random.Range(-DurationVariation, DurationVariation));
        Filter.SetActive(false);
    }

    private void Update()
    {
        time -= Time.deltaTime;
        if (time < 0)
        {
            StartCoroutine(ShowFilter());
            if (audioSource != null)
            {
                audioSource.PlayOneShot(audioSource.clip);
            }
            time = Timer + Random.Range(-Variation, Variation);
        }
    }
}
