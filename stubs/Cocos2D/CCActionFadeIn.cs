// Stand-in for the fade-in counterparts of the game's CCActionFadeOut* actions: a CanvasGroup's alpha, a UI graphic's alpha, an AudioSource's volume.
using UnityEngine;
using UnityEngine.UI;

namespace Cocos2D
{
    public class CCActionFadeInCanvasGroup : CCActionInterval
    {
        private readonly float _startAlpha;
        private readonly float _endAlpha;
        private CanvasGroup canvas;

        public CCActionFadeInCanvasGroup(float duration, float startAlpha = 0.0f, float endAlpha = 1.0f)
        {
            _startAlpha = startAlpha;
            _endAlpha = endAlpha;
            InitWithDuration(duration);
        }

        protected internal override void StartWithTarget(Component pTarget)
        {
            base.StartWithTarget(pTarget);
            canvas = m_pTarget as CanvasGroup;
            if (canvas == null && m_pTarget != null) canvas = m_pTarget.GetComponent<CanvasGroup>();
            if (canvas != null) canvas.alpha = _startAlpha;
        }

        public override void Update(float time)
        {
            if (canvas != null) canvas.alpha = (_endAlpha - _startAlpha) * time + _startAlpha;
        }

        public override CCFiniteTimeAction Reverse()
        {
            return new CCActionFadeInCanvasGroup(m_fDuration, _endAlpha, _startAlpha);
        }
    }

    public class CCActionFadeInImage : CCActionInterval
    {
        private readonly float _startAlpha;
        private readonly float _endAlpha;
        private Graphic image;

        public CCActionFadeInImage(float duration, float startAlpha = 0.0f, float endAlpha = 1.0f)
        {
            _startAlpha = startAlpha;
            _endAlpha = endAlpha;
            InitWithDuration(duration);
        }

        protected internal override void StartWithTarget(Component pTarget)
        {
            base.StartWithTarget(pTarget);
            image = m_pTarget as Graphic;
            if (image == null && m_pTarget != null) image = m_pTarget.GetComponent<Graphic>();
            SetAlpha(_startAlpha);
        }

        public override void Update(float time)
        {
            SetAlpha((_endAlpha - _startAlpha) * time + _startAlpha);
        }

        private void SetAlpha(float alpha)
        {
            if (image == null) return;
            Color color = image.color;
            color.a = alpha;
            image.color = color;
        }

        public override CCFiniteTimeAction Reverse()
        {
            return new CCActionFadeInImage(m_fDuration, _endAlpha, _startAlpha);
        }
    }

    public class CCActionFadeInAudio : CCActionInterval
    {
        private readonly float _startVolume;
        private readonly float _endVolume;
        private AudioSource _audioSource;

        public CCActionFadeInAudio(float duration, float startVolume = 0.0f, float endVolume = 1.0f)
        {
            _startVolume = startVolume;
            _endVolume = endVolume;
            InitWithDuration(duration);
        }

        protected internal override void StartWithTarget(Component pTarget)
        {
            base.StartWithTarget(pTarget);
            _audioSource = CCTargets.AudioSourceOf(m_pTarget);
            if (_audioSource != null) _audioSource.volume = _startVolume;
        }

        public override void Update(float time)
        {
            if (_audioSource != null) _audioSource.volume = (_endVolume - _startVolume) * time + _startVolume;
        }

        public override CCFiniteTimeAction Reverse()
        {
            return new CCActionFadeInAudio(m_fDuration, _endVolume, _startVolume);
        }
    }
}
