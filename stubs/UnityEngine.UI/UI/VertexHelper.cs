// Stand-in for Unity's UnityEngine.UI.VertexHelper: a list of UI vertices and triangle indices.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class VertexHelper : IDisposable
    {
        readonly List<UIVertex> vertices = new List<UIVertex>();
        readonly List<int> indices = new List<int>();

        public int currentVertCount { get { return vertices.Count; } }

        public void Clear()
        {
            vertices.Clear();
            indices.Clear();
        }

        public void PopulateUIVertex(ref UIVertex vertex, int i) { vertex = vertices[i]; }

        public void AddVert(UIVertex v) { vertices.Add(v); }
        public void AddVert(Vector3 position, Color32 color, Vector2 uv0)
        {
            UIVertex v = UIVertex.simpleVert;
            v.position = position;
            v.color = color;
            v.uv0 = uv0;
            vertices.Add(v);
        }

        public void AddTriangle(int idx0, int idx1, int idx2)
        {
            indices.Add(idx0);
            indices.Add(idx1);
            indices.Add(idx2);
        }

        public void AddUIVertexQuad(UIVertex[] verts)
        {
            int start = vertices.Count;
            for (int i = 0; i < 4; i++) vertices.Add(verts[i]);
            AddTriangle(start, start + 1, start + 2);
            AddTriangle(start + 2, start + 3, start);
        }

        public void AddUIVertexStream(List<UIVertex> verts, List<int> indices)
        {
            int start = vertices.Count;
            vertices.AddRange(verts);
            foreach (int i in indices) this.indices.Add(start + i);
        }

        public void AddUIVertexTriangleStream(List<UIVertex> verts)
        {
            int start = vertices.Count;
            vertices.AddRange(verts);
            for (int i = 0; i < verts.Count; i++) indices.Add(start + i);
        }

        public void GetUIVertexStream(List<UIVertex> stream)
        {
            stream.Clear();
            foreach (int i in indices) stream.Add(vertices[i]);
        }

        /// <summary>
        /// Dispose only empties the lists in this stub, while Unity hands its lists back to a
        /// shared pool.
        /// </summary>
        public void Dispose() { Clear(); }
    }
}
