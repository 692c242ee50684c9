/*
 * Replaces the four-vertex rectangle of a Simple Image with the sprite's own polygon mesh, so
 * transparent areas outside the sprite's outline produce no geometry. Sprite vertices are mapped
 * from sprite space into the quad's rectangle and keep the sprite's UVs and triangle indices.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace UnityEngine.UI
{
	[AddComponentMenu("UI/Effects/PolygonImage", 16)]
	[RequireComponent(typeof(Image))]
	public class PolygonImage : BaseMeshEffect
	{
		protected PolygonImage()
		{
		}
		
		public override void ModifyMesh(VertexHelper vh)
		{
			
			Image image = this.GetComponent<Image>();
			if (image == null || image.sprite == null)
				return;
			
			if (image.type != Image.Type.Simple)
				return;
			
			Sprite sprite = image.overrideSprite;
			// Six indices means two triangles, which is just the plain quad, so there is nothing
			// to replace.
			if (sprite == null || sprite.triangles.Length == 6) // it is quad image
				return;
			
			if (vh.currentVertCount !=  4)
				return;			
			
			// Vertices 0 and 2 are read as opposite corners of the quad and give the min and max
			// of the target rectangle.
			UIVertex temp = new UIVertex();
			vh.PopulateUIVertex(ref temp, 0);
			Vector2 min = temp.position;
			vh.PopulateUIVertex(ref temp, 2);
			Vector2 max = temp.position;
			
			int vertexCount = sprite.vertices.Length;
			List<UIVertex> stream = new List<UIVertex>(vertexCount);
			
			Vector2 spriteCenter = sprite.bounds.center;
			// Reciprocal sizes scale sprite-space offsets to 0–1; a vertex at the bounds center
			// maps to 0.5, one at center plus half the width maps to 1.
			Vector2 pivot = new Vector2(1.0f / sprite.bounds.size.x,  1.0f / sprite.bounds.size.y);
			for (int i = 0; i < vertexCount; ++i)
			{
				temp = new UIVertex();
				float x = (sprite.vertices[i].x - spriteCenter.x) * pivot.x + 0.5f;
				float y = (sprite.vertices[i].y - spriteCenter.y) * pivot.y + 0.5f;
				temp.position = new Vector2(Mathf.Lerp(min.x, max.x, x), Mathf.Lerp(min.y, max.y, y));
				temp.color = image.color;
				temp.uv0 = sprite.uv[i];
				stream.Add(temp);
			}
			
			int indexCount = sprite.triangles.Length;
			List<int> triangles = new List<int>(indexCount);
			for (int i = 0; i < indexCount; ++i)
				triangles.Add(sprite.triangles[i]);
			
			
			// Clearing first discards the quad so only the polygon vertices and triangles remain.
			vh.Clear();
			vh.AddUIVertexStream(stream, triangles);
		}
	}
	
}
