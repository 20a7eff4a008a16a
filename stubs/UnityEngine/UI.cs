// Stand-in for Unity's UI, events and event system: images, texts, sliders, the scrollbar, the
// graphic raycaster, the aspect ratio fitter (as FitInParent), UnityEvent and the pointer click
// handler. Nothing is drawn; the host delivers taps to IPointerClickHandler.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        readonly List<UnityAction> calls = new List<UnityAction>();

        public void AddListener(UnityAction call) => calls.Add(call);

        public void Invoke()
        {
            foreach (UnityAction call in calls.ToArray())
                call();
        }
    }

    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) => calls.Add(call);

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in calls.ToArray())
                call(arg0);
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
    }

    public interface IPointerClickHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Image : MonoBehaviour
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool preserveAspect { get; set; }
        public RectTransform rectTransform => (RectTransform)transform;
        public Texture mainTexture => sprite?.texture;

        /// <summary>Sizes the rect to the sprite's pixel size.</summary>
        public void SetNativeSize()
        {
            if (sprite != null)
                rectTransform.sizeDelta = sprite.rect.size;
        }
    }

    public class Text : MonoBehaviour
    {
        public string text { get; set; } = "";
    }

    public class Slider : MonoBehaviour
    {
        float current;

        public UnityEvent<float> onValueChanged { get; } = new UnityEvent<float>();

        /// <summary>Clamped to 0..1; a change calls onValueChanged.</summary>
        public float value
        {
            get => current;
            set
            {
                value = Mathf.Clamp(value, 0, 1);
                if (value == current) return;
                current = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class Scrollbar : MonoBehaviour
    {
        public float value { get; set; }
    }

    public class GraphicRaycaster : Behaviour
    {
    }

    /// <summary>Fits its rect inside the parent's rect at the aspect ratio, as the FitInParent mode.</summary>
    public class AspectRatioFitter : MonoBehaviour
    {
        float ratio = 1;

        public float aspectRatio
        {
            get => ratio;
            set
            {
                ratio = value;
                Vector2 room = ((RectTransform)transform.parent).sizeDelta;
                float width = room.x, height = width / ratio;
                if (height > room.y)
                {
                    height = room.y;
                    width = height * ratio;
                }
                ((RectTransform)transform).sizeDelta = new Vector2(width, height);
            }
        }
    }
}
