/*
 * Draws one tile from a single-row trap atlas as a unit quad. MakeTrap sets a tile's UV size from
 * tipSize and the texture and adds the renderer and mesh on first use. UpdatePanel then rebuilds
 * the quad for the requested tile through MakePanel.
 */
using UnityEngine;

namespace GALTETOR.Views
{
	public class DungeonTrapUvPanel : MonoBehaviour
	{
		private const float BlockSize = 100f;

		public Camera _camera;

		public Material textureMaterial;

		public Texture texture;

		public Vector2 screenSize;

		public Vector2 tipSize;

		private Vector2 uvSize;

		private Mesh mesh;

		private float oldDistance;

		public void MakeTrap(int number)
		{
			// Fraction of the texture one tile spans; a 64-pixel tile on a 512-pixel-wide texture
			// gives 0.125.
			uvSize.x = tipSize.x / texture.width;
			uvSize.y = tipSize.y / texture.height;
			if (base.gameObject.GetComponent<MeshRenderer>() == null)
			{
				MeshRenderer meshRenderer = base.gameObject.AddComponent<MeshRenderer>();
				meshRenderer.material = textureMaterial;
				textureMaterial.mainTexture = texture;
				// UpdatePanel uses this mesh, so MakeTrap must have taken this branch before
				// UpdatePanel is called.
				mesh = base.gameObject.AddComponent<MeshFilter>().mesh;
				mesh.Clear();
			}
			UpdatePanel(number);
		}

		private void MakePanel(Vector3 basepos, System.Collections.Generic.List<Vector3> vertices, System.Collections.Generic.List<Vector2> uv, System.Collections.Generic.List<int> triangles, int xIndex, int yIndex)
		{
			int count = vertices.Count;
			vertices.Add(basepos + new Vector3(0f, 0f, 0f));
			vertices.Add(basepos + new Vector3(0f, 1f, 0f));
			vertices.Add(basepos + new Vector3(1f, 0f, 0f));
			vertices.Add(basepos + new Vector3(1f, 1f, 0f));
			uv.Add(new Vector2(xIndex * uvSize.x, yIndex * uvSize.y));
			uv.Add(new Vector2(xIndex * uvSize.x, yIndex * uvSize.y + uvSize.y));
			uv.Add(new Vector2(xIndex * uvSize.x + uvSize.x, yIndex * uvSize.y));
			uv.Add(new Vector2(xIndex * uvSize.x + uvSize.x, yIndex * uvSize.y + uvSize.y));
			// Indices are offset by the vertex count before the quad, giving triangles (0,1,2) and
			// (1,3,2).
			triangles.Add(count);
			triangles.Add(count + 1);
			triangles.Add(count + 2);
			triangles.Add(count + 1);
			triangles.Add(count + 3);
			triangles.Add(count + 2);
		}

		public void UpdatePanel(int number)
		{
			mesh.Clear();
			System.Collections.Generic.List<Vector3> vertices = new System.Collections.Generic.List<Vector3>();
			System.Collections.Generic.List<Vector2> uv = new System.Collections.Generic.List<Vector2>();
			System.Collections.Generic.List<int> triangles = new System.Collections.Generic.List<int>();
			// The number is used directly as the column in row 0; number 3 maps u from 3 to 4 tile
			// widths.
			MakePanel(Vector3.zero, vertices, uv, triangles, number, 0);
			mesh.vertices = vertices.ToArray();
			mesh.uv = uv.ToArray();
			mesh.triangles = triangles.ToArray();
			mesh.RecalculateNormals();
		}
	}
}
