using UnityEngine;

namespace Cocos2D
{
    public class CCActionFadeOutCanvasGroup : CCActionInterval
    {
        private float _startAlpha;
        private float _endAlpha;

        private CanvasGroup canvas;

        public CCActionFadeOutCanvasGroup(float duration, float startAlpha = 1.0f, float endAlpha = 0.0f)
        {
            _startAlpha = startAlpha;
            _endAlpha = endAlpha;

            InitWithDuration(duration);
        }

        /// <summary>
        /// Prepares the action to run.  If you're creating custom
        /// action logic, you need to override this function.
        /// </summary>
        /// <param name="pTarget">The object to be acted upon</param>
        protected internal override void StartWithTarget(Component pTarget)
        {
            base.StartWithTarget(pTarget);

            canvas = (CanvasGroup)m_pTarget;
            if (canvas != null)
            {
                canvas.alpha = _startAlpha;
            }
        }

        /// <summary>
        /// Called during each frame to update the action.  Custom actions need to override.
        /// </summary>
        /// <param name="time">Percent (0-1) value of the action.</param>
        public override void Update(float time)
        {
            if (canvas != null)
            {
                canvas.alpha = (_endAlpha - _startAlpha) * time + _startAlpha;
            }
        }

        public override CCFiniteTimeAction Reverse()
        {
            return new CCActionFadeInCanvasGroup(m_fDuration, _endAlpha, _startAlpha);
        }
    }
}
