// Stand-in for TextMeshPro (namespace TMPro): texts that keep what they are given. Nothing is rendered.
using UnityEngine;

namespace TMPro
{
    public enum FontStyles { Normal = 0, Italic = 2 }
    public enum TextAlignmentOptions { Center = 0x202 }

    public class TMP_Text : MonoBehaviour
    {
        Material _fontMaterial;
        public string text { get; set; } = "";
        public float fontSize { get; set; }
        public FontStyles fontStyle { get; set; }
        public TextAlignmentOptions alignment { get; set; }
        public Color color { get; set; } = Color.white;
        // Each text has its own instance of the font material.
        public Material fontMaterial => _fontMaterial ?? (_fontMaterial = new Material(Shader.Find("TextMeshPro/Mobile/Distance Field")));
        public RectTransform rectTransform => (RectTransform)transform;
        public void SetCharArray(char[] sourceText, int start, int length) => text = new string(sourceText, start, length);
    }

    public class TextMeshProUGUI : TMP_Text { }
}
