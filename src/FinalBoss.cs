using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// A boss that, while On, chases the player or backs off within SafeDistance. Toggle sets its two
/// turrets' Active flag to match. Update reduces the velocity to one of four facings and sends
/// animator triggers only when the facing changes. Each hit plays HurtSound. A hit that leaves
/// health above zero teleports the boss to a random point in the Arena box; one that leaves health
/// at zero or below raises OnDeath and OnDeathEvent. It starts off until Toggle(true).
/// </summary>
public class FinalBoss : Enemy
{
    public float Speed;
    private List<Shooter> turrets = new List<Shooter>();
    public float SmoothTime = .2f;
    public float SafeDistance = 5;
    public AudioClip HurtSound;


    public BoxCollider2D Arena;
    private Rigidbody2D rb;
    private Vector2 smoothStep;
    private Health health;
    private PlayerController player;
    private AudioSource audioSource;

    private Vector2 lastOrientation;
    private Animator animator;
    private SpriteRenderer spriteRenderer;

    public bool On;
    
    public Shooter Turret1, Turret2;

    public UnityEvent OnDeathEvent;
    // Start is called before the first frame update
    void Start()
    {
        // The turret list is rebuilt from Turret1 and Turret2 before Toggle(false), so both
        // turrets start inactive.
        turrets = new List<Shooter>() { Turret1, Turret2 };
        Toggle(false);
        player = SmartSingleton<GameManager>.Instance.Player;
        rb = GetComponent<Rigidbody2D>();
        health = GetComponent<Health>();
        animator = GetComponent<Animator>();
        spriteRenderer = GetComponent<SpriteRenderer>();
        audioSource = GetComponent<AudioSource>();
    }

    public void Toggle(bool active)
    {
        On = active;

        foreach (var item in turrets)
        {
            item.Active = active;
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (!On) return;
        
        Vector2 orientation = Vector2.zero;
        if (rb.velocity != Vector2.zero)
        {
            // The larger velocity component decides the facing. On a tie, such as (2, 2), the
            // vertical axis wins.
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
                    orientation = Vector2.up;
                else
                    orientation = Vector2.down;
            }
        }
       

        if (orientation != lastOrientation)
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
            else if (orientation == Vector2.right)
            {
                animator.SetTrigger("Right");
            }
            // Stop is true only when velocity is exactly zero, the one case that leaves
            // orientation at zero.
            animator.SetBool("Stop", orientation== Vector2.zero);
        }

        lastOrientation = orientation;
    }

    /// <summary>
    /// Takes about 0.15 s: tint and fade out, move after 0.1 s, fade in, then after 0.05 s blend
    /// back to white.
    /// </summary>
    public IEnumerator Teleport()
    {
        spriteRenderer.DOBlendableColor(Color.magenta, .05f);

        spriteRenderer.DOFade(0, .1f);
        yield return new WaitForSeconds(.1f);

        var arenaSize = Arena.size;
        // Arena.size is the full box size, so halving a random point in [-size, size] gives half
        // the size either side of the arena's position. For example, size (10, 6) at the origin
        // gives x in [-5, 5] and y in [-3, 3].
        transform.position = new Vector3(Random.Range(-arenaSize.x, arenaSize.x), Random.Range(-arenaSize.y, arenaSize.y)) / 2 + Arena.transform.position;
        spriteRenderer.DOFade(1, .1f);
        yield return new WaitForSeconds(.05f);

        spriteRenderer.DOBlendableColor(Color.white, .05f);
    }
    public override void Hurt(int damage, float knockback, Vector2 direction)
    {
        health.Hurt(damage);
        audioSource.PlayOneShot(HurtSound);
        if (health.Value <= 0)
        {
            OnDeath?.Invoke(this);
            OnDeathEvent.Invoke();
        }
        else
        {
            StartCoroutine(Teleport());
        }
    }

    private void FixedUpdate()
    {
        if (!On) return;
        
        var move = (player.transform.position - transform.position);
        var moveScaled = move.normalized * Speed;
        // Unlike EnemyShoot, this test uses <=, so at exactly SafeDistance the boss retreats.
        if (move.magnitude <= SafeDistance)
        {
            moveScaled = -moveScaled;
        }
        // smoothStep carries SmoothDamp's state between steps, and SmoothTime sets roughly how
        // long it takes to reach the target velocity.
        rb.velocity = Vector2.SmoothDamp(rb.velocity, moveScaled, ref smoothStep, SmoothTime);
    }
}
