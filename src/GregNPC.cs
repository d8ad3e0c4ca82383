/*
 * Drives a companion that trails its FollowTarget, teleports to it when left too far behind, and
 * shoots at the nearest enemy inside its trigger area. Trigger enter and exit maintain the enemies
 * list, Update reselects the nearest one about once a second and fires while on, and FixedUpdate
 * handles following and the walk animation. Its bullets are set to hit enemies rather than the
 * player.
 */
using System.Collections.Generic;
using DG.Tweening;
using MyBox;
using UnityEngine;
using UnityEngine.Events;

public class GregNPC : NPC
{
    public float Speed = 3;
    public float SpeedUpTime = 0.2f;
    public float TargetDistance = 1f;
    public float ReloadTime = 1.5f;
    public float DistanceFromTargetToTeleport = 10;

    public BulletController BulletPrefab;

    public GameObject ShootPoint;

    public AudioClip ShootSound;

    public UnityEvent OnPlayerDeath;

    /// <summary>
    /// Current target; trigger entry can also replace it between reselections.
    /// </summary>
    private Enemy AttackTarget;
    private Rigidbody2D rb;
    private AudioSource audioSource;
    private Vector2 smoothVelocity;
    private float sinceShot;
    private Vector2 lastOrientation;
    private Animator animator;

    private List<Enemy> enemies = new List<Enemy>();
    /// <summary>
    /// Countdown in seconds to the next reselection of AttackTarget.
    /// </summary>
    private float selectAttackTarget;

    void Start()
    {
        rb = GetComponent<Rigidbody2D>();
        audioSource = GetComponent<AudioSource>();
        animator = GetComponent<Animator>();
    }

    public void SetFollowTarget(GameObject target)
    {
        FollowTarget = target;
    }

    void Update()
    {
        selectAttackTarget -= Time.deltaTime;
        // Retargets at most once per second, and only while enemies are in range or a target is
        // held.
        if ((enemies.Count > 0 || AttackTarget != null) && selectAttackTarget < 0)
        {
            // Destroyed enemies compare equal to null in Unity and are dropped before distances
            // are measured.
            enemies.RemoveAll(e => e == null);
            selectAttackTarget = 1f;
            Enemy nearestEnemy = null;
            var minDistance = float.PositiveInfinity;
            foreach (var enemy in enemies)
            {
                if ((enemy.transform.position - transform.position).magnitude < minDistance)
                {
                    nearestEnemy = enemy;
                    minDistance = (enemy.transform.position - transform.position).magnitude;
                }
            }

            // Null if every candidate was destroyed or has left.
            AttackTarget = nearestEnemy;
        }

        if (!on || AttackTarget == null)
        {
            return;
        }

        // The reload countdown pauses while on is false or there is no target, keeping whatever
        // time was left.
        sinceShot -= Time.deltaTime;
        if (sinceShot < 0)
        {
            sinceShot = ReloadTime;
            audioSource.PlayOneShot(ShootSound);
            var b = Instantiate(BulletPrefab, ShootPoint.transform.position, Quaternion.identity, GameManager.Instance.BulletParent.transform);
            b.Direction = (AttackTarget.transform.position - b.transform.position).normalized;
            // Overrides the prefab's category so the bullet damages enemies.
            b.AttacksCategory = Tag.ObjectCategory.Enemy;
        }
    }

    void FixedUpdate()
    {

        // Runs even while off, so a stopped companion still snaps to its target once more than
        // DistanceFromTargetToTeleport away, over 10 units with the default.
        if ((FollowTarget.transform.position - transform.position).magnitude > DistanceFromTargetToTeleport)
        {
            transform.position = FollowTarget.transform.position;
        }

        if (!on)
        {
            rb.velocity = Vector2.zero;
            return;
        }

        var desiredVelocity = (FollowTarget.transform.position - transform.position).normalized * Speed;

        // Stops dead within TargetDistance and clears SmoothDamp's velocity so the next approach
        // accelerates from rest.
        if ((FollowTarget.transform.position - transform.position).magnitude > TargetDistance)
        {
            rb.velocity = Vector2.SmoothDamp(rb.velocity, desiredVelocity, ref smoothVelocity, SpeedUpTime);
        }
        else
        {
            rb.velocity = Vector2.zero;
            smoothVelocity = Vector2.zero;
        }
        

        Vector2 orientation = Vector2.zero;

        // A zero velocity keeps orientation zero, which sets Stop so the idle pose shows.
        if (rb.velocity != Vector2.zero)
        {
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
        }

        // Triggers fire only on a change of facing, reversals included, and Stop is updated on the
        // same change.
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

            animator.SetBool("Stop", orientation == Vector2.zero);
        }

        lastOrientation = orientation;
    }

    /// <summary>
    /// Stop is forced on while disabled; FixedUpdate rewrites it only when the facing changes.
    /// </summary>
    public void SetActive(bool active)
    {
        on = active;
        animator.SetBool("Stop", !active);
    }

    /// <summary>
    /// An entering enemy becomes the target if none is held or if it is closer than the current
    /// one, and it is added to the candidate list either way.
    /// </summary>
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (Tag.IsObjectCategory(collision.gameObject, Tag.ObjectCategory.Enemy))
        {
            Enemy enemy = collision.GetComponent<Enemy>();
            if (enemy != null)
            {
                if (AttackTarget == null)
                {
                    AttackTarget = enemy;
                }
                else
                {
                    if ((enemy.transform.position - transform.position).magnitude < (AttackTarget.transform.position - transform.position).magnitude)
                    {
                        AttackTarget = enemy;
                    }
                }

                // An enemy entering with several colliders is listed more than once; each exit
                // removes one entry.
                enemies.Add(enemy);
            }
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (Tag.IsObjectCategory(collision.gameObject, Tag.ObjectCategory.Enemy))
        {
            Enemy enemy = collision.GetComponent<Enemy>();
            if (enemy != null)
            {
                enemies.Remove(enemy);
            }
        }
    }
}
