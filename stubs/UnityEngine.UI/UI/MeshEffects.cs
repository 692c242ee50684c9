// Stand-in for Unity's IMeshModifier, BaseMeshEffect, Shadow and Outline: effects that rework a Graphic's vertex stream.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public interface IMeshModifier
    {
        void ModifyMesh(VertexHelper verts);
    }

    public abstract class BaseMeshEffect : UIBehaviour, IMeshModifier
    {
        protected BaseMeshEffect() { }

        protected Graphic graphic { get { return GetComponent<Graphic>(); } }

        public abstract void ModifyMesh(VertexHelper vh);
    }

    public class Shadow : BaseMeshEffect
    {
        protected Shadow() { }

        public Color effectColor { get; set; } = new Color(0f, 0f, 0f, 0.5f);
        /// <summary>
        /// Unlike Unity, which clamps each axis to ±600, this stub keeps any distance.
        /// </summary>
        public Vector2 effectDistance { get; set; } = new Vector2(1f, -1f);
        public bool useGraphicAlpha { get; set; } = true;

        public override void ModifyMesh(VertexHelper vh)
        {
            if (!IsActive()) return;
            List<UIVertex> source = new List<UIVertex>();
            vh.GetUIVertexStream(source);
            List<UIVertex> output = new List<UIVertex>();
            foreach (Vector2 offset in Offsets()) AddCopy(source, output, offset);
            output.AddRange(source);
            vh.Clear();
            vh.AddUIVertexTriangleStream(output);
        }

        protected virtual IEnumerable<Vector2> Offsets()
        {
            yield return effectDistance;
        }

        void AddCopy(List<UIVertex> source, List<UIVertex> output, Vector2 offset)
        {
            Color32 shade = effectColor;
            foreach (UIVertex v in source)
            {
                UIVertex copy = v;
                copy.position = new Vector3(v.position.x + offset.x, v.position.y + offset.y, v.position.z);
                Color32 c = shade;
                if (useGraphicAlpha) c.a = (byte)(c.a * v.color.a / 255);
                copy.color = c;
                output.Add(copy);
            }
        }
    }

    public class Outline : Shadow
    {
        protected Outline() { }

        protected override IEnumerable<Vector2> Offsets()
        {
            Vector2 d = effectDistance;
            yield return new Vector2(d.x, d.y);
            yield return new Vector2(d.x, -d.y);
            yield return new Vector2(-d.x, d.y);
            yield return new Vector2(-d.x, -d.y);
        }
    }
}
