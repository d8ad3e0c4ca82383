using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Damage over time, bullets, turrets, enemy waves.</summary>
public class CombatTests : World
{
    private BulletController Shoot(float x, float y, Vector2 direction, Tag.ObjectCategory attacks = Tag.ObjectCategory.Player)
    {
        // Parented to BulletParent, so its child count counts live bullets.
        var bullet = Object.Instantiate(Scene.BulletPrefab, new Vector3(x, y), Quaternion.identity, Manager.BulletParent.transform);
        bullet.Direction = direction;
        bullet.AttacksCategory = attacks;
        return bullet;
    }

    [Fact]
    public void TheDamageZoneHurtsEveryIntervalWhileThePlayerIsInside()
    {
        StartGame();
        Manager.NextRoom();
        Run(0.04f);
        // The room's turret is switched off so only the damage zone hurts the player.
        Object.FindObjectOfType<Shooter>().Active = false;
        Player.transform.position = new Vector3(3, -3);
        // Still 10 after 1.4 s inside and 9 after 1.6 s: the first hit lands between those times.
        Run(1.4f);
        Assert.Equal(10, Player.GetComponent<Health>().Value);
        Run(0.2f);
        Assert.Equal(9, Player.GetComponent<Health>().Value);

        Player.transform.position = Vector3.zero;
        // Two seconds outside bring no more damage, and the zone turns inactive.
        Run(2);
        Assert.Equal(9, Player.GetComponent<Health>().Value);
        Assert.False(Object.FindObjectOfType<DOT>().Active);
    }

    [Fact]
    public void BulletsHurtWhatTheyAttackAndVanishThereOrOnTheTilemap()
    {
        StartGame();
        var atPlayer = Shoot(3, 0, Vector2.left);
        var atWall = Shoot(0, 4, Vector2.up);
        var enemy = Object.Instantiate(Scene.EnemyPrefab, new Vector3(5, -4), Quaternion.identity, null);
        var atEnemy = Shoot(3, -4, Vector2.right, Tag.ObjectCategory.Enemy);
        Run(0.1f);
        // Starting at x 3 and heading left, it has moved 0.6 in 0.1 s.
        Near(2.4f, atPlayer.transform.position.x);
        while (enemy.Health == 8) Run(0.02f);
        Assert.True(enemy.GetComponent<Rigidbody2D>().velocity.x > 3);
        Run(0.5f);

        // One hit each, 8 to 7 and 10 to 9; all three bullets are gone, atWall on the tilemap.
        Assert.Equal((7, 9), (enemy.Health, Player.GetComponent<Health>().Value));
        Assert.True(atPlayer == null && atWall == null && atEnemy == null);
    }

    [Fact]
    public void ABigBulletExpiresIntoARingOfBullets()
    {
        StartGame();
        var big = Make("Big", 0, -4).AddComponent<BigBullet>();
        big.transform.SetParent(Manager.BulletParent.transform);
        big.TimeToLive = 0.5f;
        big.BulletPrefab = Scene.BulletPrefab;
        (big.CreateBullets, big.BulletSpeed, big.BulletDamage) = (4, 3, 5);
        big.innerBallSprite = big.gameObject.AddComponent<SpriteRenderer>();
        // Inner and outer share one renderer, so the magenta set next is the colour both carry.
        big.outerBallSprite = big.innerBallSprite;
        big.innerBallSprite.color = Color.magenta;
        Run(0.54f);

        var ring = Manager.BulletParent.GetComponentsInChildren<BulletController>();
        Assert.True(big == null);
        // Four bullets 90° apart, starting to the right and turning anticlockwise.
        Assert.Equal(new Vector3[] { Vector2.right, Vector2.up, Vector2.left, Vector2.down }, ring.Select(b => b.Direction));
        // Green 0 is magenta's, where a white bullet would read 1.
        Assert.All(ring, b => Assert.Equal((3f, 5, 0f), (b.Speed, b.Damage, b.innerBallSprite.color.g)));
    }

    [Fact]
    public void AShooterFiresByOrientationAfterItsDelayWhileActive()
    {
        StartGame();
        var shooter = Turret(-2, -4);
        shooter.Orientation = new Vector2Int(1, 0);
        Run(1.4f);
        // No bullet at 1.4 s and one by 1.6 s: the first shot comes after the delay.
        Assert.Equal(0, Manager.BulletParent.transform.childCount);
        Run(0.2f);

        var bullet = Manager.BulletParent.GetComponentInChildren<BulletController>();
        Assert.Equal<Vector3>(Vector2.right, bullet.Direction);
        // Speed 4 and damage 3 are the turret's own values.
        Assert.Equal((4f, 3), (bullet.Speed, bullet.Damage));
        shooter.Active = false;
        Run(2);
        // Inactive for 2 s, it adds no bullet to the one already fired.
        Assert.Equal(1, Manager.BulletParent.transform.childCount);
    }

    [Fact]
    public void TheRoomsTurretShootsAtItsTurnersTarget()
    {
        StartGame();
        Manager.NextRoom();
        Run(2.1f);
        var bullet = Manager.BulletParent.GetComponentInChildren<BulletController>();
        var turret = Object.FindObjectOfType<Shooter>();
        // Aimed along the normalized offset from the spawn point to the player.
        Assert.Equal((Player.transform.position - turret.SpawnPoint.transform.position).normalized, bullet.Direction);
    }

    [Fact]
    public void ATurnerFlipsTowardItsTargetOrRotatesFullAround()
    {
        StartGame();
        var leftDrawn = Add<TargetTurner>(2, 0);
        leftDrawn.RightOriented = false;
        leftDrawn.Target = Player.gameObject;
        var around = Add<TargetTurner>(0, -3);
        around.FullAround = true;
        around.SpriteRotationOffset = 10;
        around.Target = Player.gameObject;
        Run(0.04f);
        // Drawn facing left, it keeps scale 1 while the player is to its left.
        Assert.Equal(1, leftDrawn.transform.localScale.x);
        // A target straight above gives 90°, plus the offset of 10.
        Near(100, around.transform.localEulerAngles.z);

        Player.transform.position = new Vector3(4, 0);
        Run(0.04f);
        Assert.Equal(-1, leftDrawn.transform.localScale.x);
        leftDrawn.Toggle(false);
        Player.transform.position = Vector3.zero;
        Run(0.04f);
        // Toggled off, it keeps its flip after the player moves back.
        Assert.Equal(-1, leftDrawn.transform.localScale.x);
    }

    [Fact]
    public void AWaveRunsTheNextWhenItsLastEnemyDiesAndLeavesDeathBodies()
    {
        StartGame();
        var spawner = Object.FindObjectOfType<Spawner>();
        spawner.Waves.Add(new Spawner.Wave { Enemies = new List<Spawner.Wave.EnemyData> { new Spawner.Wave.EnemyData { enemy = Scene.EnemyPrefab } } });
        int waves = 0, finished = 0;
        spawner.OnWaveDone.AddListener(() => waves++);
        spawner.OnFinish.AddListener(() => finished++);
        // x 6.8 puts the player in the spawner's box, which starts the first wave.
        Player.transform.position = new Vector3(6.8f, 0);
        Run(0.04f);
        var enemies = spawner.GetComponentsInChildren<Enemy>();
        Assert.Equal(2, enemies.Length);
        // Enemies spawn within 2.9 of the spawner.
        Assert.All(enemies, e => Assert.InRange((e.transform.position - spawner.transform.position).magnitude, 0, 2.9f));

        enemies[0].Hurt(100, 0, Vector2.zero);
        Run(0.02f);
        Assert.Equal(0, waves);
        enemies[1].Hurt(100, 0, Vector2.zero);
        Run(0.02f);
        // Two kills finish the first wave; the second wave's single enemy is the only child.
        Assert.Equal((1, 1), (waves, spawner.transform.childCount));
        spawner.GetComponentInChildren<Enemy>().Hurt(100, 0, Vector2.zero);
        Run(0.02f);
        // Three death bodies: two from the first wave, one from the second.
        Assert.Equal((2, 1, 3), (waves, finished, spawner.DeathBodies.transform.childCount));
    }

    [Fact]
    public void ThePlayersDeathClearsTheWaveAndReopensTheSpawnerAtItsFirstWave()
    {
        StartGame();
        var spawner = Object.FindObjectOfType<Spawner>();
        spawner.Waves.Add(new Spawner.Wave { Enemies = new List<Spawner.Wave.EnemyData> { new Spawner.Wave.EnemyData { enemy = Scene.EnemyPrefab } } });
        int finished = 0, waves = 0;
        spawner.OnFinish.AddListener(() => finished++);
        spawner.OnWaveDone.AddListener(() => waves++);
        void Kill(int count)
        {
            for (int i = 0; i < count; i++)
            {
                spawner.GetComponentInChildren<Enemy>().Hurt(100, 0, Vector2.zero);
                Run(0.04f);
            }
        }
        Player.transform.position = new Vector3(6.8f, 0);
        Run(0.04f);
        // The box turns off once the fight starts and on again after the player's death.
        Assert.False(spawner.GetComponent<BoxCollider2D>().enabled);
        Kill(2);
        Player.Hurt(100);
        Run(1.2f);
        Assert.Equal((0, 1), (spawner.transform.childCount, waves));
        Assert.True(spawner.GetComponent<BoxCollider2D>().enabled);

        Player.transform.position = new Vector3(6.8f, 0);
        Run(0.04f);
        // Re-entering restarts at the first wave with its two enemies.
        Assert.Equal(2, spawner.transform.childCount);
        Kill(2);
        // The second wave's one enemy remains, so OnFinish has not fired yet.
        Assert.Equal((1, 0), (spawner.transform.childCount, finished));
        Kill(1);
        Assert.Equal(1, finished);
    }

    [Fact]
    public void AnEnemyApproachesOrBacksOffShootsAtThePlayerAndDiesAtZero()
    {
        StartGame();
        var far = Object.Instantiate(Scene.EnemyPrefab, new Vector3(5, 0), Quaternion.identity, null);
        var near = Object.Instantiate(Scene.EnemyPrefab, new Vector3(0, 1), Quaternion.identity, null);
        Run(1.1f);
        // The far enemy closes in below x 4; the near one backs off above y 1.4.
        Assert.True(far.transform.position.x < 4);
        Assert.True(near.transform.position.y > 1.4f);
        Assert.True(Player.GetComponent<Health>().Value < 10);

        bool died = false;
        far.OnDeath += e => died = true;
        // 8 damage equals its health of 8, so it dies and is destroyed by the end of the frame.
        far.Hurt(8, 0, Vector2.zero);
        Run(0.02f);
        Assert.True(died && far == null);
        Assert.Contains(Scene.EnemyPrefab.DeathSound, Manager.GameAudio.OneShots);
    }
}
