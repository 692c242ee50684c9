/*
 * Internal fade-out image action whose default start and end alphas are 0 and 1.
 */
namespace Cocos2D
{
    class CCActionFadeInImage : CCActionFadeOutImage
    {
        public CCActionFadeInImage(float duration, float startAlpha = 0.0f, float endAlpha = 1.0f) : base(duration, startAlpha, endAlpha)
        {
        }
    }
}
