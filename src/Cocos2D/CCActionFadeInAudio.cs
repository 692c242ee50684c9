/*
 * Fade-out audio action whose default start and end volumes are 0 and 1.
 */
namespace Cocos2D
{
    public class CCActionFadeInAudio : CCActionFadeOutAudio
    {
        public CCActionFadeInAudio(float duration, float startVolume = 0.0f, float endVolume = 1.0f) : base(duration, startVolume, endVolume)
        {
        }
    }
}
