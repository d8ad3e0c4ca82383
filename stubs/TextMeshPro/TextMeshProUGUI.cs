// Stand-in for TextMeshPro (TMPro): a UI text that only holds its string.
using UnityEngine;

namespace TMPro
{
    public class TextMeshProUGUI : MonoBehaviour
    {
        public string text = "";
    }
}
