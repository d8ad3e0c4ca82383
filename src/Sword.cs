/*
 * Handles what the sword's trigger touches. A bullet aimed at the player is reflected: its target
 * category switches to Enemy, its direction reverses and the hue of both sprites shifts. An object
 * tagged Enemy that has an IEnemy component takes damage and is knocked back away from the player.
 * Objects without a Tag are ignored.
 */
using UnityEngine;

public class Sword : MonoBehaviour
{
    public int Damage = 2;
    public float Knockback = 10;
    public float HueShift = 60;

    private void OnTriggerEnter2D(Collider2D collision) {
        Tag tag = collision.gameObject.GetComponent<Tag>();
        if (tag == null) {
            return;
        }
        if (tag.Category == Tag.ObjectCategory.Bullet) {
            var bullet = collision.gameObject.GetComponent<BulletController>();
            // Only bullets aimed at the player are reflected, so a bullet already reflected is
            // left alone on a second contact.
            if (bullet.AttacksCategory == Tag.ObjectCategory.Player) {
                bullet.AttacksCategory = Tag.ObjectCategory.Enemy;
                bullet.Direction = -bullet.Direction;

                Color.RGBToHSV(bullet.innerBallSprite.color, out var H, out var S, out var V);
                // The shift in degrees becomes a hue fraction; for example, 60 / 360 adds 1/6 to
                // H.
                H += HueShift / 360;
                bullet.innerBallSprite.color = Color.HSVToRGB(H, S, V);

                Color.RGBToHSV(bullet.outerBallSprite.color, out H, out S, out V);
                H += HueShift / 360;
                bullet.outerBallSprite.color = Color.HSVToRGB(H, S, V);
            }
        }
        if (tag.Category == Tag.ObjectCategory.Enemy) {
            var enemy = collision.GetComponent<IEnemy>();
            if (enemy == null) { return; }
            // Knockback points from the player toward the enemy.
            enemy.Hurt(Damage, Knockback, (collision.transform.position - GameManager.Instance.Player.transform.position).normalized);
        }
    }
}
