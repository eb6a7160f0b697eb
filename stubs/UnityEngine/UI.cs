// Part of the stand-in for the Unity engine (a plain replacement, nothing drawn or heard):
// UnityEngine.UI. The components hold the values the game sets and reads; nothing is laid out or
// drawn.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public partial class Graphic : UIBehaviour
    {
        static Material defaultMaterial;
        Material assignedMaterial;

        public Color color { get; set; } = Color.white;
        // As in Unity, a graphic without a material of its own reports the shared default one.
        public virtual Material material
        {
            get => assignedMaterial != null ? assignedMaterial : defaultMaterial ??= new Material { name = "Default UI Material" };
            set => assignedMaterial = value;
        }
        public RectTransform rectTransform => transform as RectTransform;
        public Canvas canvas => GetComponentInParent<Canvas>();
    }

    public partial class Text : Graphic
    {
        public string text { get; set; } = "";
    }

    public partial class Image : Graphic
    {
        public enum Type { Simple, Tiled }

        public Sprite sprite { get; set; }
        public Type type { get; set; }
        public float fillAmount { get => fill; set => fill = Mathf.Clamp01(value); }
        float fill = 1f;

        public void SetNativeSize()
        {
            if (sprite != null) rectTransform.sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height);
        }
    }

    public partial class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;
    }

    public partial class Button : Selectable
    {
        public partial class ButtonClickedEvent : UnityEvent { }
        // Not copied by Instantiate: a copy gets its own event, without the listeners added at run time.
        [field: System.NonSerialized]
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }

    // As in Unity, the value is kept inside [minValue, maxValue].
    public partial class Slider : Selectable
    {
        float current, min, max = 1f;
        public float minValue { get => min; set { min = value; this.value = current; } }
        public float maxValue { get => max; set { max = value; this.value = current; } }
        public float value { get => current; set => current = Mathf.Clamp(value, min, max); }
    }

    public partial class InputField : Selectable
    {
        public string text { get; set; } = "";
    }

    public partial class ScrollRect : UIBehaviour
    {
        public bool vertical { get; set; } = true;
    }

    public partial class GridLayoutGroup : UIBehaviour
    {
        public Vector2 cellSize { get; set; } = new Vector2(100, 100);
        public Vector2 spacing { get; set; }
        public int constraintCount { get; set; } = 2;
    }

    public partial class Outline : UIBehaviour
    {
        public Color effectColor { get; set; } = new Color(0, 0, 0, 0.5f);
    }
}
