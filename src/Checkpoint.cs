/*
 * When a player-category collider enters this trigger, its current position becomes GameManager's
 * checkpoint.
 */
using UnityEngine;

public class Checkpoint : MonoBehaviour
{
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (Tag.IsObjectCategory(collision.gameObject, Tag.ObjectCategory.Player))
        {
            SmartSingleton<GameManager>.Instance.Checkpoint = collision.transform.position;
        }
    }
}
