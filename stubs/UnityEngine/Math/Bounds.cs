// Stand-in for Unity's UnityEngine.Bounds: an axis-aligned box given by centre and extents.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity's Bounds, this stub has no ClosestPoint, SqrDistance or IntersectRay, so code
    /// calling them will not compile against it.
    /// </summary>
    public struct Bounds : IEquatable<Bounds>
    {
        Vector3 centre;
        Vector3 half;

        public Bounds(Vector3 center, Vector3 size) { centre = center; half = size * 0.5f; }

        public Vector3 center { get => centre; set => centre = value; }
        public Vector3 size { get => half * 2f; set => half = value * 0.5f; }
        public Vector3 extents { get => half; set => half = value; }
        public Vector3 min { get => centre - half; set => SetMinMax(value, max); }
        public Vector3 max { get => centre + half; set => SetMinMax(min, value); }

        public void SetMinMax(Vector3 min, Vector3 max)
        {
            half = (max - min) * 0.5f;
            centre = min + half;
        }

        public bool Contains(Vector3 point)
        {
            Vector3 lo = min, hi = max;
            return point.x >= lo.x && point.x <= hi.x && point.y >= lo.y && point.y <= hi.y && point.z >= lo.z && point.z <= hi.z;
        }

        public void Encapsulate(Vector3 point) => SetMinMax(Vector3.Min(min, point), Vector3.Max(max, point));
        public void Encapsulate(Bounds bounds)
        {
            Encapsulate(bounds.min);
            Encapsulate(bounds.max);
        }
        public void Expand(float amount) => half += new Vector3(amount, amount, amount) * 0.5f;
        public void Expand(Vector3 amount) => half += amount * 0.5f;

        public bool Intersects(Bounds bounds)
        {
            Vector3 a0 = min, a1 = max, b0 = bounds.min, b1 = bounds.max;
            return a0.x <= b1.x && a1.x >= b0.x && a0.y <= b1.y && a1.y >= b0.y && a0.z <= b1.z && a1.z >= b0.z;
        }


        public static bool operator ==(Bounds a, Bounds b) => a.centre == b.centre && a.half == b.half;
        public static bool operator !=(Bounds a, Bounds b) => !(a == b);

        public bool Equals(Bounds other) => centre.Equals(other.centre) && half.Equals(other.half);
        public override bool Equals(object other) => other is Bounds b && Equals(b);
        public override int GetHashCode() => centre.GetHashCode() ^ (half.GetHashCode() << 2);
        public override string ToString() => "Center: " + centre.ToString() + ", Extents: " + half.ToString();
    }
}
