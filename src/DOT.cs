using UnityEngine;

/// <summary>
/// Damages the player by HurtAmount every InBetween seconds while Active.
/// </summary>
public class DOT : MonoBehaviour
{
    /// <summary>
    /// The sign is passed straight to player.Hurt; whether negative hurts or heals depends on that
    /// method.
    /// </summary>
    public int HurtAmount = -1;
    public float InBetween = 1.5f;
    private float time;
    private PlayerController player;

    public bool Active;
    public void Toggle(bool active)
    {
        Active = active;
    }

    // Start is called before the first frame update
    void Start()
    {
        player = SmartSingleton<GameManager>.Instance.Player;
        // The first tick comes a full interval after activation.
        time = InBetween;
    }

    // Update is called once per frame
    void Update()
    {
        if (!Active) return;
        time -= Time.deltaTime;
        if (time < 0)
        {
            player.Hurt(HurtAmount);
            time = InBetween;
        }
    }
}
