// Stand-in for Unity's BaseMeshEffect, Shadow and Outline: effects on a Graphic's mesh, which the stand-in never builds.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class BaseMeshEffect : UIBehaviour
    {
        protected BaseMeshEffect() { }

        public virtual void ModifyMesh(VertexHelper vh) { }
    }

    public class Shadow : BaseMeshEffect
    {
        public Color effectColor { get; set; }
        public Vector2 effectDistance { get; set; }
    }

    public class Outline : Shadow { }
}
