// Stand-in for TextMeshPro (TMPro): the text labels and input fields, as state, with the input's end-edit event.
namespace TMPro
{
    public class TMP_Text : UnityEngine.UI.Graphic
    {
        public string text = string.Empty;

        public float alpha
        {
            get { return color.a; }
            set { color = new UnityEngine.Color(color.r, color.g, color.b, value); }
        }
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TMP_InputField : UnityEngine.UI.Selectable
    {
        public string text = string.Empty;
        public SubmitEvent onEndEdit = new SubmitEvent();

        public class SubmitEvent : UnityEngine.Events.UnityEvent<string> { }
    }
}
