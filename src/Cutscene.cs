/*
 * Base for cutscenes started by a player-category collider entering the trigger. Play raises
 * OnStart and gives the stationary Cinemachine camera priority 20 at CameraZoom. It then blocks
 * player input and NPC attacks, runs the subclass's PlaySpecific, restores input and attacks,
 * drops camera priority to 0, raises OnEnd and deactivates the object. Subclasses build their
 * sequence from PlayDialogue and the two camera-aiming helpers.
 */
using Cinemachine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public abstract class Cutscene : MonoBehaviour
{
    public UnityEvent OnStart;
    public UnityEvent OnEnd;

    public GameObject CameraPoint;

    [System.Serializable]
    public class DialoguePart{
        public TextController TextController;
        [TextArea]
        public string Dialogue;
        /// <summary>
        /// Zero or less means PlayDialogue waits the TextController's DefaultDuration instead.
        /// </summary>
        public float Duration = -1;
    }

    [System.Serializable]
    public class Parts
    {
        public List<DialoguePart> Dialogues;
    }

    /// <summary>
    /// Groups of dialogue lines, selected by index in PlayDialogue.
    /// </summary>
    public List<Parts> DialogueParts;

    public float CameraZoom;

    protected AudioSource audioSource;

    private void Start()
    {
        audioSource = GetComponent<AudioSource>();
    }

    private void Update()
    {
        
    }

    public abstract IEnumerator PlaySpecific();

    /// <summary>
    /// Shows the lines of one group in order and waits each line's duration before the next. For
    /// example, lines with 2 and -1 and a default of 3 take 5 s. An index outside DialogueParts
    /// throws.
    /// </summary>
    protected IEnumerator PlayDialogue(int index)
    {
        Parts part = DialogueParts[index];
        foreach (var item in part.Dialogues)
        {
            item.TextController.SetDialogue(item.Dialogue, item.Duration);
            float duration = item.Duration;
            if (item.Duration <= 0)
            {
                duration = item.TextController.DefaultDuration;
            }
            yield return new WaitForSeconds(duration);
        }
        yield break;
    }

    /// <summary>
    /// Only x and y are copied, so the camera keeps its own z depth.
    /// </summary>
    protected void SetCamToPlayer() {
        Vector3 pos = SmartSingleton<GameManager>.Instance.StationaryCamera.transform.position;
        Vector3 playerPosition = SmartSingleton<GameManager>.Instance.Player.transform.position;

        pos.x = playerPosition.x;
        pos.y = playerPosition.y;
        SmartSingleton<GameManager>.Instance.StationaryCamera.transform.position = pos;
    }

    protected void SetCamToPoint()
    {
        Vector3 pos = SmartSingleton<GameManager>.Instance.StationaryCamera.transform.position;
        Vector3 pointPosition = CameraPoint.transform.position;

        pos.x = pointPosition.x;
        pos.y = pointPosition.y;
        SmartSingleton<GameManager>.Instance.StationaryCamera.transform.position = pos;
    }

    public virtual IEnumerator Play()
    {
        OnStart.Invoke();
        SmartSingleton<GameManager>.Instance.StationaryCamera.Priority = 20;
        SmartSingleton<GameManager>.Instance.StationaryCamera.m_Lens.OrthographicSize = CameraZoom;
        SmartSingleton<GameManager>.Instance.Player.DisableInput();
        SmartSingleton<GameManager>.Instance.ToggleNPCAttack(false);

        yield return PlaySpecific();

        SmartSingleton<GameManager>.Instance.ToggleNPCAttack(true);
        SmartSingleton<GameManager>.Instance.Player.EnableInput();

        SmartSingleton<GameManager>.Instance.StationaryCamera.Priority = 0;
        OnEnd.Invoke();
        // Deactivating the object stops it receiving trigger callbacks, so the cutscene does not
        // replay.
        gameObject.SetActive(false);
    }

    public void OnTriggerEnter2D(Collider2D collision)
    {
        if (Tag.IsObjectCategory(collision.gameObject, Tag.ObjectCategory.Player))
        {
            StartCoroutine(Play());
        }
    }
}
