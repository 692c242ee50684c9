// Stand-in for Unity's UnityEngine.CanvasGroup: alpha and the interactable/raycast switches a group gives its children.
using System;

namespace UnityEngine
{
    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
        public bool ignoreParentGroups { get; set; }

        // Whether the enabled groups from t up leave the switch on: one that turns it off wins; one that ignores its
        // parent groups ends the walk.
        internal static bool allow(Transform t, Func<CanvasGroup, bool> on)
        {
            for (; t != null; t = t.parent)
            {
                bool stop = false;
                foreach (CanvasGroup group in t.GetComponents<CanvasGroup>())
                {
                    if (!group.enabled) continue;
                    if (!on(group)) return false;
                    if (group.ignoreParentGroups) stop = true;
                }
                if (stop) break;
            }
            return true;
        }
    }
}
