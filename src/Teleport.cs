/*
 * Lets the player move to the next room by pressing space while standing inside this object's
 * trigger, and fires OnPress just before.
 */
using UnityEngine;
using UnityEngine.Events;

public class Teleport : MonoBehaviour
{
    public UnityEvent OnPress;

    /// <summary>
    /// Set when a Player-tagged collider enters the trigger and cleared when it leaves.
    /// </summary>
    private bool PlayerIn = false;

    private void Update() {
        if (PlayerIn && Input.GetKeyDown(KeyCode.Space)) {
            // OnPress listeners run before GameManager changes the room.
            OnPress.Invoke();
            GameManager.Instance.NextRoom();
        }
    }

    private void OnTriggerEnter2D(Collider2D collision) {
        if (Tag.IsObjectCategory(collision.gameObject, Tag.ObjectCategory.Player)) {
            PlayerIn = true;
        }
    }

    private void OnTriggerExit2D(Collider2D collision) {
        if (Tag.IsObjectCategory(collision.gameObject, Tag.ObjectCategory.Player)) {
            PlayerIn = false;
        }
    }
}
