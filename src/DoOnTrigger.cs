/*
 * Raises OnEnter when a player-category collider enters this trigger and OnExit when one leaves.
 * Other colliders are ignored.
 */
using UnityEngine;
using UnityEngine.Events;

public class DoOnTrigger : MonoBehaviour
{
    public UnityEvent OnEnter;
    public UnityEvent OnExit;

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (Tag.IsObjectCategory(collision.gameObject, Tag.ObjectCategory.Player))
        {
            OnEnter.Invoke();
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (Tag.IsObjectCategory(collision.gameObject, Tag.ObjectCategory.Player))
        {
            OnExit.Invoke();
        }
    }
}
