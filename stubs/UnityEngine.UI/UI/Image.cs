// Stand-in for Unity's UnityEngine.UI.Image: holds its sprite, type and fill; draws nothing.
namespace UnityEngine.UI
{
    public class Image : MaskableGraphic
    {
        /// <summary>
        /// Only Simple exists here, while Unity's Image.Type also has Sliced, Tiled and Filled.
        /// </summary>
        public enum Type { Simple = 0 }

        Sprite overrideSpriteValue;
        float fillAmountValue = 1f;

        public Sprite sprite { get; set; }
        public Sprite overrideSprite
        {
            get { return overrideSpriteValue != null ? overrideSpriteValue : sprite; }
            set { overrideSpriteValue = value; }
        }
        public Type type { get; set; }
        public float fillAmount
        {
            get { return fillAmountValue; }
            set { fillAmountValue = Mathf.Clamp01(value); }
        }

        public override void SetNativeSize()
        {
            Sprite s = overrideSprite;
            RectTransform rt = rectTransform;
            if (s == null || rt == null) return;
            float unitsPerPixel = s.pixelsPerUnit > 0 ? 100f / s.pixelsPerUnit : 1f;
            rt.anchorMax = rt.anchorMin;
            rt.sizeDelta = new Vector2(Mathf.Round(s.rect.width * unitsPerPixel), Mathf.Round(s.rect.height * unitsPerPixel));
        }
    }
}
