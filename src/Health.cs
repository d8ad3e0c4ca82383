/*
 * Tracks an integer health pool shown on a fill bar and an optional text readout, regenerating one
 * point per RegenerationInterval once the pause after a hit has elapsed.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Health : MonoBehaviour
{
    public int Value;
    public int MaxValue;
    public float RegenerationInterval;
    public float RegenerationPauseAfterHit = 3;
    public Image HealthUI;
    public TextMeshProUGUI TextUI;
    private float timeToRegen;

    private void Start()
    {
        Value = MaxValue;
        UpdateUI();
    }

    private void Update()
    {
        timeToRegen -= Time.deltaTime;
        // After a hit regeneration waits RegenerationPauseAfterHit, then adds one point each
        // RegenerationInterval; with pause 3 and interval 1, 5/10 is full about 7 seconds after
        // the hit.
        if (Value < MaxValue && timeToRegen < 0)
        {
            Value++;
            UpdateUI();
            timeToRegen = RegenerationInterval;
        }
    }

    public void ResetHealth()
    {
        Value = MaxValue;
        UpdateUI();
    }

    //updates the UI to reflect the health value
    public void UpdateUI()
    {
        HealthUI.fillAmount = (float)Value / MaxValue;

        if (TextUI != null)
        {
            TextUI.text = string.Format("{0}/{1}", Value, MaxValue);
        }
    }

    public void Hurt(int amount)
    {
        Value -= amount;
        Value = Mathf.Clamp(Value, 0, MaxValue);
        timeToRegen = RegenerationPauseAfterHit;
        UpdateUI();
    }
}
