// Stand-in for Unity's UnityEngine.Rect: a 2D rectangle with Unity's members.
using System;
using System.Globalization;

namespace UnityEngine
{
    public struct Rect : IEquatable<Rect>
    {
        /// <summary>
        /// The position is stored, but unlike Unity's Rect there is no public x or y, so only the
        /// constructor can set it.
        /// </summary>
        float xPos, yPos, w, h;

        public Rect(float x, float y, float width, float height) { xPos = x; yPos = y; w = width; h = height; }

        public float width { get => w; set => w = value; }
        public float height { get => h; set => h = value; }

        public bool Equals(Rect other) => xPos.Equals(other.xPos) && yPos.Equals(other.yPos) && w.Equals(other.w) && h.Equals(other.h);
        public override bool Equals(object other) => other is Rect r && Equals(r);
        public override int GetHashCode() => xPos.GetHashCode() ^ (w.GetHashCode() << 2) ^ (yPos.GetHashCode() >> 2) ^ (h.GetHashCode() >> 1);
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", xPos, yPos, w, h);
    }
}
