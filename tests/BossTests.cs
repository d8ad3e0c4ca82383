using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The castle, Greg, final and ship bosses.</summary>
public class BossTests : World
{
    /// <summary>
    /// Builds a boss with health, a health image, the enemy tag, a 1 by 1 box and the engine
    /// components, then adds T last so they already exist when it is attached.
    /// </summary>
    private static T Boss<T>(float x, float y, int health) where T : Enemy
    {
        var go = Make(typeof(T).Name, x, y);
        var hp = go.AddComponent<Health>();
        hp.MaxValue = health;
        hp.HealthUI = go.AddComponent<Image>();
        GameScene.TagAs(go, Tag.ObjectCategory.Enemy);
        GameScene.Box(go, 1, 1);
        go.AddComponent<Rigidbody2D>();
        go.AddComponent<AudioSource>();
        go.AddComponent<Animator>();
        go.AddComponent<SpriteRenderer>();
        return go.AddComponent<T>();
    }

    /// <summary>A castle at x 25 with two spawners of one enemy a wave and its general at the upper spot.</summary>
    private CastleBoss Castle()
    {
        StartGame();
        // Health 4: the fight test expects it still at 4 after the general's first hit.
        var castle = Boss<CastleBoss>(25, 0, 4);
        castle.DialogueWindow = Dialogue(10);
        (castle.Dialogue1, castle.Dialogue2, castle.Dialogue3, castle.Dialogue4) = ("One", "Two", "Three", "Four");
        castle.UpperSpot = Make("Upper", 25, 5);
        castle.LowerSpot = Make("Lower", 25, -2);
        castle.Spawners = Make("Spawners", 25, 0);
        for (int i = 0; i < 2; i++)
        {
            var spawner = GameScene.Box(GameScene.Make("Spawner", castle.Spawners.transform), 2, 2).gameObject.AddComponent<Spawner>();
            var wave = new Spawner.Wave { Enemies = new List<Spawner.Wave.EnemyData> { new Spawner.Wave.EnemyData { enemy = Scene.EnemyPrefab } } };
            // The same one-enemy wave twice, so each of the two spawners puts up one enemy per
            // wave.
            spawner.Waves = new List<Spawner.Wave> { wave, wave };
            spawner.GoThroughAllWaves = false;
            (spawner.DeathBody, spawner.DeathBodies) = (Scene.DeathBodyPrefab, castle.gameObject);
            // Each spawner reports its wave end to the castle, so the castle hears two reports per
            // wave.
            spawner.OnWaveDone.AddListener(castle.SpawnerDone);
        }
        castle.general = Boss<General>(25, 5, 1);
        (castle.general.Castle, castle.general.BulletPrefab, castle.general.ShootPoint) = (castle, Scene.BulletPrefab, castle.general.gameObject);
        // 100 seconds is longer than any run below, which totals under 12 seconds.
        castle.general.ReloadTime = 100;
        Run(0.04f);
        return castle;
    }

    private static void KillWave(CastleBoss castle)
    {
        Run(0.04f);
        // 100 damage is more than the enemy prefab's health of 8.
        foreach (var enemy in castle.Spawners.GetComponentsInChildren<EnemyShoot>()) enemy.Hurt(100, 0, Vector2.zero);
        Run(0.02f);
    }

    [Fact]
    public void TheCastleFightGoesThroughWavesAndTheGeneralToItsEnd()
    {
        var castle = Castle();
        int ends = 0;
        castle.OnDeathEvent.AddListener(() => ends++);
        castle.StartFight();
        // Starting shows the first line and one enemy from each spawner.
        Assert.Equal(("One", 2), (Text(castle.DialogueWindow), castle.Spawners.GetComponentsInChildren<Enemy>().Length));

        KillWave(castle);
        Assert.Equal((1, "Two"), (castle.Phase, Text(castle.DialogueWindow)));
        Run(1.6f);
        // After 1.6 s the general stands at the lower spot.
        Assert.Equal(castle.LowerSpot.transform.position, castle.general.transform.position);
        Run(1.5f);
        castle.general.Hurt(4, 0, Vector2.zero);
        // The general's 4 damage leaves the castle's own health at 4 and moves the fight to phase
        // 2.
        Assert.Equal((2, "Three", 4), (castle.Phase, Text(castle.DialogueWindow), castle.GetComponent<Health>().Value));
        Run(1.52f);
        // After 1.52 s the general is back within 0.15 of y 5, the upper spot.
        Near(5, castle.general.transform.position.y, 0.15f);
        Run(1.6f);

        KillWave(castle);
        Assert.Equal((3, "Four"), (castle.Phase, Text(castle.DialogueWindow)));
        Run(3.1f);
        castle.general.Hurt(4, 0, Vector2.zero);
        // Phase 4 and a single OnDeathEvent end the fight.
        Assert.Equal((4, 1), (castle.Phase, ends));
    }

    [Fact]
    public void ThePlayersDeathResetsTheCastleFight()
    {
        var castle = Castle();
        int resets = 0;
        castle.OnPlayerDeath.AddListener(() => resets++);
        castle.StartFight();
        KillWave(castle);
        Run(3.1f);
        Player.Hurt(100);
        Run(1.2f);
        // The player's death sends the castle back to phase 0 and raises OnPlayerDeath once.
        Assert.Equal((0, 1), (castle.Phase, resets));
        Assert.Equal(castle.UpperSpot.transform.position, castle.general.transform.position);

        // This time the player dies 1 s into phase 1; 2.5 s later the general is back at the upper
        // spot and drawn white.
        castle.StartFight();
        KillWave(castle);
        Run(1);
        Player.Hurt(100);
        Run(2.5f);
        Assert.Equal((castle.UpperSpot.transform.position, Color.white), (castle.general.transform.position, castle.general.spriteRenderer.color));
    }

    [Fact]
    public void GregKitesShootsAndIsDefeatedAndResetsWhenThePlayerDies()
    {
        StartGame();
        var greg = Boss<GregBoss>(3, 0, 4);
        (greg.BulletPrefab, greg.ShootPoint) = (Scene.BulletPrefab, greg.gameObject);
        int defeats = 0, resets = 0;
        greg.OnDefeat.AddListener(() => defeats++);
        greg.OnPlayerDeath.AddListener(() => resets++);
        Run(0.04f);
        var animator = greg.GetComponent<Animator>();
        // Before SetActive(true), Greg faces left and stands still.
        Assert.True(animator.GetBool("Left") && animator.GetBool("Stop"));

        greg.SetActive(true);
        Run(1.1f);
        // 1.1 s after activation it has moved right past x 3.5 and has hit the player.
        Assert.True(greg.transform.position.x > 3.5f);
        Assert.True(animator.GetBool("Right") && !animator.GetBool("Stop"));
        Assert.True(Player.GetComponent<Health>().Value < 10);
        greg.Hurt(1, 10, Vector2.right);
        // A knockback of 10 to the right pushes it faster than 8.
        Assert.True(greg.GetComponent<Rigidbody2D>().velocity.x > 8);

        Player.Hurt(100);
        Run(1.2f);
        // The player's death restores Greg's 4 health, counts one reset and puts it back at x 3.
        Assert.Equal((4, 1), (greg.GetComponent<Health>().Value, resets));
        Assert.Equal(new Vector3(3, 0), greg.transform.position);
        greg.SetActive(true);
        // Reactivated after the reset, one hit of 4 defeats it once.
        greg.Hurt(4, 0, Vector2.zero);
        Assert.Equal(1, defeats);
    }

    [Fact]
    public void TheFinalBossTogglesItsTurretsApproachesOrFleesAndTeleportsWhenHurt()
    {
        StartGame();
        var boss = Boss<FinalBoss>(10, 0, 3);
        boss.Speed = 3;
        (boss.Turret1, boss.Turret2) = (Turret(12, 0), Turret(12, 1));
        // A 10 by 6 box at x 30 bounds the teleport: x 25 to 35, y -3 to 3, as checked below.
        boss.Arena = GameScene.Box(Make("Arena", 30, 0), 10, 6);
        int deaths = 0;
        boss.OnDeathEvent.AddListener(() => deaths++);
        Run(0.04f);
        // Both turrets stay off until Toggle(true).
        Assert.False(boss.Turret1.Active || boss.Turret2.Active);

        boss.Toggle(true);
        Assert.True(boss.Turret1.Active && boss.Turret2.Active);
        Run(0.5f);
        // From x 10 at speed 3 it has passed x 9.8 within 0.5 s.
        Assert.True(boss.transform.position.x < 9.8f);
        boss.Hurt(1, 0, Vector2.zero);
        Run(0.2f);
        Assert.InRange(boss.transform.position.x, 25, 35);
        Assert.InRange(boss.transform.position.y, -3, 3);
        // Moved to x 2, it heads right within 0.6 s: the fleeing case.
        boss.transform.position = new Vector3(2, 0);
        Run(0.6f);
        Assert.True(boss.transform.position.x > 2.1f);

        // 1 + 2 damage uses up all 3 health, so OnDeathEvent fires once.
        boss.Hurt(2, 0, Vector2.zero);
        Assert.Equal(1, deaths);
    }

    [Fact]
    public void TheShipChangesPhaseOnEachDefeatAndStartsOverWhenThePlayerDies()
    {
        StartGame();
        var ship = Boss<ShipBoss>(-2, -4, 20);
        // The tag starts as Other; ToggleCannons(true) must switch it to Enemy.
        ship.GetComponent<Tag>().Category = Tag.ObjectCategory.Other;
        ship.Cannons = Make("Cannons");
        Turret(0, -5).transform.SetParent(ship.Cannons.transform);
        Turret(1, -5).transform.SetParent(ship.Cannons.transform);
        ship.Glitch = Make("Glitch");
        ship.DialogueWindow = Dialogue(10);
        (ship.Dialogue1, ship.Dialogue3) = ("Glitch", "Sunk");
        int ends = 0;
        ship.OnDeathEvent.AddListener(() => ends++);
        Run(0.04f);
        var cannons = ship.Cannons.GetComponentsInChildren<Shooter>();

        ship.ToggleCannons(true);
        Assert.True(cannons[0].Active && ship.GetComponent<Tag>().Category == Tag.ObjectCategory.Enemy);
        ship.Hurt(20, 0, Vector2.zero);
        // 20 damage ends phase 0; health returns to 20 for phase 1 and the glitch shows.
        Assert.Equal((1, 20, "Glitch"), (ship.Phase, ship.GetComponent<Health>().Value, Text(ship.DialogueWindow)));
        Assert.True(ship.Glitch.activeSelf);
        Run(1.1f);
        // The glitch is hidden again within 1.1 s.
        Assert.False(ship.Glitch.activeSelf);
        ship.Hurt(20, 0, Vector2.zero);
        // Phase 2: max health 10 and cannons firing every 0.5 s instead of 1.
        Assert.Equal((2, 10, 0.5f), (ship.Phase, ship.GetComponent<Health>().MaxValue, cannons[0].TimeInBetween));

        Player.Hurt(100);
        Run(1.2f);
        // The player's death restores phase 0, max health 20, a 1 s interval, stopped cannons and
        // the Other tag.
        Assert.Equal((0, 20, 1f), (ship.Phase, ship.GetComponent<Health>().MaxValue, cannons[0].TimeInBetween));
        Assert.True(!cannons[0].Active && ship.GetComponent<Tag>().Category == Tag.ObjectCategory.Other);
        ship.ToggleCannons(true);
        ship.Hurt(20, 0, Vector2.zero);
        Assert.Equal((1, 0), (ship.Phase, ends));
        ship.Hurt(20, 0, Vector2.zero);
        // 20 for phase 1 then 10 for phase 2 reach phase 3, ending the fight once.
        ship.Hurt(10, 0, Vector2.zero);
        Assert.Equal((3, 1, "Sunk"), (ship.Phase, ends, Text(ship.DialogueWindow)));
    }
}
