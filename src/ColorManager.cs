/*
 * While toggled on, maps the player's horizontal position between Left and Right to a fully
 * saturated, full-brightness hue. That colour is written into the filter material's _ChangingColor
 * and the public color field every frame.
 */
using UnityEngine;

public class ColorManager : MonoBehaviour
{
    public GameObject Left;
    public GameObject Right;
    public GameObject ColorFilter;
    private int _changingColor = Shader.PropertyToID("_ChangingColor");
    private Material _material;
    private PlayerController player;

    private bool active;
    public float H;
    public Color color;
    public void Toggle(bool active)
    {
        this.active = active;
        ColorFilter.SetActive(active);
    }

    // Start is called before the first frame update
    void Awake()
    {
        player = SmartSingleton<GameManager>.Instance.Player;
        // The filter's material is fetched while the filter is active. The filter then stays
        // hidden until Toggle(true).
        ColorFilter.SetActive(true);
        _material = ColorFilter.GetComponent<SpriteRenderer>().material;
        ColorFilter.SetActive(false);

    }

    // Update is called once per frame
    void Update()
    {
        if (active)
        {
            // H is 0 at Left and 1 at Right. For example, Left x = 0, Right x = 10 and player x =
            // 2.5 give H = 0.25.
            H = (player.transform.position.x - Left.transform.position.x) / (Right.transform.position.x - Left.transform.position.x);
            _material.SetColor(_changingColor, Color.HSVToRGB(H, 1, 1));
            color = Color.HSVToRGB(H, 1, 1);
        }
    }
}
