using UnityEngine;

/// <summary>
/// Anything the sword can hurt; the direction points from the player toward the enemy.
/// </summary>
public interface IEnemy
{
    void Hurt(int damage, float knockback, Vector2 direction);
}
