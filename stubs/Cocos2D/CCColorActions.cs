// Stand-in for the Cocos2D action library's fade and tint actions, applied to a SpriteRenderer, a UI Graphic or a CanvasGroup.
using UnityEngine;

namespace Cocos2D
{
    public class CCFadeTo : CCActionInterval
    {
        protected Component m_holder;
        protected float m_fromOpacity;
        protected float m_toOpacity;

        /// <summary>
        /// The opacity here is on the 0 to 1 scale of a Unity colour's alpha, where Cocos2D's
        /// CCFadeTo takes a byte opacity from 0 to 255.
        /// </summary>
        public CCFadeTo(float duration, float opacity) : base(duration)
        {
            m_toOpacity = opacity;
        }

        protected internal override void StartWithTarget(Component target)
        {
            base.StartWithTarget(target);
            m_holder = CCTargets.ColorHolderOf(target);
            m_fromOpacity = m_holder != null ? CCTargets.GetAlpha(m_holder) : 1f;
        }

        public override void Update(float time)
        {
            if (m_holder == null) return;
            CCTargets.SetAlpha(m_holder, m_fromOpacity + (m_toOpacity - m_fromOpacity) * time);
        }
    }

    public class CCFadeIn : CCActionInterval
    {
        private Component m_holder;

        public CCFadeIn(float duration) : base(duration)
        {
        }

        protected internal override void StartWithTarget(Component target)
        {
            base.StartWithTarget(target);
            m_holder = CCTargets.ColorHolderOf(target);
        }

        public override void Update(float time)
        {
            if (m_holder == null) return;
            CCTargets.SetAlpha(m_holder, time);
        }

        public override CCFiniteTimeAction Reverse()
        {
            return new CCFadeOut(m_fDuration);
        }
    }

    public class CCFadeOut : CCActionInterval
    {
        private Component m_holder;

        public CCFadeOut(float duration) : base(duration)
        {
        }

        protected internal override void StartWithTarget(Component target)
        {
            base.StartWithTarget(target);
            m_holder = CCTargets.ColorHolderOf(target);
        }

        public override void Update(float time)
        {
            if (m_holder == null) return;
            CCTargets.SetAlpha(m_holder, 1f - time);
        }

        public override CCFiniteTimeAction Reverse()
        {
            return new CCFadeIn(m_fDuration);
        }
    }

    public class CCTintTo : CCActionInterval
    {
        private Component m_holder;
        private Color m_from;
        private readonly Color m_to;

        /// <summary>
        /// The colour parts are read on Unity's 0 to 1 scale here, where Cocos2D's CCTintTo takes
        /// byte values from 0 to 255.
        /// </summary>
        public CCTintTo(float duration, float red, float green, float blue) : base(duration)
        {
            m_to = new Color(red, green, blue, 1f);
        }

        protected internal override void StartWithTarget(Component target)
        {
            base.StartWithTarget(target);
            m_holder = CCTargets.ColorHolderOf(target);
            m_from = m_holder != null ? CCTargets.GetColor(m_holder) : Color.white;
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

    public class CCTintBy : CCActionInterval
    {
        private Component m_holder;
        private Color m_from;
        private readonly float m_deltaR;
        private readonly float m_deltaG;
        private readonly float m_deltaB;
        private readonly float m_deltaA;

        public CCTintBy(float duration, float deltaRed, float deltaGreen, float deltaBlue) : this(duration, deltaRed, deltaGreen, deltaBlue, 0f)
        {
        }

        /// <summary>
        /// The alpha delta exists only in this stub: Cocos2D's CCTintBy changes red, green and blue
        /// alone, with deltas on a 0 to 255 scale.
        /// </summary>
        public CCTintBy(float duration, float deltaRed, float deltaGreen, float deltaBlue, float deltaAlpha) : base(duration)
        {
            m_deltaR = deltaRed;
            m_deltaG = deltaGreen;
            m_deltaB = deltaBlue;
            m_deltaA = deltaAlpha;
        }

        protected internal override void StartWithTarget(Component target)
        {
            base.StartWithTarget(target);
            m_holder = CCTargets.ColorHolderOf(target);
            m_from = m_holder != null ? CCTargets.GetColor(m_holder) : Color.white;
        }

        public override void Update(float time)
        {
            if (m_holder == null) return;
            CCTargets.SetColor(m_holder, new Color(
                m_from.r + m_deltaR * time,
                m_from.g + m_deltaG * time,
                m_from.b + m_deltaB * time,
                m_from.a + m_deltaA * time));
        }

        public override CCFiniteTimeAction Reverse()
        {
            return new CCTintBy(m_fDuration, -m_deltaR, -m_deltaG, -m_deltaB, -m_deltaA);
        }
    }
}
