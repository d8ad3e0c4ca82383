using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class SliderListener : MonoBehaviour
{
    public Slider slider;

    private TextMeshProUGUI text;

    // Start is called before the first frame update
    void Start()
    {
        text = GetComponent<TextMeshProUGUI>();
    }

    /// <summary>
    /// Shows the slider value with default float formatting. Needs Start to have run.
    /// </summary>
    public void UpdateValue() {
        text.text = slider.value.ToString();
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
