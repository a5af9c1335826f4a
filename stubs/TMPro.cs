// Stand-in for TextMeshPro (TMPro): text components keep their text and colours; nothing is drawn.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_FontAsset : Object { }

    public abstract class TMP_Text : Graphic
    {
        public string text = string.Empty;
        public Color outlineColor;
        public TMP_FontAsset font;

        public float alpha
        {
            get { return color.a; }
            set { var c = color; c.a = value; color = c; }
        }
    }

    public class TextMeshProUGUI : TMP_Text { }
}
