/*
 * Covers PlayerController and Health. It tests speed and facing from Move input and Left Shift,
 * and a mouse-aimed sword swing with its hits and bullet reflection. It also tests hurt feedback
 * and inverse damage, death with return to the checkpoint, and Health clamping, regeneration and
 * UI. Input arrives through Scene.PlayerInput.Raise and the Input key and mouse setters, and time
 * advances through Run in 0.02s frames.
 */
using System.Collections.Generic;
using Cinemachine;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

/// <summary>Movement, sword, hurt and death, health.</summary>
public class PlayerTests : World
{
    /// <summary>
    /// Records every Hurt call as (damage, knockback, direction), so a test can read exactly what
    /// the sword passed to an IEnemy.
    /// </summary>
    public class Target : MonoBehaviour, IEnemy
    {
        public List<(int, float, Vector2)> Hits = new List<(int, float, Vector2)>();

        public void Hurt(int damage, float knockback, Vector2 direction) => Hits.Add((damage, knockback, direction));
    }

    [Fact]
    public void MoveSetsVelocityAndFacingAndLeftShiftSpeedsUpUntilReleased()
    {
        StartGame();
        var body = Player.GetComponent<Rigidbody2D>();
        var animator = Player.GetComponent<Animator>();
        Scene.PlayerInput.Raise("Move", InputActionPhase.Started, new Vector2(1, 0));
        Run(0.04f);
        // Base speed is 5 along the input; holding Left Shift raises it to 7.5 (×1.5), and
        // releasing it restores 5.
        Assert.Equal(new Vector2(5, 0), body.velocity);
        Assert.True(animator.GetBool("Right"));
        Assert.False(animator.GetBool("Stop"));

        Input.SetKey(KeyCode.LeftShift, true);
        Run(0.04f);
        Assert.Equal(new Vector2(7.5f, 0), body.velocity);
        Input.SetKey(KeyCode.LeftShift, false);
        Run(0.04f);
        Assert.Equal(new Vector2(5, 0), body.velocity);

        // Cancelling the move is expected to zero the velocity and set the Stop flag.
        Scene.PlayerInput.Raise("Move", InputActionPhase.Canceled, Vector2.zero);
        Run(0.04f);
        Assert.Equal(Vector2.zero, body.velocity);
        Assert.True(animator.GetBool("Stop"));
    }

    [Fact]
    public void HeldFireSwingsTowardTheMouseAndTheSwordHurtsWithKnockbackAway()
    {
        StartGame();
        // The target sits 1.8 above the player. Aim(0, 3) maps to screen (325, 495), since 640 +
        // (0 - 7)·45 = 325 and 360 + 3·45 = 495, which puts the mouse straight above the player.
        var target = Make("Target", 0, 1.8f);
        GameScene.TagAs(target, Tag.ObjectCategory.Enemy);
        GameScene.Box(target, 1, 1);
        var hits = target.AddComponent<Target>().Hits;
        Aim(0, 3);
        Scene.PlayerInput.Raise("Fire", InputActionPhase.Performed, 1f);
        Run(0.02f);

        Assert.True(Player.Sword.gameObject.activeSelf);
        Assert.True(Player.GetComponent<Animator>().GetBool("Up"));
        // At 0.2s into the swing the pivot should be near 120 degrees. The first hit carries
        // damage 2, knockback 10 and direction up, away from the player.
        Run(0.18f);
        Near(120, Player.SwordParent.transform.localEulerAngles.z);
        Assert.Equal((2, 10f, Vector2.up), hits[0]);

        Scene.PlayerInput.Raise("Fire", InputActionPhase.Canceled, 0f);
        // After Fire is released, the sword is expected to be hidden within 11 frames (0.22s).
        Run(0.22f);
        Assert.False(Player.Sword.gameObject.activeSelf);
    }

    [Fact]
    public void TheSwordReflectsABulletAimedAtThePlayer()
    {
        StartGame();
        // The bullet starts at (0,3) heading down toward the player. A swing aimed there should
        // reverse it, retarget it at enemies and recolour its inner ball, leaving the player's
        // health at 10.
        var bullet = Object.Instantiate(Scene.BulletPrefab, new Vector3(0, 3), Quaternion.identity, Manager.BulletParent.transform);
        bullet.Direction = Vector2.down;
        Aim(0, 3);
        Scene.PlayerInput.Raise("Fire", InputActionPhase.Performed, 1f);
        Run(0.4f);

        // The explicit Vector3 type argument makes both sides compare as Vector3, with Vector2.up
        // converted implicitly.
        Assert.Equal<Vector3>(Vector2.up, bullet.Direction);
        Assert.Equal(Tag.ObjectCategory.Enemy, bullet.AttacksCategory);
        var inner = bullet.innerBallSprite.color;
        Near(0.5f, inner.r);
        Near(1, inner.g);
        Assert.Equal(10, Player.GetComponent<Health>().Value);
    }

    [Fact]
    public void HurtFlashesAndShakesAndInverseDamageHeals()
    {
        StartGame();
        var sprite = Player.GetComponent<SpriteRenderer>();
        var noise = Manager.PlayerCamera.GetCinemachineComponent<CinemachineBasicMultiChannelPerlin>();
        // Hurt(3) takes health from 10 to 7 and at once turns the sprite red (g 0) and sets the
        // camera noise amplitude to 2. After 0.5s both are expected back, at g 1 and amplitude 0.
        Player.Hurt(3);
        Assert.Equal(7, Player.GetComponent<Health>().Value);
        Assert.Equal((1f, 0f, 2f), (sprite.color.r, sprite.color.g, noise.m_AmplitudeGain));

        Run(0.5f);
        Assert.Equal((1f, 0f), (sprite.color.g, noise.m_AmplitudeGain));
        // With inverse damage on, Hurt(2) heals instead, taking health from 7 to 9.
        Player.SetInverseDamage(true);
        Player.Hurt(2);
        Assert.Equal(9, Player.GetComponent<Health>().Value);
    }

    [Fact]
    public void DeathTakesThePlayerBackToTheCheckpointAndClearsBullets()
    {
        StartGame();
        // Standing at (2, 0.5) for one frame is expected to record that spot as the checkpoint.
        Player.transform.position = new Vector3(2, 0.5f);
        Run(0.02f);
        Assert.Equal(new Vector3(2, 0.5f), Manager.Checkpoint);
        Player.transform.position = new Vector3(5, 0);
        // A motionless bullet is left under BulletParent, so the death can be checked to clear it.
        Object.Instantiate(Scene.BulletPrefab, new Vector3(0, -4), Quaternion.identity, Manager.BulletParent.transform).Direction = Vector3.zero;

        // A lethal hit turns off input and the collider by 0.1s. One second later the player
        // should be back at the checkpoint with full health and no bullets left. The retry text
        // should be shown, the blackout should be clear and control should be restored.
        Player.Hurt(10);
        Run(0.1f);
        Assert.False(Scene.PlayerInput.inputIsActive);
        Assert.False(Player.GetComponent<Collider2D>().enabled);
        Run(1);

        Assert.Equal(new Vector3(2, 0.5f), Player.transform.position);
        Assert.Equal(0, Manager.BulletParent.transform.childCount);
        Assert.Equal(10, Player.GetComponent<Health>().Value);
        Assert.Equal("You fell. Try again.", Text(Object.FindObjectOfType<TextController>()));
        Assert.Equal(0, Manager.BlackOutSprite.color.a);
        Assert.True(Scene.PlayerInput.inputIsActive);
        Assert.True(Player.GetComponent<Collider2D>().enabled);
    }

    [Fact]
    public void HealthClampsAndRegeneratesAfterThePauseWithItsUiFollowing()
    {
        var health = Add<Health>();
        // This Health stands alone, with no player: max 10, regenerating at one-second intervals.
        // One frame lets it start before any hurt.
        health.MaxValue = 10;
        health.RegenerationInterval = 1;
        health.HealthUI = health.gameObject.AddComponent<UnityEngine.UI.Image>();
        health.TextUI = health.gameObject.AddComponent<TextMeshProUGUI>();
        Run(0.02f);
        // Hurt(15) clamps at 0 with the UI at 0 and "0/10"; negative damage heals up to MaxValue
        // but not past it.
        health.Hurt(15);
        Assert.Equal((0, 0f, "0/10"), (health.Value, health.HealthUI.fillAmount, health.TextUI.text));
        health.Hurt(-20);
        Assert.Equal(10, health.Value);

        // From 10, Hurt(4) leaves 6. The first point returns between 2.9s and 3.1s after the hit,
        // then one more each second, so 8 shows as a fill of 0.8 and "8/10".
        health.Hurt(4);
        Run(2.9f);
        Assert.Equal(6, health.Value);
        Run(0.2f);
        Assert.Equal(7, health.Value);
        Run(1);
        Assert.Equal((8, 0.8f, "8/10"), (health.Value, health.HealthUI.fillAmount, health.TextUI.text));
    }
}
