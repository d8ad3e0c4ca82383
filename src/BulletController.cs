/*
 * Moves a projectile in a straight line each frame and resolves what it hits by the target's Tag
 * category: tilemaps destroy it, and the category in AttacksCategory takes Damage before the
 * bullet is destroyed. Subclasses add per-frame behaviour through InUpdate.
 */
using UnityEngine;

public class BulletController : MonoBehaviour
{
    public float Speed = 15.0f;
    public int Damage = 2;
    public float Knockback = 5;
    public Vector3 Direction;
    public Tag.ObjectCategory AttacksCategory;

    public SpriteRenderer innerBallSprite;
    public SpriteRenderer outerBallSprite;

    void Start()
    {
    }

    protected void Update()
    {
        // The shooters in this code normalize Direction, so Speed is in world units per second.
        transform.position += Direction * Speed * Time.deltaTime;
        InUpdate();
    }

    protected virtual void InUpdate()
    {
        
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        var tag = collision.gameObject.GetComponent<Tag>();


        // Objects without a Tag are passed through.
        if (tag == null)
        {
            return;
        }

        if (tag.Category == Tag.ObjectCategory.Tilemap)
        {
            Destroy(gameObject);
        }

        if (tag.Category == AttacksCategory)
        {
            if (tag.Category == Tag.ObjectCategory.Player)
            {
                collision.GetComponent<PlayerController>().Hurt(Damage);
            }

            if (tag.Category == Tag.ObjectCategory.Enemy)
            {
                var enemy = collision.GetComponent<Enemy>();

                if (enemy != null)
                {
                    enemy.Hurt(Damage, Knockback, Direction);
                }
            }

            Destroy(gameObject);
        }
    }
}
