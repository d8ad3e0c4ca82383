/*
 * Fires bullets on a fixed interval while Active. Each shot instantiates the bullet prefab at the
 * spawn point under the game's bullet parent and sets its damage and speed. The direction points
 * at the target read from a TargetTurner, or along the fixed Orientation. A negative starting
 * timer delays or staggers the first shot.
 */
using UnityEngine;
using MyBox;

public class Shooter : MonoBehaviour
{
    public int BulletDamage = 2;
    public float BulletSpeed = 15f;

    public bool Active = true;

    public GameObject SpawnPoint;
    public float TimeInBetween;
    public BulletController BulletPrefab;
    public Vector2Int Orientation;
    private float timeSinceShot;
    public float DelayFirstShot;
    [Range(0, 2)]
    public float RandomStart;

    public bool ConnectedWithTurner;

    private GameObject target;

    private AudioSource audioSource;

    // Start is called before the first frame update
    void Start()
    {
        if (DelayFirstShot != 0) {
            // A negative timer delays the first shot. For example, DelayFirstShot 1 with
            // TimeInBetween 2 fires first after 3 s. This setting takes priority over RandomStart.
            timeSinceShot = -DelayFirstShot;
        }
        else if (RandomStart != 0) {
            // A random head start between 0 and RandomStart keeps shooters from firing in sync.
            timeSinceShot = -Random.Range(0, RandomStart);
        }
        if (ConnectedWithTurner) {
            // The target is read once here, so the aim follows that object but not a target set on
            // the turner later.
            target = GetComponent<TargetTurner>().Target;
        }
        audioSource = GetComponent<AudioSource>();
    }

    // Update is called once per frame
    void Update()
    {
        if (!Active) return;

        timeSinceShot += Time.deltaTime;
        // The comparison is strictly greater, and resetting to 0 drops any time past the interval.
        if (timeSinceShot > TimeInBetween) {
            timeSinceShot = 0;
            var bullet = Instantiate(BulletPrefab, SpawnPoint.transform.position, Quaternion.identity, GameManager.Instance.BulletParent.transform);
            if (ConnectedWithTurner) {
                // Aims from the spawn point at the target's current position.
                bullet.Direction = (target.transform.position - SpawnPoint.transform.position).normalized;
            }
            else {
                bullet.Direction = MyVectors.ToVector2(Orientation);
            }
            bullet.Damage = BulletDamage;
            bullet.Speed = BulletSpeed;

            // The AudioSource is optional; a shooter without one fires silently.
            if (audioSource != null) {
                audioSource.PlayOneShot(audioSource.clip);
            }
        }
    }
}
