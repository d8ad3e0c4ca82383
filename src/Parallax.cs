/*
 * Each physics step, this moves the object sideways by a fraction of the player's horizontal
 * movement since the last step, and the inspector level sets the divisor.
 */
using System.Collections.Generic;
using UnityEngine;

public class Parallax : MonoBehaviour
{
    [Range(1, 3)]
    [SerializeField]
    private int level;

    private List<float> levelValues = new List<float>{ 1.8f, 1.5f, 1.2f };

    private Vector3 playerPosition;

    private PlayerController player;

    // Start is called before the first frame update
    public void Start() {
        player = GameManager.Instance.Player;
        // The player position is cached here so that the first FixedUpdate sees a change of zero.
        playerPosition = player.transform.position;
    }

    public void FixedUpdate() {
        var newPlayerPosition = player.transform.position;
        var changeInX = newPlayerPosition.x - playerPosition.x;
        playerPosition = newPlayerPosition;

        var pos = transform.position;
        // Levels 1..3 map to indices 0..2. For example, at level 1 a player step of 0.9 moves this
        // object 0.9 / 1.8 = 0.5.
        pos.x += changeInX / (levelValues[level-1]);
        transform.position = pos;
    }
}
