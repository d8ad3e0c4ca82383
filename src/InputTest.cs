/*
 * Moves its object by the latest movement input vector each frame and, on a performed action,
 * tweens its sprite or mesh colour to a random colour over 0.3 seconds.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;

public class InputTest : MonoBehaviour
{
    private Vector2 speed;

    private void Update()
    {
        transform.position += new Vector3(speed.x, speed.y) * Time.deltaTime;
    }

    public void OnMovement(InputAction.CallbackContext context)
    {
        // Kept until the next callback; Update applies it as units per second.
        speed = context.ReadValue<Vector2>();
    }

    public void OnAction(InputAction.CallbackContext context)
    {
        if (!context.performed)
        {
            return;
        }

        var color = new Color(Random.Range(0f, 1f), Random.Range(0f, 1f), Random.Range(0f, 1f));

        if (TryGetComponent(out SpriteRenderer sr))
        {
            sr.DOColor(color, 0.3f);
        }

        if (TryGetComponent(out MeshRenderer mr))
        {
            mr.material.DOColor(color, 0.3f);
        }
    }
}
