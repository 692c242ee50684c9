// Stand-in for Unity's UnityEngine.UI.VertexHelper: a list of UI vertices.
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class VertexHelper
    {
        readonly List<UIVertex> vertices = new List<UIVertex>();

        public int currentVertCount { get { return vertices.Count; } }

        public void Clear() { vertices.Clear(); }

        public void PopulateUIVertex(ref UIVertex vertex, int i) { vertex = vertices[i]; }

        /// <summary>
        /// Indices are dropped here, while Unity keeps them as triangles.
        /// </summary>
        public void AddUIVertexStream(List<UIVertex> verts, List<int> indices) { vertices.AddRange(verts); }
    }
}
