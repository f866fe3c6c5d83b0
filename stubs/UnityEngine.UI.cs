// Stand-in for Unity's UI (UnityEngine.UI): a Text only holds its string; nothing is drawn.
namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
    }
}
