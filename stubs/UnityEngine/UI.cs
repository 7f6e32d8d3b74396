// Stand-in for Unity UI and TextMesh Pro (UnityEngine.UI, TMPro): images, sliders and texts keep what is set on
// them for the start's show command.
namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Color color = Color.white;
        public float fillAmount = 1f;

        internal override string Show() => $"image {color} fill {fillAmount:0.000}";
    }

    public class Slider : Behaviour
    {
        public float value;

        internal override string Show() => $"slider {value:0.00}";
    }
}

namespace TMPro
{
    public class TMP_Text : UnityEngine.Behaviour
    {
        public string text = "";

        public void SetText(string sourceText) => text = sourceText;

        internal override string Show() => "\"" + text + "\"";
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }
}
