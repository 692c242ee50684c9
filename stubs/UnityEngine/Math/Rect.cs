// Stand-in for Unity's UnityEngine.Rect: a 2D rectangle with Unity's members.
using System;
using System.Globalization;

namespace UnityEngine
{
    public struct Rect : IEquatable<Rect>
    {
        float xPos, yPos, w, h;

        public Rect(float x, float y, float width, float height) { xPos = x; yPos = y; w = width; h = height; }
        public Rect(Vector2 position, Vector2 size) : this(position.x, position.y, size.x, size.y) { }
        public Rect(Rect source) : this(source.xPos, source.yPos, source.w, source.h) { }

        public static Rect zero => new Rect(0f, 0f, 0f, 0f);

        public float x { get => xPos; set => xPos = value; }
        public float y { get => yPos; set => yPos = value; }
        public float width { get => w; set => w = value; }
        public float height { get => h; set => h = value; }

        public Vector2 position { get => new Vector2(xPos, yPos); set { xPos = value.x; yPos = value.y; } }
        public Vector2 size { get => new Vector2(w, h); set { w = value.x; h = value.y; } }
        public Vector2 center { get => new Vector2(xPos + w / 2f, yPos + h / 2f); set { xPos = value.x - w / 2f; yPos = value.y - h / 2f; } }
        public Vector2 min { get => new Vector2(xMin, yMin); set { xMin = value.x; yMin = value.y; } }
        public Vector2 max { get => new Vector2(xMax, yMax); set { xMax = value.x; yMax = value.y; } }

        /// <summary>
        /// In Unity, xMin is x and xMax is x + width, but here they are the smaller and larger
        /// edge. Rect(10, 0, -4, 1) gives xMin 6 and xMax 10 here but 10 and 6 in Unity, so
        /// Contains accepts points of a negative-width rect that Unity rejects.
        /// </summary>
        public float xMin { get => Math.Min(xPos, xPos + w); set { float old = xMax; xPos = value; w = old - xPos; } }
        public float yMin { get => Math.Min(yPos, yPos + h); set { float old = yMax; yPos = value; h = old - yPos; } }
        public float xMax { get => Math.Max(xPos, xPos + w); set => w = value - xPos; }
        public float yMax { get => Math.Max(yPos, yPos + h); set => h = value - yPos; }

        public void Set(float x, float y, float width, float height) { xPos = x; yPos = y; w = width; h = height; }

        public bool Contains(Vector2 point) => point.x >= xMin && point.x < xMax && point.y >= yMin && point.y < yMax;
        public bool Contains(Vector3 point) => Contains((Vector2)point);

        public static bool operator ==(Rect a, Rect b) => a.xPos == b.xPos && a.yPos == b.yPos && a.w == b.w && a.h == b.h;
        public static bool operator !=(Rect a, Rect b) => !(a == b);

        public bool Equals(Rect other) => xPos.Equals(other.xPos) && yPos.Equals(other.yPos) && w.Equals(other.w) && h.Equals(other.h);
        public override bool Equals(object other) => other is Rect r && Equals(r);
        public override int GetHashCode() => xPos.GetHashCode() ^ (w.GetHashCode() << 2) ^ (yPos.GetHashCode() >> 2) ^ (h.GetHashCode() >> 1);
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", xPos, yPos, w, h);
    }
}
