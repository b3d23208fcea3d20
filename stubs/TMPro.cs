// Stand-in for TextMeshPro's text component: it holds the text, which the host prints.
namespace TMPro
{
    public class TMP_Text : UnityEngine.Component
    {
        public string text = "";
        public bool enabled = true;
    }
}
