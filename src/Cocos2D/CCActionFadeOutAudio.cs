using UnityEngine;

namespace Cocos2D
{
    public class CCActionFadeOutAudio : CCActionInterval
    {
        private float _startVolume;
        private float _endVolume;


        private AudioSource _audioSource;

        public CCActionFadeOutAudio(float duration, float startVolume = 1.0f, float endVolume = 0.0f)
        {
            _startVolume = startVolume;
            _endVolume = endVolume;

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

            AudioPlayer player = m_pTarget as AudioPlayer;
            if (player != null)
            {
                _audioSource = player.getAudioSource();
                _audioSource.volume = _startVolume;
            }
        }

        /// <summary>
        /// Called during each frame to update the action.  Custom actions need to override.
        /// </summary>
        /// <param name="time">Percent (0-1) value of the action.</param>
        public override void Update(float time)
        {
            if (_audioSource != null)
            {
                _audioSource.volume = (_endVolume - _startVolume) * time + _startVolume;
            }
        }

        public override CCFiniteTimeAction Reverse()
        {
            return new CCActionFadeInAudio(m_fDuration, _endVolume, _startVolume);
        }
    }
}
