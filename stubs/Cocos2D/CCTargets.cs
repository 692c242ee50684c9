// Stand-in for the Cocos2D action library's access to its Unity targets: the transform and the colour or alpha.
using UnityEngine;
using UnityEngine.UI;

namespace Cocos2D
{
    internal static class CCTargets
    {
        public static Transform TransformOf(Component target)
        {
            if (target == null) return null;
            Transform transform = target as Transform;
            return transform != null ? transform : target.transform;
        }

        public static RectTransform RectTransformOf(Component target)
        {
            if (target == null) return null;
            RectTransform rect = target as RectTransform;
            return rect != null ? rect : target.transform as RectTransform;
        }

        public static Component ColorHolderOf(Component target)
        {
            if (target == null) return null;
            if (target is SpriteRenderer || target is Graphic || target is CanvasGroup) return target;
            Component found = target.GetComponent<SpriteRenderer>();
            if (found != null) return found;
            found = target.GetComponent<Graphic>();
            if (found != null) return found;
            found = target.GetComponent<CanvasGroup>();
            return found;
        }

        public static Color GetColor(Component holder)
        {
            SpriteRenderer sprite = holder as SpriteRenderer;
            if (sprite != null) return sprite.color;
            Graphic graphic = holder as Graphic;
            if (graphic != null) return graphic.color;
            CanvasGroup group = holder as CanvasGroup;
            if (group != null) return new Color(1f, 1f, 1f, group.alpha);
            return Color.white;
        }

        public static void SetColor(Component holder, Color color)
        {
            SpriteRenderer sprite = holder as SpriteRenderer;
            if (sprite != null) { sprite.color = color; return; }
            Graphic graphic = holder as Graphic;
            if (graphic != null) { graphic.color = color; return; }
            CanvasGroup group = holder as CanvasGroup;
            if (group != null) group.alpha = color.a;
        }

        public static void SetAlpha(Component holder, float alpha)
        {
            CanvasGroup group = holder as CanvasGroup;
            if (group != null) { group.alpha = alpha; return; }
            if (holder == null) return;
            Color color = GetColor(holder);
            color.a = alpha;
            SetColor(holder, color);
        }
    }
}
