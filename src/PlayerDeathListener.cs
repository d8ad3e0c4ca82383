/*
 * Shows DeathDialogue through the text controller whenever the player's death action fires.
 */
using UnityEngine;

public class PlayerDeathListener : MonoBehaviour
{
    public string DeathDialogue;
    public TextController DialogieController;

    private PlayerController player;

    void Start()
    {
        player = GameManager.Instance.Player;
        player.OnDeathAction += OnPlayerDeath;
    }

    private void OnPlayerDeath()
    {
        DialogieController.SetDialogue(DeathDialogue, -1);
    }
}
