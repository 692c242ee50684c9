// Stand-in for the Cocos2D action library's movement, scale, resize and bezier actions, applied to a Unity Transform or RectTransform.
using UnityEngine;

namespace Cocos2D
{
    public class CCMoveBy : CCActionInterval
    {
        protected Vector3 m_positionDelta;
        protected Vector3 m_startPosition;
        protected Vector3 m_previousPosition;

        public CCMoveBy(float duration, Vector3 deltaPosition) : base(duration)
        {
            m_positionDelta = deltaPosition;
        }

        protected virtual Vector3 GetPosition(Transform transform)
        {
            return transform.position;
        }

        protected virtual void SetPosition(Transform transform, Vector3 position)
        {
            transform.position = position;
        }

        // How far from the start the action has moved its target at the time.
        protected virtual Vector3 Offset(float time)
        {
            return m_positionDelta * time;
        }

        protected internal override void StartWithTarget(Component target)
        {
            base.StartWithTarget(target);
            Transform transform = CCTargets.TransformOf(target);
            if (transform != null)
            {
                m_startPosition = GetPosition(transform);
                m_previousPosition = m_startPosition;
            }
        }

        public override void Update(float time)
        {
            Transform transform = CCTargets.TransformOf(m_pTarget);
            if (transform == null) return;
            Vector3 current = GetPosition(transform);
            m_startPosition = m_startPosition + (current - m_previousPosition);
            Vector3 next = m_startPosition + Offset(time);
            SetPosition(transform, next);
            m_previousPosition = next;
        }

        public override CCFiniteTimeAction Reverse()
        {
            return new CCMoveBy(m_fDuration, -m_positionDelta);
        }
    }

    public class CCLocalMoveBy : CCMoveBy
    {
        public CCLocalMoveBy(float duration, Vector3 deltaPosition) : base(duration, deltaPosition)
        {
        }

        protected override Vector3 GetPosition(Transform transform)
        {
            return transform.localPosition;
        }

        protected override void SetPosition(Transform transform, Vector3 position)
        {
            transform.localPosition = position;
        }

        public override CCFiniteTimeAction Reverse()
        {
            return new CCLocalMoveBy(m_fDuration, -m_positionDelta);
        }
    }

    public class CCMoveTo : CCMoveBy
    {
        protected Vector3 m_endPosition;
        private readonly bool m_keepZ;

        public CCMoveTo(float duration, Vector3 position) : base(duration, Vector3.zero)
        {
            m_endPosition = position;
        }

        public CCMoveTo(float duration, Vector2 position) : base(duration, Vector3.zero)
        {
            m_endPosition = new Vector3(position.x, position.y, 0f);
            m_keepZ = true;
        }

        protected internal override void StartWithTarget(Component target)
        {
            base.StartWithTarget(target);
            Vector3 end = m_endPosition;
            if (m_keepZ) end.z = m_startPosition.z;
            m_positionDelta = end - m_startPosition;
        }

        public override CCFiniteTimeAction Reverse()
        {
            throw new System.NotSupportedException("CCMoveTo has no reverse action");
        }
    }

    public class CCScaleTo : CCActionInterval
    {
        protected float m_fStartScaleX;
        protected float m_fStartScaleY;
        protected float m_fEndScaleX;
        protected float m_fEndScaleY;

        public CCScaleTo(float duration, float scale) : this(duration, scale, scale)
        {
        }

        public CCScaleTo(float duration, float scaleX, float scaleY) : base(duration)
        {
            m_fEndScaleX = scaleX;
            m_fEndScaleY = scaleY;
        }

        protected internal override void StartWithTarget(Component target)
        {
            base.StartWithTarget(target);
            Transform transform = CCTargets.TransformOf(target);
            if (transform != null)
            {
                Vector3 scale = transform.localScale;
                m_fStartScaleX = scale.x;
                m_fStartScaleY = scale.y;
            }
        }

        public override void Update(float time)
        {
            Transform transform = CCTargets.TransformOf(m_pTarget);
            if (transform == null) return;
            Vector3 scale = transform.localScale;
            scale.x = m_fStartScaleX + (m_fEndScaleX - m_fStartScaleX) * time;
            scale.y = m_fStartScaleY + (m_fEndScaleY - m_fStartScaleY) * time;
            transform.localScale = scale;
        }
    }

    public class CCScaleBy : CCScaleTo
    {
        private readonly float m_fFactorX;
        private readonly float m_fFactorY;

        public CCScaleBy(float duration, float scale) : this(duration, scale, scale)
        {
        }

        public CCScaleBy(float duration, float scaleX, float scaleY) : base(duration, scaleX, scaleY)
        {
            m_fFactorX = scaleX;
            m_fFactorY = scaleY;
        }

        protected internal override void StartWithTarget(Component target)
        {
            base.StartWithTarget(target);
            m_fEndScaleX = m_fStartScaleX * m_fFactorX;
            m_fEndScaleY = m_fStartScaleY * m_fFactorY;
        }

        public override CCFiniteTimeAction Reverse()
        {
            return new CCScaleBy(m_fDuration, 1f / m_fFactorX, 1f / m_fFactorY);
        }
    }

    public class CCResizeTo : CCActionInterval
    {
        private readonly Vector2 m_endSize;
        private Vector2 m_startSize;

        public CCResizeTo(float duration, float width, float height) : base(duration)
        {
            m_endSize = new Vector2(width, height);
        }

        protected internal override void StartWithTarget(Component target)
        {
            base.StartWithTarget(target);
            RectTransform rect = CCTargets.RectTransformOf(target);
            if (rect != null) m_startSize = rect.sizeDelta;
        }

        public override void Update(float time)
        {
            RectTransform rect = CCTargets.RectTransformOf(m_pTarget);
            if (rect == null) return;
            rect.sizeDelta = new Vector2(
                m_startSize.x + (m_endSize.x - m_startSize.x) * time,
                m_startSize.y + (m_endSize.y - m_startSize.y) * time);
        }
    }

    public struct CCBezierConfig
    {
        public Vector2 ControlPoint1;
        public Vector2 ControlPoint2;
        public Vector2 EndPosition;
        public float nPointsLen;
        public float startAngleD;
    }

    public class CCBezierBy : CCMoveBy
    {
        protected CCBezierConfig m_sConfig;

        public CCBezierBy(float duration, CCBezierConfig config) : base(duration, Vector3.zero)
        {
            m_sConfig = config;
        }

        public static float bezierat(float a, float b, float c, float d, float t)
        {
            float u = 1f - t;
            return u * u * u * a + 3f * t * u * u * b + 3f * t * t * u * c + t * t * t * d;
        }

        protected override Vector3 Offset(float time)
        {
            return new Vector3(bezierat(0f, m_sConfig.ControlPoint1.x, m_sConfig.ControlPoint2.x, m_sConfig.EndPosition.x, time),
                bezierat(0f, m_sConfig.ControlPoint1.y, m_sConfig.ControlPoint2.y, m_sConfig.EndPosition.y, time), 0f);
        }

        public override CCFiniteTimeAction Reverse()
        {
            CCBezierConfig reversed = new CCBezierConfig();
            reversed.EndPosition = -m_sConfig.EndPosition;
            reversed.ControlPoint1 = m_sConfig.ControlPoint2 - m_sConfig.EndPosition;
            reversed.ControlPoint2 = m_sConfig.ControlPoint1 - m_sConfig.EndPosition;
            return new CCBezierBy(m_fDuration, reversed);
        }
    }

    public class CCBezierTo : CCBezierBy
    {
        private readonly CCBezierConfig m_sToConfig;

        public CCBezierTo(float duration, CCBezierConfig config) : base(duration, config)
        {
            m_sToConfig = config;
        }

        protected internal override void StartWithTarget(Component target)
        {
            base.StartWithTarget(target);
            Vector2 start = new Vector2(m_startPosition.x, m_startPosition.y);
            m_sConfig.ControlPoint1 = m_sToConfig.ControlPoint1 - start;
            m_sConfig.ControlPoint2 = m_sToConfig.ControlPoint2 - start;
            m_sConfig.EndPosition = m_sToConfig.EndPosition - start;
        }

        public override CCFiniteTimeAction Reverse()
        {
            throw new System.NotSupportedException("CCBezierTo has no reverse action");
        }
    }
}
