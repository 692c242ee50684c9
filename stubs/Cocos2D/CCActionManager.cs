// Stand-in for the Cocos2D action library's CCActionManager: a MonoBehaviour that runs every action on its Unity target each frame.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Cocos2D
{
    public class CCActionManager : MonoBehaviour
    {
        private sealed class Entry
        {
            public CCAction action;
            public Component target;
            public bool paused;
            public bool removed;
        }

        private static CCActionManager instance;
        private readonly List<Entry> entries = new List<Entry>();

        public static CCActionManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<CCActionManager>();
                    if (instance == null)
                    {
                        GameObject go = new GameObject("CCActionManager");
                        instance = go.AddComponent<CCActionManager>();
                    }
                }
                return instance;
            }
        }

        private void Awake()
        {
            if (instance == null) instance = this;
            if (transform.parent == null) DontDestroyOnLoad(gameObject);
        }

        private void OnDestroy()
        {
            if (instance == this) instance = null;
        }

        private void Update()
        {
            float dt = Time.deltaTime;
            Entry[] running = entries.ToArray();
            foreach (Entry entry in running)
            {
                if (entry.removed || entry.paused) continue;
                if (entry.target == null)
                {
                    Remove(entry);
                    continue;
                }
                entry.action.Step(dt);
                if (!entry.removed && entry.action.IsDone)
                    Remove(entry);
            }
        }

        public void AddAction(CCAction action, Component target)
        {
            AddAction(action, target, false);
        }

        public void AddAction(CCAction action, Component target, bool paused)
        {
            if (action == null) throw new ArgumentNullException("action");
            // A null target is ignored without error in this stub, where Cocos2D's CCActionManager
            // asserts that the target is not null.
            if (target == null) return;
            // Adding an action that is already running removes and stops it here, then starts it
            // again; Cocos2D's CCActionManager instead asserts that the action was not added
            // already.
            foreach (Entry existing in entries.ToArray())
                if (ReferenceEquals(existing.action, action)) Remove(existing);
            Entry entry = new Entry { action = action, target = target, paused = paused };
            entries.Add(entry);
            action.StartWithTarget(target);
        }

        public void RemoveAction(CCAction action)
        {
            if (action == null) return;
            foreach (Entry entry in entries.ToArray())
                if (ReferenceEquals(entry.action, action)) Remove(entry);
        }

        public void RemoveActionByTag(int tag, Component target)
        {
            foreach (Entry entry in entries)
            {
                if (ReferenceEquals(entry.target, target) && entry.action.Tag == tag)
                {
                    Remove(entry);
                    return;
                }
            }
        }

        public void RemoveAllActionsFromTarget(Component target)
        {
            foreach (Entry entry in entries.ToArray())
                if (ReferenceEquals(entry.target, target)) Remove(entry);
        }

        public void reset()
        {
            foreach (Entry entry in entries.ToArray())
                Remove(entry);
        }

        public int NumberOfRunningActionsInTarget(Component target)
        {
            int count = 0;
            foreach (Entry entry in entries)
                if (ReferenceEquals(entry.target, target)) count++;
            return count;
        }

        private void Remove(Entry entry)
        {
            if (entry.removed) return;
            entry.removed = true;
            entries.Remove(entry);
            entry.action.Stop();
        }
    }
}
