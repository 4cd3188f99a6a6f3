// Stand-in for Unity's UI and events (not rebuilt): the members the project calls.
namespace UnityEngine.UI
{
    public class Graphic : Component
    {
        public Color color = new(1, 1, 1, 1);
        public bool raycastTarget = true;
        public RectTransform rectTransform => (RectTransform) transform;
    }

    public class Image : Graphic
    {
        public float fillAmount = 1;
    }

    public class Text : Graphic
    {
        public string text = "";
        public Font font;
        public TextAnchor alignment;
        /// <summary>
        /// Width is 14 per character here, not measured from the font as in Unity.
        /// </summary>
        public float preferredWidth => text.Length * 14;
    }

    public class CanvasScaler : Component
    {
        public Vector2 referenceResolution;
    }
}

namespace UnityEngine.Events
{
    public class UnityEvent
    {
        public void RemoveAllListeners() { }
    }
}
