/*
 * A ranged enemy that keeps its distance and fires at intervals. A countdown, first set to a
 * random delay, fires a bullet aimed at the player and then restarts at ReloadTime. Each physics
 * step smooths velocity toward the player, or away when closer than SafeDistance. Hurt subtracts
 * damage, then either knocks back and flashes red or, at zero or below, raises OnDeath and
 * destroys the enemy.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EnemyShoot : Enemy
{
    public float Speed = 10f;
    public float SpeedUpTime = .2f;
    public int Health = 8;

    public float SafeDistance;
    public BulletController BulletPrefab;
    public GameObject DeathBody;
    public float ReloadTime = 1f;
    [Range(0f, 1f)]
    public float StartingDelayRange = 1f;
    public GameObject ShootPoint;
    

    private PlayerController target;
    private Rigidbody2D rb;
    private AudioSource audioSource;
    public AudioClip ShootSound;
    public AudioClip HurtSound;

    private Vector2 smoothVelocity;
   
    private float sinceShot;
    public AudioClip DeathSound;

    // Start is called before the first frame update
    void Start()
    {
        // The first shot comes after a random 0 to StartingDelayRange seconds, then every
        // ReloadTime.
        sinceShot = UnityEngine.Random.Range(0, StartingDelayRange);
        target = SmartSingleton<GameManager>.Instance.Player;
        rb = GetComponent<Rigidbody2D>();
        audioSource = GetComponent<AudioSource>();
    }

    // Update is called once per frame
    void Update()
    {
        sinceShot-=Time.deltaTime;
        if (sinceShot < 0)
        {
            sinceShot = ReloadTime;
            audioSource.PlayOneShot(ShootSound);

            var bullet = Instantiate(BulletPrefab, ShootPoint.transform.position, Quaternion.identity, SmartSingleton<GameManager>.Instance.BulletParent.transform);
           
            // The aim starts at the bullet's spawn point, ShootPoint, and is normalized to unit
            // length.
            bullet.Direction = (target.transform.position - bullet.transform.position).normalized;
        }
    }

    public override void Hurt(int damage, float knockback, Vector2 direction)
    {
        Health -= damage;
        audioSource.PlayOneShot(HurtSound);
        if (Health <= 0)
        {
            OnDeath?.Invoke(this);
            Destroy(this.gameObject);
            // The death sound plays through GameManager's audio, because this object and its
            // AudioSource are destroyed at the end of the frame.
            SmartSingleton<GameManager>.Instance.GameAudio.PlayOneShot(DeathSound);
        }
        else {
            // Direction is scaled by knockback and applied as a single impulse.
            rb.AddForce((direction) * knockback, ForceMode2D.Impulse);
            StartCoroutine(Flash());
        }
    }

    private IEnumerator Flash(){
        var sprite = GetComponent<SpriteRenderer>();
        sprite.color = Color.red;
        yield return new WaitForSeconds(.1f);
        sprite.color = Color.white;
    }

    private void FixedUpdate(){
        var move = (target.transform.position - transform.position).normalized * Speed;
        // For example, with SafeDistance 4 and the player 3 units away, the move points directly
        // away at full Speed.
        if ((target.transform.position - transform.position).magnitude < SafeDistance)
        {
            move = -move;
        }
        // smoothVelocity carries SmoothDamp's state between steps, and SpeedUpTime sets roughly
        // how long it takes to reach the target.
        rb.velocity = Vector2.SmoothDamp(rb.velocity, move, ref smoothVelocity, SpeedUpTime);
    }
}
