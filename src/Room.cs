/*
 * Holds a room's spawn point and background music; the music plays through GameManager's shared
 * audio source, on Start when PlayOnEnter is set and a clip is assigned, or whenever PlayAudio is
 * called.
 */
using UnityEngine;

public class Room : MonoBehaviour
{
    public AudioClip RoomAudio;
    public float AudioVolume = 1.0f;

    public int RoomNumber;
    public GameObject TeleportPoint;
    public bool PlayOnEnter;

    private void Start()
    {
        if (RoomAudio != null && PlayOnEnter)
        {
            PlayAudio();
        }
    }

    public void PlayAudio()
    {
        GameManager.Instance.GameAudio.clip = RoomAudio;
        GameManager.Instance.GameAudio.volume = AudioVolume;
        GameManager.Instance.GameAudio.Play();
    }

    private void Update()
    {
    }
}
