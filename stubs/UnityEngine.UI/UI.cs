// Stand-in for Unity's UI (UnityEngine.UI): the state of images, buttons, sliders, toggles, scroll
// views and layout groups. Nothing is drawn; layout rebuilds do nothing.
using System;

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
        public Material material;
        public RectTransform rectTransform { get { return (RectTransform)transform; } }
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1f;
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable { }

    public class Toggle : Selectable
    {
        public bool isOn;
    }

    public class Slider : Selectable
    {
        public bool wholeNumbers;
        float minField;
        float maxField = 1f;
        float valueField;

        public float minValue { get { return minField; } set { minField = value; this.value = valueField; } }
        public float maxValue { get { return maxField; } set { maxField = value; this.value = valueField; } }

        public float value
        {
            get { return valueField; }
            set
            {
                float v = Mathf.Clamp(value, minField, maxField);
                valueField = wholeNumbers ? (float)Math.Round(v) : v;
            }
        }
    }

    public class Scrollbar : Selectable
    {
        public float value;
    }

    public class ScrollRect : MonoBehaviour
    {
        public Scrollbar verticalScrollbar;
    }

    public class GridLayoutGroup : MonoBehaviour
    {
        public RectOffset padding = new RectOffset();
        public Vector2 spacing;
        public int constraintCount;
    }

    public class CanvasScaler : MonoBehaviour
    {
        public Vector2 referenceResolution = new Vector2(800f, 600f);
    }

    public static class LayoutRebuilder
    {
        /// <summary>
        /// Does nothing in this stub, so layout group sizes and positions are never recalculated;
        /// in Unity it rebuilds the given RectTransform's layout immediately.
        /// </summary>
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
    }
}
