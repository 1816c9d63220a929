// Stand-in for Unity's UI package (UnityEngine.UI, UnityEngine.Events, UnityEngine.EventSystems) and
// for TextMeshPro (TMPro): images, buttons, texts, events and the scroll view, as data and logic with
// no drawing. The host delivers clicks and drags.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        UnityAction calls;

        public void AddListener(UnityAction call) { calls += call; }

        public void Invoke() { calls?.Invoke(); }
    }

    public class UnityEvent<T0>
    {
        UnityAction<T0> calls;

        public void AddListener(UnityAction<T0> call) { calls += call; }

        public void Invoke(T0 arg0) { calls?.Invoke(arg0); }
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
        /// <summary>
        /// The pointer's screen position in pixels.
        /// </summary>
        public Vector2 position;
    }
}

namespace UnityEngine.UI
{
    public class Image : MonoBehaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class Text : MonoBehaviour
    {
        public string text;
    }

    public class Button : MonoBehaviour
    {
        public UnityEvent onClick = new UnityEvent();
    }

    /// <summary>
    /// The content, a child of the viewport, follows the pointer during a drag, and afterwards
    /// glides on by its velocity, which decelerates and stops below 1.
    /// </summary>
    public class ScrollRect : MonoBehaviour
    {
        public RectTransform content;
        public RectTransform viewport;
        public Vector2 velocity;
        public float decelerationRate = 0.135f;
        protected Vector2 m_ContentStartPosition;
        Vector2 pointerStartPosition;
        Vector2 previousPosition;
        bool dragging;

        /// <summary>
        /// (viewport's left - content's left) / (content width - viewport width): moving the
        /// content right lowers it.
        /// </summary>
        public float horizontalNormalizedPosition
        {
            get { return -content.anchoredPosition.x / (content.sizeDelta.x - viewport.sizeDelta.x); }
            set { content.anchoredPosition = new Vector2(-value * (content.sizeDelta.x - viewport.sizeDelta.x), content.anchoredPosition.y); }
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            dragging = true;
            pointerStartPosition = eventData.position;
            m_ContentStartPosition = content.anchoredPosition;
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            content.anchoredPosition = m_ContentStartPosition + (eventData.position - pointerStartPosition);
        }

        public virtual void OnEndDrag(PointerEventData eventData) { dragging = false; }

        protected virtual void LateUpdate()
        {
            float deltaTime = Time.deltaTime;
            if (dragging)
            {
                velocity = Vector2.Lerp(velocity, (content.anchoredPosition - previousPosition) / deltaTime, deltaTime * 10);
            }
            else
            {
                velocity *= (float)System.Math.Pow(decelerationRate, deltaTime);
                if (velocity.magnitude < 1)
                {
                    velocity = Vector2.zero;
                }
                content.anchoredPosition += velocity * deltaTime;
            }
            previousPosition = content.anchoredPosition;
        }
    }
}

namespace TMPro
{
    public class TMP_Text : UnityEngine.MonoBehaviour
    {
        public string text;
        public UnityEngine.Color color = UnityEngine.Color.white;
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TextMeshPro : TMP_Text { }
}
