// Stand-in for Unity's UnityEngine.UI.Text: holds its string; draws nothing.
namespace UnityEngine.UI
{
    public class Text : MaskableGraphic
    {
        string textValue = string.Empty;

        protected Text() { }

        public virtual string text
        {
            get { return textValue; }
            set { textValue = value ?? string.Empty; }
        }
    }
}
