// Stand-in for the Cocos2D action library's base classes (CCAction, CCFiniteTimeAction, CCActionInterval) acting on Unity components.
using System;
using System.Runtime.CompilerServices;
using UnityEngine;

[assembly: InternalsVisibleTo("Assembly-CSharp")]

namespace Cocos2D
{
    public class CCAction
    {
        public const int kInvalidTag = -1;

        protected Component m_pTarget;
        protected Component m_pOriginalTarget;
        protected int m_nTag = kInvalidTag;

        public int Tag
        {
            get { return m_nTag; }
            set { m_nTag = value; }
        }

        public virtual bool IsDone
        {
            get { return true; }
        }

        protected internal virtual void StartWithTarget(Component target)
        {
            m_pOriginalTarget = target;
            m_pTarget = target;
        }

        public virtual void Stop()
        {
            m_pTarget = null;
        }

        public virtual void Step(float dt) { }

        public virtual void Update(float time) { }

        internal CCAction Clone()
        {
            return (CCAction)MemberwiseClone();
        }
    }

    public class CCFiniteTimeAction : CCAction
    {
        protected float m_fDuration;

        public float Duration
        {
            get { return m_fDuration; }
            set { m_fDuration = value; }
        }

        public virtual CCFiniteTimeAction Reverse()
        {
            throw new NotSupportedException(GetType().Name + " has no reverse action");
        }
    }

    public class CCActionInterval : CCFiniteTimeAction
    {
        protected float m_elapsed;

        public CCActionInterval() { }

        public CCActionInterval(float duration)
        {
            InitWithDuration(duration);
        }

        protected bool InitWithDuration(float duration)
        {
            m_fDuration = duration > 0f ? duration : 0f;
            m_elapsed = 0f;
            return true;
        }

        public float Elapsed
        {
            get { return m_elapsed; }
        }

        public override bool IsDone
        {
            get { return m_elapsed >= m_fDuration; }
        }

        protected internal override void StartWithTarget(Component target)
        {
            base.StartWithTarget(target);
            m_elapsed = 0f;
        }

        /// <summary>
        /// The first step's dt counts toward elapsed time. Cocos2D's interval actions instead treat
        /// the first step after starting as elapsed 0 and only add dt from the next step on.
        /// </summary>
        public override void Step(float dt)
        {
            m_elapsed += dt;
            float t = m_fDuration > 0f ? m_elapsed / m_fDuration : 1f;
            Update(t < 0f ? 0f : (t > 1f ? 1f : t));
        }
    }
}
