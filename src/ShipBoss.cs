/*
 * A boss whose defeat runs through phases. Each time its Health empties, Hurt advances Phase and
 * SwitchPhase shows a line of dialogue. Phases 1 and 2 refill health, and phase 2 also lowers max
 * health to 10 and doubles the cannon fire rate. Phase 3 fires the death events and turns the
 * cannons off. When the player dies, ResetShip restores phase, health and the cannon intervals
 * captured in Start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class ShipBoss : Enemy
{
    Health health;

    List<Shooter> cannons = new List<Shooter>();

    List<float> cannonsSpeed = new List<float>();

    public UnityEvent OnDeathEvent;

    public GameObject Cannons;

    public GameObject Glitch;

    public int Phase = 0;

    public TextController DialogueWindow;

    public string Dialogue1;
    public string Dialogue2;
    public string Dialogue3;

    int normalHealth;

    public UnityEvent OnPlayerDeath;

    // Start is called before the first frame update
    void Start()
    {
        health = GetComponent<Health>();

        foreach (Transform t in Cannons.transform) {
            cannons.Add(t.GetComponent<Shooter>());
            // Stores each cannon's starting interval at the same index as the cannon, so ResetShip
            // can undo BoostCannonSpeed.
            cannonsSpeed.Add(cannons[cannons.Count - 1].TimeInBetween);
        }
        normalHealth = health.MaxValue;
        // Subscribes to the player's death action so that the boss resets whenever the player
        // respawns.
        GameManager.Instance.Player.OnDeathAction += ResetShip;
    }

    public void ToggleCannons(bool active) {
        foreach (var cannon in cannons) {
            cannon.Active = active;
        }
        if (active) {
            // The category follows the cannons because Sword only damages objects tagged Enemy, so
            // the boss can be hit only while its cannons are on.
            GetComponent<Tag>().Category = Tag.ObjectCategory.Enemy;
        }
        else {
            GetComponent<Tag>().Category = Tag.ObjectCategory.Other;
        }
    }

    public void BoostCannonSpeed(float boost) {
        foreach (var cannon in cannons) {
            // Dividing the interval raises the fire rate. For example, a boost of 2 turns a 1.0 s
            // interval into 0.5 s.
            cannon.TimeInBetween /= boost;
        }
    }

    public void SwitchPhase() {
        switch (Phase) {
            case 1:
                DialogueWindow.SetDialogue(Dialogue1);
                StartCoroutine(GlitchEffect());
                health.ResetHealth();
                break;
            case 2:
                DialogueWindow.SetDialogue(Dialogue2);
                // Max health is set before ResetHealth so the refill uses the new value of 10.
                health.MaxValue = 10;
                StartCoroutine(GlitchEffect());
                BoostCannonSpeed(2);
                health.ResetHealth();
                break;
            case 3:
                DialogueWindow.SetDialogue(Dialogue3);
                // Phase 3 does not refill health, so later hits push Phase past 3, which the
                // switch does not handle.
                OnDeath?.Invoke(this);
                OnDeathEvent.Invoke();
                ToggleCannons(false);
                break;
        }
    }

    public void ResetShip() {
        Phase = 0;
        // The max health captured in Start replaces the phase 2 value of 10.
        health.MaxValue = normalHealth;
        health.ResetHealth();
        for (int i = 0; i < cannons.Count; i++) {
            cannons[i].TimeInBetween = cannonsSpeed[i];
        }
        ToggleCannons(false);
        OnPlayerDeath.Invoke();
    }

    IEnumerator GlitchEffect() {
        Glitch.SetActive(true);
        yield return new WaitForSeconds(1);
        Glitch.SetActive(false);
    }

    /// <summary>
    /// Knockback and direction are ignored; every hit goes straight to Health and may advance the
    /// phase.
    /// </summary>
    public override void Hurt(int damage, float knockback, Vector2 direction) {
        health.Hurt(damage);
        if (health.Value <= 0) {
            Phase++;
            SwitchPhase();
        }
        
    }
}
