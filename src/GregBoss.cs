/*
 * Controls a boss that, once SetActive(true) is called, keeps its distance from the player, shoots
 * aimed bullets on a reload timer and turns its four-way walk animation to match its velocity. It
 * takes damage through its own Health and raises OnDeath and OnDefeat at zero. When the player
 * dies it restores its health and position and stays idle until it is activated again.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;

public class GregBoss : Enemy
{
    public float Speed = 3;
    public float SpeedUpTime = 0.2f;
    public float SafeDistance = 5f;
    public float ReloadTime = 1f;
    [Range(0,1)]
    public float StartingDelayRange = 1f;

    public BulletController BulletPrefab;

    public GameObject ShootPoint;

    public AudioClip ShootSound;
    public AudioClip HurtSound;

    public UnityEvent OnPlayerDeath;

    private PlayerController target;
    private Rigidbody2D rb;
    private AudioSource audioSource;
    private Vector2 smoothVelocity;
    private float sinceShot;
    private bool on;
    public UnityEvent OnDefeat;

    private Health health;
    private Vector2 originalPosition;
    private Vector2 lastOrientation;

    private Animator animator;

    void Start()
    {
        sinceShot = Random.Range(0, StartingDelayRange);
        target = GameManager.Instance.Player;
        rb = GetComponent<Rigidbody2D>();
        health = GetComponent<Health>();
        audioSource = GetComponent<AudioSource>();
        animator = GetComponent<Animator>();
        originalPosition = transform.position;
        // Subscribing in Start means NextRoom's clearing of the player's death handlers removes
        // this one when the room is replaced.
        GameManager.Instance.Player.OnDeathAction += PlayerDeath;
        // Starts facing left and stopped until SetActive enables it.
        animator.SetTrigger("Left");
        animator.SetBool("Stop", true);
    }

    /// <summary>
    /// Resets the fight: full health, back to the spawn point, stopped, and off until SetActive is
    /// called again.
    /// </summary>
    private void PlayerDeath()
    {
        OnPlayerDeath.Invoke();
        health.ResetHealth();
        transform.position = originalPosition;
        on = false;
        rb.velocity = Vector2.zero;
    }

    void Update()
    {
        if (!on)
        {
            return;
        }

        sinceShot -= Time.deltaTime;
        if (sinceShot < 0)
        {
            sinceShot = ReloadTime;
            audioSource.PlayOneShot(ShootSound);
            var b = Instantiate(BulletPrefab, ShootPoint.transform.position, Quaternion.identity, GameManager.Instance.BulletParent.transform);
            b.Direction = (target.transform.position - b.transform.position).normalized;
        }
    }

    public override void Hurt(int damage, float knockback, Vector2 direction)
    {
        health.Hurt(damage);
        audioSource.PlayOneShot(HurtSound);

        // A lethal hit gives no knockback or flash; the boss is stopped and both defeat events
        // fire.
        if (health.Value <= 0)
        {
            OnDeath?.Invoke(this);
            OnDefeat.Invoke();
            rb.velocity = Vector2.zero;
            return;
        }

        // Pushes along the incoming direction as an impulse scaled by knockback.
        rb.AddForce(direction * knockback, ForceMode2D.Impulse);
        StartCoroutine(Flash());
    }
    
    IEnumerator Flash()
    {
        var sprite = GetComponent<SpriteRenderer>();
        sprite.color = Color.red;
        yield return new WaitForSeconds(0.1f);
        sprite.color = Color.white;
    }
    
    void FixedUpdate()
    {
        if (!on)
        {
            return;
        }

        var desiredVelocity = (target.transform.position - transform.position).normalized * Speed;

        if ((target.transform.position - transform.position).magnitude < SafeDistance)
        {
            desiredVelocity *= -1;
        }

        rb.velocity = Vector2.SmoothDamp(rb.velocity, desiredVelocity, ref smoothVelocity, SpeedUpTime);

        Vector2 orientation = Vector2.zero;

        // Picks the dominant velocity axis; ties fall to the vertical branch, and zero velocity
        // gives down.
        if (Mathf.Abs(rb.velocity.x) > Mathf.Abs(rb.velocity.y))
        {
            if (rb.velocity.x > 0)
            {
                orientation = Vector2.right;
            }
            else
            {
                orientation = Vector2.left;
            }
        }
        else
        {
            if (rb.velocity.y > 0)
            {
                orientation = Vector2.up;
            }
            else
            {
                orientation = Vector2.down;
            }
        }

        // A trigger fires only when the facing turns by 90 degrees; a straight reversal, such as
        // right to left, sets no new trigger.
        if (orientation != lastOrientation && lastOrientation != -orientation)
        {
            if (orientation == Vector2.left)
            {
                animator.SetTrigger("Left");
            }
            else if (orientation == Vector2.up)
            {
                animator.SetTrigger("Up");
            }
            else if (orientation == Vector2.down)
            {
                animator.SetTrigger("Down");
            }
            else
            {
                // Right is the fallback, since orientation is never zero here.
                animator.SetTrigger("Right");
            }
        }

        lastOrientation = orientation;
    }

    /// <summary>
    /// The Stop bool freezes the walk animation while the boss is inactive.
    /// </summary>
    public void SetActive(bool active)
    {
        on = active;
        animator.SetBool("Stop", !active);
    }
}
