// Stand-in for TextMesh Pro (TMPro): a UI text is a Graphic that keeps its text; alpha is the
// colour's alpha. Nothing is drawn.
using UnityEngine.UI;

namespace TMPro
{
    public class TextMeshProUGUI : Graphic
    {
        public string text { get; set; } = "";

        public float alpha
        {
            get => color.a;
            set { var c = color; c.a = value; color = c; }
        }
    }
}
