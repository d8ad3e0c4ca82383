/*
 * Drives a ranged enemy that keeps its distance from the player and fires aimed bullets, with
 * movement and shooting switched on separately by ToggleMovement and ToggleShooting. It has no
 * health of its own: each hit is forwarded to Castle, and locally it only plays a sound and
 * flashes red.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;

public class General : Enemy
{
    public float Speed = 3;
    public float SpeedUpTime = 0.2f;
    public float SafeDistance = 5f;
    public float ReloadTime = 1f;

    [Range(0, 1)]
    public float StartingDelayRange = 1f;

    public CastleBoss Castle;

    public BulletController BulletPrefab;

    public GameObject ShootPoint;

    public AudioClip ShootSound;
    public AudioClip HurtSound;

    public SpriteRenderer spriteRenderer;

    private PlayerController target;
    private Rigidbody2D rb;
    private AudioSource audioSource;
    private Vector2 smoothVelocity;
    private float sinceShot;

    private bool moveOn;
    private bool shootOn;
    private Health health;
    private Vector2 originalPosition;
    private Vector2 lastOrientation;

    private Animator animator;

    void Start()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
        // A random starting countdown between 0 and StartingDelayRange staggers the first shot.
        sinceShot = Random.Range(0, StartingDelayRange);
        target = GameManager.Instance.Player;
        rb = GetComponent<Rigidbody2D>();
        audioSource = GetComponent<AudioSource>();
    }

    public void ToggleMovement(bool active)
    {
        moveOn = active;

        if (!active)
        {
            rb.velocity = Vector2.zero;
        }
    }

    public void ToggleShooting(bool active)
    {
        shootOn = active;
    }

    void Update()
    {
        if (!shootOn)
        {
            return;
        }

        sinceShot -= Time.deltaTime;
        // Counts down each frame and resets to ReloadTime after firing, so with ReloadTime 1 one
        // bullet leaves per second.
        if (sinceShot < 0)
        {
            sinceShot = ReloadTime;
            audioSource.PlayOneShot(ShootSound);
            var b = Instantiate(BulletPrefab, ShootPoint.transform.position, Quaternion.identity, GameManager.Instance.BulletParent.transform);
            // Aimed at the player's position at the moment of firing; the bullet then flies
            // straight.
            b.Direction = (target.transform.position - b.transform.position).normalized;
        }
    }

    public override void Hurt(int damage, float knockback, Vector2 direction)
    {
        Castle.Hurt(damage, knockback, direction);
        audioSource.PlayOneShot(HurtSound);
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
        if (!moveOn)
        {
            rb.velocity = Vector2.zero;
            return;
        }

        var desiredVelocity = (target.transform.position - transform.position).normalized * Speed;

        // Inside SafeDistance the velocity is reversed, so it backs away; with SafeDistance 5 it
        // retreats at 3 units and approaches at 7.
        if ((target.transform.position - transform.position).magnitude < SafeDistance)
        {
            desiredVelocity *= -1;
        }

        // SmoothDamp eases toward the desired velocity over about SpeedUpTime seconds instead of
        // snapping to it.
        rb.velocity = Vector2.SmoothDamp(rb.velocity, desiredVelocity, ref smoothVelocity, SpeedUpTime);
    }
}
