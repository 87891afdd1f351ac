// Stand-in for Unity's UI scripts (UnityEngine.UI): Text, Image and Button keep what is set on
// them; nothing is drawn.
namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
        public RectTransform rectTransform { get { return transform as RectTransform; } }
    }

    // Each change of the text is printed, as a reader of the screen would see it.
    public class Text : Graphic
    {
        string value = "";
        public Font font;
        public string text
        {
            get { return value; }
            set { if (this.value != value) EngineHost.Print("Text " + name + ": " + value); this.value = value; }
        }
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1;
    }

    public class Button : MonoBehaviour
    {
        public Image image { get { return GetComponent<Image>(); } }
    }
}
