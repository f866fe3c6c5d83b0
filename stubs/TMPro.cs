// Stand-in for TextMesh Pro (TMPro): the text only holds its string; nothing is drawn.
namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.Behaviour
    {
        public string text = "";
    }
}
