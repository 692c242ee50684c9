// Stand-in for TextMesh Pro's TMPro.TMP_TextInfo: the line count of a text component's current text.
namespace TMPro
{
    public class TMP_TextInfo
    {
        public int lineCount;
    }
}
