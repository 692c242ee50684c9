// Stand-in for TextMesh Pro's TMPro.TMP_TextInfo: the character and line counts of a text component's current text.
namespace TMPro
{
    public class TMP_TextInfo
    {
        public TMP_Text textComponent;
        public int characterCount;
        public int lineCount;

        public TMP_TextInfo() { }
        public TMP_TextInfo(TMP_Text textComponent) { this.textComponent = textComponent; }

        public void Clear()
        {
            characterCount = 0;
            lineCount = 0;
        }
    }
}
