/*
 * Runs the game session as a singleton: it owns the player, swaps room prefabs in order, spawns
 * follower NPCs, pauses time and switches between the main menu and play. NextRoom advances
 * CurrentRoom and rebuilds the player's death handlers, while StartNewGame and StartSelectedLevel
 * restore the player from an inactive clone before entering a room. Level selection grants stat
 * boosts or spawns companions for each boss threshold passed, depending on slider values. Other
 * objects reach it through Instance for the player, the bullet parent and the audio source.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Cinemachine;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class GameManager : SmartSingleton<GameManager>
{
    public PlayerController Player;
    /// <summary>
    /// NextRoom instantiates Rooms[CurrentRoom + 1] and then increments this, so afterwards it
    /// equals the active room's index.
    /// </summary>
    public int CurrentRoom = 1;

    private PlayerController PlayerClone;
    public GameObject PlayerUI;
    public GameObject BulletParent;

    public CinemachineVirtualCamera StationaryCamera;
    public CinemachineVirtualCamera PlayerCamera;

    public AudioSource GameAudio;

    public Vector3 Checkpoint;
    public Image BlackOutSprite;

    public bool Kill;
    public bool ChoiceMade;
    public Action OnChoiceMade;

    public List<Room> Rooms;
    public List<NPC> NPCs;
    public List<NPC> activeNPCs = new List<NPC>();

    public GameObject MainScreen;
    public GameObject PauseScreen;

    public bool SpawnNpc;
    private bool Pause = false;
    public bool MainScreenOn = false;

    private Room activeRoom;

    public Slider level, greg, jack, general;

    private void Start()
    {
        // An inactive copy taken before any boost, so ResetPlayer can restore the starting
        // MaxValue and sword damage.
        PlayerClone = Instantiate(Player);
        PlayerClone.gameObject.SetActive(false);

        Player.OnDeathAction += DestroyBullets;

        // With the main screen shown, no room is loaded here; StartNewGame or StartSelectedLevel
        // does that later.
        if (MainScreenOn)
        {
            MainScreen.SetActive(true);
            return;
        }

        Player.gameObject.SetActive(true);
        PlayerUI.SetActive(true);
        NextRoom();

        if (SpawnNpc)
        {
            SpawnNPC(Player.transform.position);
        }
    }

    public void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Pause = !Pause;
            TogglePause(Pause);
        }
    }

    /// <summary>
    /// Sets Pause itself, so calls from buttons and the Escape toggle stay in step.
    /// </summary>
    public void TogglePause(bool toggle)
    {
        Pause = toggle;
        PauseScreen.SetActive(Pause);

        if (Pause)
        {
            Time.timeScale = 0.0f;
            return;
        }
        Time.timeScale = 1.0f;
    }

    public void ToMainMenu()
    {
        MainScreen.SetActive(true);
        TogglePause(false);
        Player.gameObject.SetActive(false);
        PlayerUI.SetActive(false);
        Destroy(activeRoom.gameObject);
        foreach (var npc in activeNPCs)
        {
            Destroy(npc.gameObject);
        }
        activeNPCs.Clear();
    }

    public void StartNewGame()
    {
        PlayerCamera.Follow = Player.transform;
        Time.timeScale = 1f;
        MainScreen.SetActive(false);
        StationaryCamera.Priority = 0;
        Player.gameObject.SetActive(true);
        ResetPlayer();
        PlayerUI.gameObject.SetActive(true);
        MainScreenOn = false;
        // -1 so NextRoom loads Rooms[0] and leaves CurrentRoom at 0.
        CurrentRoom = -1;
        NextRoom();
    }
    public void StartSelectedLevel()
    {
        Time.timeScale = 1f;
        MainScreen.SetActive(false);
        StationaryCamera.Priority = 0;
        Player.gameObject.SetActive(true);
        ResetPlayer();
        PlayerUI.gameObject.SetActive(true);
        MainScreenOn = false;
        // Subtracting 2 makes NextRoom load Rooms[value - 1]; level 6 loads Rooms[5] and leaves
        // CurrentRoom at 5.
        CurrentRoom = (int) level.value - 2;
        NextRoom();

        // Rooms that don't start their audio on enter have it started here.
        if (!activeRoom.PlayOnEnter)
        {
            activeRoom.PlayAudio();
        }

        // For each threshold reached (6, 9, 12), a slider at 0 grants a boost instead of spawning
        // that companion; level 9 with greg at 1 and jack at 0 spawns NPCs[0] and applies one
        // boost.
        if (level.value >= 6)
        {
            if (greg.value == 0)
            {
                ApplyBoost();
            }
            else
            {
                SpawnNPC(Player.transform.position, 0);
            }
        }
        if (level.value >= 9)
        {
            if (jack.value == 0)
            {
                ApplyBoost();
            }
            else
            {
                SpawnNPC(Player.transform.position, 1);
            }
        }
        if (level.value >= 12)
        {
            if (general.value == 0)
            {
                ApplyBoost();
            }
            else
            {
                SpawnNPC(Player.transform.position, 2);
            }
        }
    }

    private void ResetPlayer()
    {
        // The clone's MaxValue and sword damage undo ApplyBoost stacks from earlier runs.
        var activeHealth = Player.GetComponent<Health>();
        var cloneHealth = PlayerClone.GetComponent<Health>();
        activeHealth.MaxValue = cloneHealth.MaxValue;
        Player.Sword.Damage = PlayerClone.Sword.Damage;
        activeHealth.ResetHealth();
        Player.ResetAttack();
    }

    public void NextRoom()
    {
        // This drops the old room's death handlers; DestroyBullets is subscribed again. Objects in
        // the new room subscribe again in their own Start.
        Player.OnDeathAction = null;
        Player.OnDeathAction += DestroyBullets;
        if (activeRoom != null)
        {
            Destroy(activeRoom.gameObject);
        }
        activeRoom = Instantiate(Rooms[CurrentRoom + 1]);
        activeRoom.gameObject.SetActive(true);
        Player.transform.position = activeRoom.TeleportPoint.transform.position;
        CurrentRoom++;
    }

    public void ToggleNPCAttack(bool toggle)
    {
        foreach (var npc in activeNPCs)
        {
            npc.on = toggle;
        }
    }

    /// <summary>
    /// Converts the cursor to world space through the main camera and flattens z to 0 for the 2D
    /// plane.
    /// </summary>
    public static Vector3 GetMousePosition()
    {
        Vector3 mousePosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        mousePosition.z = 0;
        return mousePosition;
    }

    /// <summary>
    /// Starts a DOTween fade of the overlay's alpha and then waits the same duration, so a caller
    /// yielding on this coroutine resumes once the fade ends.
    /// </summary>
    public IEnumerator Blackout(bool toDark, float duration)
    {
        if (toDark)
        {
            BlackOutSprite.DOFade(1, duration);
        }
        else
        {
            BlackOutSprite.DOFade(0, duration);
        }

        yield return new WaitForSeconds(duration);
    }

    public void SetChoice(bool kill)
    {
        Debug.Log(kill);
        Kill = kill;
        ChoiceMade = true;
        OnChoiceMade?.Invoke();
    }

    public void ResetChoice()
    {
        ChoiceMade = false;
    }

    public void DestroyBullets()
    {
        // Iterates backwards over BulletParent's children, where every shooter shown here parents
        // its bullets.
        for (int i = BulletParent.transform.childCount - 1; i >= 0; i--)
        {
            Destroy(BulletParent.transform.GetChild(i).gameObject);
        }
    }

    public void InvertPlayerCamera()
    {
        PlayerCamera.m_Lens.OrthographicSize *= -1;
    }

    public void SpawnNPC(Vector3 position)
    {
        // Picks the prefab by the current room: room 4 gets NPCs[0], other rooms below 9 get
        // NPCs[1], and the rest get NPCs[2].
        var npcPrefab = CurrentRoom == 4 ? NPCs[0] : CurrentRoom < 9 ? NPCs[1] : NPCs[2];
        var npc = Instantiate(npcPrefab, position, Quaternion.identity, transform);

        // NPCs form a chain: the first follows the player, and each later one follows the NPC
        // spawned before it.
        if (activeNPCs.Count == 0)
        {
            npc.FollowTarget = Player.gameObject;
        }
        else
        {
            npc.FollowTarget = activeNPCs[activeNPCs.Count - 1].gameObject;
        }

        activeNPCs.Add(npc);
    }

    public void SpawnNPC(Vector3 position, int number)
    {
        var npc = Instantiate(NPCs[number], position, Quaternion.identity, transform);

        if (activeNPCs.Count == 0)
        {
            npc.FollowTarget = Player.gameObject;
        }
        else
        {
            npc.FollowTarget = activeNPCs[activeNPCs.Count - 1].gameObject;
        }

        activeNPCs.Add(npc);
    }

    public void ApplyBoost()
    {
        var hp = Player.GetComponent<Health>();
        // Each call stacks +2 max health, a refill and +1 sword damage, until ResetPlayer restores
        // the clone's values.
        hp.MaxValue += 2;
        hp.ResetHealth();
        Player.Sword.Damage += 1;
    }
}
