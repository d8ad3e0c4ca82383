/*
 * Drives the player character. Input System callbacks store the move vector and the fire-button
 * state, FixedUpdate turns the move vector into Rigidbody velocity, and Update handles the shift
 * speed boost and starts sword swings while fire is held. A swing snaps the sword's parent to one
 * edge of an arc and tweens it to the other, and the animator gets one direction trigger at a
 * time. Hurt applies damage through Health, flashes the sprite and shakes the camera. At zero
 * health the Die coroutine fades out, moves the player to the checkpoint, fires the death events,
 * refills health and fades back in.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using System;
using System.Collections;
using System.Collections.Generic;
using Cinemachine;
using DG.Tweening;
using UnityEngine.Events;

public class PlayerController : MonoBehaviour
{
    [SerializeField]
    private float speed;

    /// <summary>
    /// Holds the inspector speed so that releasing shift restores it exactly instead of dividing
    /// the boosted value.
    /// </summary>
    private float originalSpeed;

    [SerializeField]
    private float speedBoost = 1.5f;

    public GameObject SwordParent;
    public float RotationOffset;

    public float SwingAngle = 30f;
    public float SwingDuration = .2f;

    public UnityEvent OnDeath;
    public Action OnDeathAction;

    public Sword Sword;

    private Rigidbody2D rb;
    private Collider2D col;

    private Vector2 input;
    private Vector2 lastInput;

    private Animator animator;

    private PlayerInput playerInput;

    private Health health;

    private AudioSource audioSource;

    public AudioClip deathClip;

    /// <summary>
    /// Set by Swing and cleared when Attack finishes or by ResetAttack; while true, Update starts
    /// no new swing.
    /// </summary>
    private bool inAttack;

    private GameObject sword;

    /// <summary>
    /// True while the fire button is held; Update keeps starting swings as long as it stays set.
    /// </summary>
    private bool mouseHold;

    private Vector2 lastMouseDirection;

    /// <summary>
    /// Every direction trigger the animator uses; ResetTriggers clears all of them so only the
    /// newest direction is pending.
    /// </summary>
    private List<string> triggers = new List<string> { "Left", "Up", "Down", "Right", };

    private CinemachineBasicMultiChannelPerlin noise;

    /// <summary>
    /// When set, Hurt passes the damage to Health with its sign flipped.
    /// </summary>
    bool InverseDamage;
    /// <summary>
    /// Set in Start; ResetAttack checks it because sword is still unassigned before Start runs.
    /// </summary>
    bool initialized;

    public void ResetAttack() {
        if (!initialized) return;
        mouseHold = false;
        inAttack = false;
        sword.gameObject.SetActive(false);
    }

    // Start is called before the first frame update
    void Start()
    {
        initialized = true;
        rb = GetComponent<Rigidbody2D>();
        animator = GetComponent<Animator>();
        playerInput = GetComponent<PlayerInput>();
        audioSource = GetComponent<AudioSource>();
        col = GetComponent<Collider2D>();

        // The sword is the first child of SwordParent, so rotating the parent swings the sword
        // around it.
        sword = SwordParent.transform.GetChild(0).gameObject;
        sword.SetActive(false);

        originalSpeed = speed;

        health = GetComponent<Health>();

        // The camera's Perlin noise channel, whose amplitude GetHurt raises to shake the camera.
        noise = GameManager.Instance.PlayerCamera.GetCinemachineComponent<CinemachineBasicMultiChannelPerlin>();
    }

    public void SetInverseDamage(bool invert) {
        InverseDamage = invert;
    }

    private void ResetTriggers() {
        foreach (var trigger in triggers) {
            animator.ResetTrigger(trigger);
        }
    }

    public void OnFire(InputAction.CallbackContext context) {
        // A canceled phase is the button release. A press that arrives during a swing is ignored,
        // but a hold that is already set stays set.
        if (context.canceled) { 
            mouseHold = false; 
            return;
        }
        if (inAttack) return;

        mouseHold = true;
    }

    private void Swing() {
        inAttack = true;

        // Calculate the direction from the object to the mouse
        Vector2 direction = (GameManager.GetMousePosition() - SwordParent.transform.position).normalized;

        // Calculate the angle in degrees
        float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg + RotationOffset;

        // For example, with the mouse straight above SwordParent, Atan2(1, 0) gives 90 degrees,
        // plus RotationOffset.
        StartCoroutine(Attack(angle));
    }

    public void Swing(Vector2 direction) {
        inAttack = true;

        direction = direction.normalized;
        // The same angle formula as the mouse version, but the direction is given by the caller.
        float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg + RotationOffset;

        StartCoroutine(Attack(angle));
    }

    IEnumerator Attack(float angle) {

        sword.SetActive(true);

        // The swing snaps to angle - SwingAngle and tweens to angle + SwingAngle, so the defaults
        // sweep 60 degrees in 0.2 s.
        SwordParent.transform.eulerAngles = new Vector3(0, 0, angle - SwingAngle);
        SwordParent.transform.DOLocalRotate(new Vector3(0, 0, angle + SwingAngle), SwingDuration);
        // The wait matches the tween length, so the sword hides and the next swing is allowed just
        // as the rotation ends.
        yield return new WaitForSeconds(SwingDuration);

        inAttack = false;
        sword.SetActive(false);
    }

    private void FixedUpdate()
    {
        // Velocity is the latest move vector times the current speed, which shift may have
        // multiplied.
        rb.velocity = input * speed;
    }

    private void Update() {
        // The boost applies once per key press. For example, speed 5 with speedBoost 1.5 becomes
        // 7.5, and the animator's Speed parameter matches the factor.
        if (Input.GetKeyDown(KeyCode.LeftShift)) {
            animator.SetFloat("Speed", speedBoost);
            speed *= speedBoost;
        }
        else if (Input.GetKeyUp(KeyCode.LeftShift)) {
            animator.SetFloat("Speed", 1);
            speed = originalSpeed;
        }

        // While fire is held, a new swing starts on the first frame after the previous one ends.
        if (!inAttack && mouseHold) {
            Swing();
            var mousePosition = GameManager.GetMousePosition();
            Vector2 mouseDirection = Vector2.zero;
            // The larger axis offset between the mouse and the player picks the facing, and ties
            // go to the vertical branch. For example, an offset of (2, -3) gives down.
            if (Mathf.Abs(mousePosition.x - transform.position.x) > Mathf.Abs(mousePosition.y - transform.position.y)) {
                if (mousePosition.x > transform.position.x) {
                    mouseDirection = Vector2.right;
                }
                else {
                    mouseDirection = Vector2.left;
                }
            }
            else {
                if (mousePosition.y > transform.position.y) {
                    mouseDirection = Vector2.up;
                }
                else {
                    mouseDirection = Vector2.down;
                }
            }
            // Clearing first keeps a stale trigger from firing after this one.
            ResetTriggers();
            if (mouseDirection == Vector2.left) {
                animator.SetTrigger("Left");
            }
            else if (mouseDirection == Vector2.up) {
                animator.SetTrigger("Up");
            }
            else if (mouseDirection == Vector2.down) {
                animator.SetTrigger("Down");
            }
            else {
                animator.SetTrigger("Right");
            }
            lastMouseDirection = mouseDirection;
        }
    }

    public void OnMove(InputAction.CallbackContext context) {
        input = context.ReadValue<Vector2>();

        // The facing comes from which axis grew in magnitude since the last input. While fire is
        // held, this happens only when the player starts from rest, so the swing facing is kept.
        if (lastInput != input) {
            if (!mouseHold || lastInput == Vector2.zero) {
                ResetTriggers();
                // For example, (0,0) to (-1,0) grows x toward negative and gives Left; (1,0) to
                // (1,1) grows y and gives Up; releasing to (0,0) grows neither, so no trigger is
                // set.
                if (Mathf.Abs(input.x) > Mathf.Abs(lastInput.x)) {
                    if (input.x > lastInput.x) {
                        animator.SetTrigger("Right");
                    }
                    else {
                        animator.SetTrigger("Left");
                    }
                }
                else if (Mathf.Abs(input.y) > Mathf.Abs(lastInput.y)) {
                    if (input.y > lastInput.y) {
                        animator.SetTrigger("Up");
                    }
                    else {
                        animator.SetTrigger("Down");
                    }
                }
            }
        }

        if (lastInput != input) {
            // Stop is true only when the move vector is zero and is written only when the input
            // changed.
            animator.SetBool("Stop", input == Vector2.zero);
        }

        // This must come after both comparisons, which need the previous value.
        lastInput = input;
    }

    public void DisableInput() { playerInput.DeactivateInput(); }
    public void EnableInput() { playerInput.ActivateInput(); }

    public void Hurt(int damage) {
        // The flash and shake start before the damage is applied, on every hit.
        StartCoroutine(GetHurt());
        if (InverseDamage)
            health.Hurt(-damage);
        else
            health.Hurt(damage);

        // The death check reads Health after the damage, so the hit that empties health starts
        // Die.
        if (health.Value <= 0) {
            // do death effect
            StartCoroutine(Die());
        }

        // The hurt sound plays on every hit, including the fatal one.
        audioSource.PlayOneShot(audioSource.clip);
    }

    public IEnumerator Die() {
        // Input and the collider are turned off first so the player can neither act nor be hit
        // during the blackout.
        DisableInput();
        col.enabled = false;
        audioSource.PlayOneShot(deathClip);
        yield return GameManager.Instance.Blackout(true, .5f);
        // The move to the checkpoint happens while the screen is black, and the death listeners
        // run after the move.
        transform.position = GameManager.Instance.Checkpoint;
        OnDeath.Invoke();
        OnDeathAction?.Invoke();
        health.ResetHealth();
        yield return GameManager.Instance.Blackout(false, .5f);
        col.enabled = true;
        EnableInput();
    }

    private IEnumerator GetHurt() {
        var sprite = GetComponent<SpriteRenderer>();
        // Two red and white flashes of 0.1 s each, 0.4 s in all. The shake amplitude is zeroed
        // inside the loop, so it stops after the first 0.2 s.
        noise.m_AmplitudeGain = 2f;
        for (int i = 0; i < 2; i++) {
            sprite.color = Color.red;
            yield return new WaitForSeconds(.1f);
            sprite.color = Color.white;
            yield return new WaitForSeconds(.1f);
            noise.m_AmplitudeGain = 0;
        }
    }
}
