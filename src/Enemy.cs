/*
 * Base for enemies: Hurt takes a hit, and OnDeath reports the death.
 */
using UnityEngine;
using System;

public abstract class Enemy : MonoBehaviour, IEnemy
{
    public Action<Enemy> OnDeath;

    public abstract void Hurt(int damage, float knockback, Vector2 direction);
}
