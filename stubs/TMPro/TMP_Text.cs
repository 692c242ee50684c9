// Stand-in for TextMesh Pro's TMPro.TMP_Text: holds text, colour, font and size; textInfo counts the lines of the text.
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        static readonly Regex RichTextTag = new Regex(@"<(/?[a-zA-Z#][^<>]*)>");

        string textValue = string.Empty;
        readonly TMP_TextInfo info;

        protected TMP_Text() { info = new TMP_TextInfo(); }

        public virtual string text
        {
            get { return textValue; }
            set
            {
                string v = value ?? string.Empty;
                if (v == textValue) return;
                textValue = v;
                havePropertiesChanged = true;
            }
        }

        public float fontSize { get; set; }
        public TMP_FontAsset font { get; set; }
        public virtual Material fontSharedMaterial { get; set; }
        public bool richText { get; set; } = true;
        public bool havePropertiesChanged { get; set; }

        public TMP_TextInfo textInfo
        {
            get
            {
                if (havePropertiesChanged) ForceMeshUpdate();
                return info;
            }
        }

        public void ForceMeshUpdate()
        {
            string shown = richText ? RichTextTag.Replace(textValue, string.Empty) : textValue;
            // Counts only newline-separated lines, with tags stripped; unlike TextMesh Pro, word
            // wrapping never adds lines.
            info.lineCount = shown.Length == 0 ? 0 : shown.Split('\n').Length;
            havePropertiesChanged = false;
        }
    }
}
