using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Runs a phased boss fight. StartFight enters phase 0, and SwitchPhase plays each phase's
/// dialogue, starts spawner waves, restores health, and teleports the general between UpperSpot and
/// LowerSpot with a tint-and-fade transition. Phases advance in two ways: SpawnerDone moves on
/// after two spawner reports, and Hurt moves on when the shared Health reaches zero. Phase 4 raises
/// the death callbacks and ends the fight. When the player dies, everything returns to phase 0 with
/// the general parked on UpperSpot, so StartFight can run again.
/// </summary>
public class CastleBoss : Enemy
{
    private List<Spawner> spawners = new List<Spawner>();
    private List<float> cannonsSpeed = new List<float>();
    private Health health;
    public UnityEvent OnDeathEvent;
    public GameObject Spawners;
    /// <summary>
    /// Current phase, from 0 to 4 as handled by SwitchPhase; higher values match no case.
    /// </summary>
    public int Phase;
    public General general;

    public TextController DialogueWindow;
    public string Dialogue1;
    public string Dialogue2;
    public string Dialogue3;
    public string Dialogue4;

    private int normalHealth;
    public UnityEvent OnPlayerDeath;

    /// <summary>
    /// Counts spawner reports within the current phase and is cleared on every advance and on
    /// player death.
    /// </summary>
    private int spawnersDone;
    public GameObject UpperSpot, LowerSpot;

    private AudioSource audioSource;
    private bool activeFight;

    // Start is called before the first frame update
    void Start()
    {
        audioSource = GetComponent<AudioSource>();
        // Only direct children of Spawners are read, in hierarchy order, and each contributes its
        // Spawner component.
        foreach (Transform spawnerObj in Spawners.transform)
        {
            spawners.Add(spawnerObj.GetComponent<Spawner>());
        }
        health = GetComponent<Health>();
        // The player is taken from GameManager here, so it must already be set when Start runs.
        SmartSingleton<GameManager>.Instance.Player.OnDeathAction += PlayerDeath;
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Called through the player's death action. It stops the fight, so later SpawnerDone reports
    /// are ignored, and puts every piece of state back to where StartFight expects it.
    /// </summary>
    private void PlayerDeath()
    {
        activeFight = false;
        // A teleport under way is stopped, so it can't move the general or turn his movement on
        // after the reset; his sprite gets its own colour back.
        StopAllCoroutines();
        general.spriteRenderer.DOKill();
        general.spriteRenderer.color = Color.white;

        general.transform.position = UpperSpot.transform.position;
        general.ToggleMovement(false);
        general.ToggleShooting(false);
       
        OnPlayerDeath.Invoke();
        Phase = 0;
        spawnersDone = 0;
    }

    /// <summary>
    /// Timing of the transition: the magenta tint starts, then after 0.5 s a 1 s fade-out begins.
    /// After another 1 s the general moves and fades back in over 1 s. After 0.5 s the colour
    /// blends back to white, and the coroutine ends about 3 s after it began.
    /// </summary>
    private IEnumerator Transition(GameObject newSpot)
    {
        if (audioSource != null)
        {
            audioSource.PlayOneShot(audioSource.clip);
        }

        general.spriteRenderer.DOBlendableColor(Color.magenta, 1f);
        yield return new WaitForSeconds(.5f);
        general.spriteRenderer.DOFade(0, 1f);
        yield return new WaitForSeconds(1f);

        general.transform.position = newSpot.transform.position;
        general.spriteRenderer.DOFade(1, 1f);
        yield return new WaitForSeconds(.5f);
        general.spriteRenderer.DOBlendableColor(Color.white, 1f);
        yield return new WaitForSeconds(1f);
    }

    public void StartFight()
    {
        activeFight = true;
        SwitchPhase();
    }

    /// <summary>
    /// Movement changes only after the whole transition has finished. Going into the arena ends at
    /// LowerSpot with movement on; leaving it ends at UpperSpot with movement off.
    /// </summary>
    public IEnumerator SwitchPlace(bool inArena)
    {
        if (inArena)
        {
            yield return Transition(LowerSpot);
            general.ToggleMovement(true);
        }
        else {
            yield return Transition(UpperSpot);
            general.ToggleMovement(false);
            yield break;
        }
    }

    private void SpawnWave(int n)
    {
        foreach (Spawner spawner in spawners)
        {
            spawner.SpawnWave(n);
        }
    }

    /// <summary>
    /// Reports that arrive while no fight is active are dropped.
    /// </summary>
    public void SpawnerDone()
    {
        if (!activeFight)
        {
            return;
        }
        spawnersDone++;
        Debug.Log($"Done: {spawnersDone}");
        // The threshold is the fixed number 2, whatever the size of the spawners list. Reaching it
        // clears the count before the next phase starts.
        if (spawnersDone == 2)
        {
            spawnersDone = 0;
            Phase++;
            SwitchPhase();
        }
    }

    /// <summary>
    /// Knockback and direction are not used. Any hit that leaves Value at zero or below advances
    /// one phase; phases 2 and 3 call ResetHealth.
    /// </summary>
    public override void Hurt(int damage, float knockback, Vector2 direction)
    {
        health.Hurt(damage);

        if (health.Value <= 0)
        {
            Phase++;
            SwitchPhase();
        }
    }

    /// <summary>
    /// Phase 0 turns shooting on and starts wave 0. Phase 1 sends the general into the arena. Phase
    /// 2 brings him back up, restores health and starts wave 1. Phase 3 restores health and sends
    /// him down again. Phase 4 raises OnDeath, then OnDeathEvent, and clears activeFight.
    /// </summary>
    public void SwitchPhase()
    {
        Debug.Log($"Phase {Phase}");
        switch (Phase)
        {
            case 0:
                general.ToggleShooting(true);
                DialogueWindow.SetDialogue(Dialogue1, -1);

                SpawnWave(0);
                break;
            case 1:
                DialogueWindow.SetDialogue(Dialogue2, -1);
                StartCoroutine(SwitchPlace(true));
                break;
            case 2:
                StartCoroutine(SwitchPlace(false));
                DialogueWindow.SetDialogue(Dialogue3, -1);
                health.ResetHealth();

                SpawnWave(1);
                break;
            case 3:
                DialogueWindow.SetDialogue(Dialogue4, -1);
                health.ResetHealth();
                StartCoroutine(SwitchPlace(true));
                break;
            case 4:
                OnDeath?.Invoke(this);

                OnDeathEvent.Invoke();
                activeFight = false;
                break;
        }
    }
}
