// Stand-in for Unity's UI (Image, RawImage, Text), UnityEvent and the EventSystem's pointer handlers. Nothing is drawn:
// the host's screen shows each graphic's text, sprite, texture and colour.
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
        public RectTransform rectTransform => (RectTransform)transform;
        internal override string Show() => color.a == 1 && color.r + color.g + color.b == 3 ? "" : " color=" + color;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        internal override string Show() => (sprite == null ? "" : " sprite=" + sprite.name) + base.Show();
    }

    public class RawImage : Graphic
    {
        public Texture texture;
        internal override string Show() => (texture == null ? "" : " texture=" + (texture.name ?? texture.width + "x" + texture.height)) + base.Show();
    }

    public class Text : Graphic
    {
        public string text;
        internal override string Show() => " \"" + text + "\"" + base.Show();
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        /// <summary>
        /// Only listeners added at runtime run here; Unity's UnityEvent also calls the persistent
        /// ones set in the inspector.
        /// </summary>
        readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => listeners.Add(call);

        public void Invoke()
        {
            foreach (var call in listeners.ToArray())
                call();
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData { }

    public interface IPointerEnterHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerClickHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerDownHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler { void OnPointerUp(PointerEventData eventData); }
}
