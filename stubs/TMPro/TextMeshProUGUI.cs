// Stand-in for TextMesh Pro's TMPro.TextMeshProUGUI: the UI text component; holds its state, draws nothing.
namespace TMPro
{
    public class TextMeshProUGUI : TMP_Text { }
}
