// Stand-in for the Cocos2D action library's fade and tint actions, applied to a SpriteRenderer, a UI Graphic or a CanvasGroup.
using UnityEngine;

namespace Cocos2D
{
    // What the fade and tint actions share: the component whose colour they change, and its colour at the start.
    public abstract class CCColorAction : CCActionInterval
    {
        protected Component m_holder;
        protected Color m_from;

        protected CCColorAction(float duration) : base(duration) { }

        protected internal override void StartWithTarget(Component target)
        {
            base.StartWithTarget(target);
            m_holder = CCTargets.ColorHolderOf(target);
            m_from = m_holder != null ? CCTargets.GetColor(m_holder) : Color.white;
        }
    }

    public class CCFadeTo : CCColorAction
    {
        protected float m_toOpacity;
        // FadeIn and FadeOut start from their own opacity, not the target's.
        private readonly float? m_startOpacity;

        /// <summary>
        /// opacity is an alpha from 0 to 1 here; Cocos2D's CCFadeTo takes a byte from 0 to 255.
        /// </summary>
        public CCFadeTo(float duration, float opacity) : base(duration)
        {
            m_toOpacity = opacity;
        }

        protected CCFadeTo(float duration, float from, float to) : this(duration, to)
        {
            m_startOpacity = from;
        }

        public override void Update(float time)
        {
            if (m_holder == null) return;
            float from = m_startOpacity ?? m_from.a;
            CCTargets.SetAlpha(m_holder, from + (m_toOpacity - from) * time);
        }
    }

    public class CCFadeIn : CCFadeTo
    {
        public CCFadeIn(float duration) : base(duration, 0f, 1f) { }

        public override CCFiniteTimeAction Reverse()
        {
            return new CCFadeOut(m_fDuration);
        }
    }

    public class CCFadeOut : CCFadeTo
    {
        public CCFadeOut(float duration) : base(duration, 1f, 0f) { }

        public override CCFiniteTimeAction Reverse()
        {
            return new CCFadeIn(m_fDuration);
        }
    }

    public class CCTintTo : CCColorAction
    {
        private readonly Color m_to;

        /// <summary>
        /// Colour components are floats from 0 to 1 here, not Cocos2D's bytes from 0 to 255.
        /// </summary>
        public CCTintTo(float duration, float red, float green, float blue) : base(duration)
        {
            m_to = new Color(red, green, blue, 1f);
        }

        public override void Update(float time)
        {
            if (m_holder == null) return;
            Color color = CCTargets.GetColor(m_holder);
            color.r = m_from.r + (m_to.r - m_from.r) * time;
            color.g = m_from.g + (m_to.g - m_from.g) * time;
            color.b = m_from.b + (m_to.b - m_from.b) * time;
            CCTargets.SetColor(m_holder, color);
        }
    }

    public class CCTintBy : CCColorAction
    {
        private readonly Color m_delta;

        /// <summary>
        /// deltaAlpha has no counterpart in Cocos2D's CCTintBy, which changes only red, green and
        /// blue.
        /// </summary>
        public CCTintBy(float duration, float deltaRed, float deltaGreen, float deltaBlue, float deltaAlpha) : base(duration)
        {
            m_delta = new Color(deltaRed, deltaGreen, deltaBlue, deltaAlpha);
        }

        public override void Update(float time)
        {
            if (m_holder == null) return;
            CCTargets.SetColor(m_holder, new Color(m_from.r + m_delta.r * time, m_from.g + m_delta.g * time, m_from.b + m_delta.b * time, m_from.a + m_delta.a * time));
        }

        public override CCFiniteTimeAction Reverse()
        {
            return new CCTintBy(m_fDuration, -m_delta.r, -m_delta.g, -m_delta.b, -m_delta.a);
        }
    }
}
