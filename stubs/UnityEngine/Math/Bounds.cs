// Stand-in for Unity's UnityEngine.Bounds: an axis-aligned box given by centre and extents.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Only centre and size are kept here, while Unity's Bounds also has extents, min, max and
    /// Contains.
    /// </summary>
    public struct Bounds : IEquatable<Bounds>
    {
        Vector3 centre;
        Vector3 half;

        public Bounds(Vector3 center, Vector3 size) { centre = center; half = size * 0.5f; }

        public Vector3 center { get => centre; set => centre = value; }
        public Vector3 size { get => half * 2f; set => half = value * 0.5f; }

        public bool Equals(Bounds other) => centre.Equals(other.centre) && half.Equals(other.half);
        public override bool Equals(object other) => other is Bounds b && Equals(b);
        public override int GetHashCode() => centre.GetHashCode() ^ (half.GetHashCode() << 2);
        public override string ToString() => "Center: " + centre.ToString() + ", Extents: " + half.ToString();
    }
}
