// Stand-in for the Cocos2D action library's CCDelayTime, CCSequence and CCRepeatForever.
using System;
using UnityEngine;

namespace Cocos2D
{
    public class CCDelayTime : CCActionInterval
    {
        public CCDelayTime(float duration) : base(duration) { }

        public override CCFiniteTimeAction Reverse()
        {
            return new CCDelayTime(m_fDuration);
        }
    }

    public class CCSequence : CCActionInterval
    {
        private readonly CCFiniteTimeAction[] m_actions;
        private CCFiniteTimeAction[] m_running;
        private int m_current;
        private bool m_currentStarted;

        public CCSequence(params CCFiniteTimeAction[] actions)
        {
            if (actions == null) throw new ArgumentNullException("actions");
            m_actions = (CCFiniteTimeAction[])actions.Clone();
            float total = 0f;
            foreach (CCFiniteTimeAction action in m_actions)
            {
                if (action == null) throw new ArgumentNullException("actions", "CCSequence given a null action");
                total += action.Duration;
            }
            InitWithDuration(total);
        }

        protected internal override void StartWithTarget(Component target)
        {
            base.StartWithTarget(target);
            m_running = new CCFiniteTimeAction[m_actions.Length];
            for (int i = 0; i < m_actions.Length; i++)
                m_running[i] = (CCFiniteTimeAction)m_actions[i].Clone();
            m_current = 0;
            m_currentStarted = false;
        }

        public override void Update(float time)
        {
            if (m_running == null) return;
            float now = time * m_fDuration;
            float start = 0f;
            for (int i = 0; i < m_current; i++)
                start += m_running[i].Duration;
            while (m_current < m_running.Length)
            {
                CCFiniteTimeAction action = m_running[m_current];
                if (!m_currentStarted)
                {
                    action.StartWithTarget(m_pOriginalTarget);
                    m_currentStarted = true;
                }
                float d = action.Duration;
                float local = d > 0f ? (now - start) / d : 1f;
                if (local >= 1f || time >= 1f)
                {
                    action.Update(1f);
                    action.Stop();
                    start += d;
                    m_current++;
                    m_currentStarted = false;
                    continue;
                }
                // Here m_current only grows, so time that falls back after the sequence has moved
                // on holds the current action at its start; the library's Sequence instead goes
                // back, restarting and updating the earlier action.
                action.Update(local < 0f ? 0f : local);
                break;
            }
        }

        public override void Stop()
        {
            if (m_running != null && m_current < m_running.Length && m_currentStarted)
                m_running[m_current].Stop();
            base.Stop();
        }

        public override CCFiniteTimeAction Reverse()
        {
            CCFiniteTimeAction[] reversed = new CCFiniteTimeAction[m_actions.Length];
            for (int i = 0; i < m_actions.Length; i++)
                reversed[m_actions.Length - 1 - i] = m_actions[i].Reverse();
            return new CCSequence(reversed);
        }
    }

    public class CCRepeatForever : CCActionInterval
    {
        private readonly CCActionInterval m_inner;
        private CCActionInterval m_running;

        public CCRepeatForever(CCActionInterval action)
        {
            if (action == null) throw new ArgumentNullException("action");
            m_inner = action;
        }

        public override bool IsDone
        {
            get { return false; }
        }

        protected internal override void StartWithTarget(Component target)
        {
            base.StartWithTarget(target);
            // The loop runs the action Clone returns, not the one passed in, whereas the library's
            // RepeatForever starts and steps its inner action itself.
            m_running = (CCActionInterval)m_inner.Clone();
            m_running.StartWithTarget(target);
        }

        public override void Step(float dt)
        {
            if (m_running == null) return;
            m_running.Step(dt);
            while (m_running.IsDone)
            {
                float overflow = m_running.Elapsed - m_running.Duration;
                m_running.Stop();
                m_running.StartWithTarget(m_pOriginalTarget);
                if (m_running.Duration <= 0f) break;
                m_running.Step(overflow);
            }
        }

        public override void Stop()
        {
            if (m_running != null) m_running.Stop();
            base.Stop();
        }

        public override CCFiniteTimeAction Reverse()
        {
            return new CCRepeatForever((CCActionInterval)m_inner.Reverse());
        }
    }
}
