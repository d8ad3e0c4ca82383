/*
 * A bullet that counts down TimeToLive each frame and destroys itself when the count drops below
 * zero. On destruction it bursts into CreateBullets copies of BulletPrefab, spread evenly around a
 * full circle. Each copy gets BulletSpeed, BulletDamage, this bullet's attack category and its
 * inner and outer sprite colours.
 */
using UnityEngine;

public class BigBullet : BulletController
{
    public float TimeToLive;
    public BulletController BulletPrefab;
    public float BulletSpeed;
    public int BulletDamage;

    public int CreateBullets;

    protected override void InUpdate()
    {
        TimeToLive -= Time.deltaTime;
        if (TimeToLive < 0)
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// OnDestroy runs on every destruction of this object, not only when the timeout fires, so any
    /// destroyed BigBullet bursts. With CreateBullets at zero or less the loop does not run.
    /// </summary>
    private void OnDestroy()
    {
        for (int i = 0; i < CreateBullets; i++)
        {
            BulletController bulletController = Instantiate(BulletPrefab, transform.position, Quaternion.identity, SmartSingleton<GameManager>.Instance.BulletParent.transform);
            bulletController.Speed = BulletSpeed;
            bulletController.Damage = BulletDamage;
            // The float cast keeps i / CreateBullets from becoming integer division, which would
            // give 0 every time. With CreateBullets = 4 the angles are 0, 90, 180 and 270 degrees.
            // The cosine and sine below turn each angle into a unit direction.
            float angle = (float)i / CreateBullets * 360f;
            Vector2 axis = Vector2.zero;
            axis.x = Mathf.Cos(angle * Mathf.Deg2Rad);
            axis.y = Mathf.Sin(angle * Mathf.Deg2Rad);
            bulletController.Direction = axis;

            bulletController.AttacksCategory = AttacksCategory;

            bulletController.innerBallSprite.color = innerBallSprite.color;
            bulletController.outerBallSprite.color = outerBallSprite.color;
        }
    }
}
