/*
 * Builds a flat grid mesh from a text map, one unit quad per cell, with each quad's UVs pointing
 * at one tile of a texture atlas. MakeObject computes the tile UV size and adds the renderer and
 * mesh filter on first use, then UpdateDungeon parses the map and rebuilds the mesh. A cell of 1
 * is remembered as the stairs cell and drawn with tile 0 on a boss map and tile 1 otherwise, and
 * every other cell uses tile 0. ShowStairs later rewrites that quad's UVs to tile 1.
 */
using UnityEngine;
using System.Collections.Generic;
using GALTETOR.DataModels;

namespace GALTETOR.Views
{
	public class ObjectUVPanel : MonoBehaviour
	{
		private const float BlockSize = 1f;
		
		public Camera _camera;
		public Material textureMaterial;
		public Texture texture;
		private Vector2 screenSize;
		public Vector2 tipSize;
		private Vector2 uvSize;
		private Mesh mesh;
		
		private float oldDistance;
		
		private bool _boss;
		private Position _stairsPos;
		
		public void MakeObject(string obj_,bool boss = false)
		{
			_boss = boss;
			string obj = obj_ ?? string.Empty;

			// UV size of one tile; e.g. 32-pixel tips on a 128-pixel texture give 0.25, so tile
			// index 1 starts at u = 0.25.
			uvSize.x = tipSize.x / texture.width;
			uvSize.y = tipSize.y / texture.height;
			
			// Components are added only when no MeshRenderer exists yet, and mesh is assigned only
			// here, so MakeObject must run before UpdateDungeon or ShowStairs on this instance.
			if(this.gameObject.GetComponent<MeshRenderer>() == null)
			{
				//描画の準備
				MeshRenderer outPutObjRenderer = this.gameObject.AddComponent<MeshRenderer>();
				outPutObjRenderer.material = textureMaterial;
				textureMaterial.mainTexture = texture;
				mesh = this.gameObject.AddComponent<MeshFilter>().mesh;
				
				mesh.Clear();
			}
			
			UpdateDungeon(obj);
		}
		
		
		private void MakePanel(Vector3 basepos,
		                       List<Vector3> vertices,
		                       List<Vector2> uv,
		                       List<int> triangles,
		                       int xIndex,
		                       int yIndex)
		{
			
			// Each quad adds four vertices in the order bottom-left, top-left, bottom-right,
			// top-right; ChangePanel relies on both that order and the count of four per cell.
			int curVerticesNum = vertices.Count;
			
			vertices.Add(basepos + new Vector3(0,0,0));
			vertices.Add(basepos + new Vector3(0,1f,0));
			vertices.Add(basepos + new Vector3(1f,0,0));
			vertices.Add(basepos + new Vector3(1f,1f,0));
			
			uv.Add(new Vector2(xIndex * uvSize.x, yIndex * uvSize.y));
			uv.Add(new Vector2(xIndex * uvSize.x, yIndex * uvSize.y + uvSize.y));
			uv.Add(new Vector2(xIndex * uvSize.x + uvSize.x, yIndex * uvSize.y));
			uv.Add(new Vector2(xIndex * uvSize.x + uvSize.x, yIndex * uvSize.y + uvSize.y));
			
			// Two triangles, (0,1,2) and (1,3,2), relative to the quad's first vertex, cover the
			// quad.
			triangles.Add(curVerticesNum );
			triangles.Add(curVerticesNum + 1);
			triangles.Add(curVerticesNum + 2);
			triangles.Add(curVerticesNum + 1);
			triangles.Add(curVerticesNum + 3);
			triangles.Add(curVerticesNum + 2);
			
		}
		
		private void ChangePanel(int x, int y, int xIndex,int yIndex)
		{
			if(x <0 || y < 0 || x >=screenSize.x || y >= screenSize.y)
			{
				return;
			}
			Vector2[] uvs = mesh.uv;
			// Quads are created column by column, with all y for each x, so a cell's first vertex
			// is at (x * height + y) * 4; e.g. in a 5 by 3 grid, cell (2,1) starts at (2*3+1)*4 =
			// 28.
			int index = (int)(x*screenSize.y+y)*4;
			uvs[index]   = new Vector2(xIndex * uvSize.x, yIndex * uvSize.y );
			uvs[index+1] = new Vector2(xIndex * uvSize.x, yIndex * uvSize.y + uvSize.y );
			uvs[index+2] = new Vector2(xIndex * uvSize.x + uvSize.x, yIndex * uvSize.y );
			uvs[index+3] = new Vector2(xIndex * uvSize.x + uvSize.x, yIndex * uvSize.y + uvSize.y );
			mesh.uv = uvs;
		}
		
		public void UpdateDungeon(string obj)
		{
			mesh.Clear();
			
			List<Vector3> vertices = new List<Vector3>();
			List<Vector2> uv = new List<Vector2>();
			List<int> triangles = new List<int>();
			
			//横連結ブロック数を取得
			screenSize.x = (obj.IndexOf("\n")-1)/2 + 1;
			//縦連結ブロック数を取得
			screenSize.y = obj.Length-obj.Replace("\n", string.Empty).Length + 1;
			// The map is rows separated by newlines with cells separated by commas; a row "0,1,0"
			// has 5 characters, so the width is (5-1)/2+1 = 3, and the height is the newline count
			// plus one. Removing both separators leaves one digit per cell, top row first.
			obj = obj.Replace(",",string.Empty);
			obj = obj.Replace("\n",string.Empty);
			
			for(var x = 0; x < screenSize.x; x++)
			{
				for(int y = 0; y < screenSize.y; y++)
				{
					// Text rows run top to bottom while y counts upward, so row screenSize.y-y-1
					// is read; with height 3, y = 0 reads the last row. Each cell must be a single
					// digit, because int.Parse throws on anything else.
					string panel = obj.Substring(( x + (int)screenSize.x*((int)screenSize.y-y-1)),1);
					int panelType = int.Parse(panel);
					//左下から一つ一つ描画実施
					if(panelType == 1)
					{
						// If several cells are 1, the last one visited keeps the stairs position.
						_stairsPos = new Position(x,y);
						//１は特別なパターン
						MakePanel(new Vector3(x * BlockSize, y * BlockSize, 0),
						          vertices,
						          uv,
						          triangles,
						          _boss ? 0 : 1,
						          0);						
					}
					else
					{
						MakePanel(new Vector3(x * BlockSize, y * BlockSize, 0),
						          vertices,
						          uv,
						          triangles,
						          0,
						          0);
					}
				}
			}
			
			
			// Vertices are assigned before triangles because Unity checks triangle indices against
			// the current vertex count.
			mesh.vertices = vertices.ToArray();
			mesh.uv = uv.ToArray();
			mesh.triangles = triangles.ToArray();
			
			mesh.RecalculateNormals();
		}
		
		public void ShowStairs()
		{
			// Switches the stairs quad to tile 1, the same tile a non-boss map already draws
			// there.
			ChangePanel(_stairsPos.x,_stairsPos.y, 1, 0);
		}
	}
}
