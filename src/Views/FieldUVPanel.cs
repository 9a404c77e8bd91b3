/*
 * Draws a tile map as one mesh of unit quads, each quad's UVs selecting a tile from a texture
 * atlas. MakeDungeon computes the tile UV size and adds the renderer and filter on first use, then
 * UpdateDungeon parses the text map and rebuilds every quad. ChangePanel later retargets one
 * tile's UVs in place. Its vertex index depends on UpdateDungeon building tiles with x outer, y
 * inner and four vertices per tile.
 */
using UnityEngine;
using GALTETOR.DataModels;
using System.Collections.Generic;

namespace GALTETOR.Views
{
    public class FieldUVPanel : MonoBehaviour {
        private const float BlockSize = 1.0f;
        public Camera _camera;
        public Material textureMaterial;
        public Texture texture;
        public Vector2 tipSize;
        /// <summary>
        /// Tile count times BlockSize; with BlockSize 1 this equals the number of columns.
        /// </summary>
        public float PanelWidth
        {
            get { return screenSize.x * BlockSize; }
        }
        public float PanelHeight
        {
            get { return screenSize.y * BlockSize; }
        }
        
        private Vector2 screenSize; 
        private Vector2 uvSize;
        private Mesh mesh;
        private float oldDistance;
        
        /// <summary>
        /// Must run before UpdateDungeon or ChangePanel, since the mesh field is assigned here;
        /// texture and tipSize need to be set first.
        /// </summary>
        public void MakeDungeon(string map, int theme)
        {
            // For example, tipSize 32 on a 256-pixel texture gives 0.125 per tile.
            uvSize.x = tipSize.x / texture.width;
            uvSize.y = tipSize.y / texture.height;
            
            if (gameObject.GetComponent<MeshRenderer>() == null)
            {
                MeshRenderer renderer = gameObject.AddComponent<MeshRenderer>();
                renderer.material = textureMaterial;
                textureMaterial.mainTexture = texture;

                MeshFilter filter = gameObject.AddComponent<MeshFilter>();
                mesh = filter.mesh;
            }
            UpdateDungeon(map, theme);
        }
        
        private void MakePanel(Vector3 basepos, List<Vector3> vertices, List<Vector2> uv, List<int> triangles, int xIndex, int yIndex)
        {
            int verticesAmount = vertices.Count;
            vertices.Add(basepos + new Vector3(0, 0, 0));
            vertices.Add(basepos + new Vector3(0, 1, 0));
            vertices.Add(basepos + new Vector3(1, 0, 0));
            vertices.Add(basepos + new Vector3(1, 1, 0));

            // The left and bottom UV edges are pulled inward by 0.003 and 0.004, so sampling
            // starts slightly inside the tile; the top and right edges are not inset. ChangePanel
            // uses the same offsets.
            uv.Add(new Vector2(xIndex * uvSize.x + 0.003f, yIndex * uvSize.y + 0.004f));
            uv.Add(new Vector2(xIndex * uvSize.x + 0.003f, yIndex * uvSize.y + uvSize.y));
            uv.Add(new Vector2(xIndex * uvSize.x + uvSize.x, yIndex * uvSize.y + 0.004f));
            uv.Add(new Vector2(xIndex * uvSize.x + uvSize.x, yIndex * uvSize.y + uvSize.y));
            
            triangles.Add(verticesAmount);
            triangles.Add(verticesAmount + 1);
            triangles.Add(verticesAmount + 2);
            triangles.Add(verticesAmount + 1);
            triangles.Add(verticesAmount + 3);
            triangles.Add(verticesAmount + 2);
        }
        
        internal void ChangePanel(int x, int y, int xIndex, int yIndex)
        {
            // Coordinates outside the current map are ignored rather than indexing past the UV
            // array.
            if (x < 0 || y < 0 || x >= screenSize.x || y >= screenSize.y)
            {
                return;
            }
            Vector2[] uvs = mesh.uv;
            // With a map 10 tiles high, tile (2, 3) starts at vertex (2 * 10 + 3) * 4 = 92.
            int vertexIndex = (int)(x * screenSize.y + y) * 4;
            uvs[vertexIndex] = new Vector2(xIndex * uvSize.x + 0.003f, yIndex * uvSize.y + 0.004f);
            uvs[vertexIndex + 1] = new Vector2(xIndex * uvSize.x + 0.003f, yIndex * uvSize.y + uvSize.y);
            uvs[vertexIndex + 2] = new Vector2(xIndex * uvSize.x + uvSize.x, yIndex * uvSize.y + 0.004f);
            uvs[vertexIndex + 3] = new Vector2(xIndex * uvSize.x + uvSize.x, yIndex * uvSize.y + uvSize.y);
            mesh.uv = uvs;
        }
        
        public void UpdateDungeon(string map, int theme)
        {
            mesh.Clear();
            
            List<Vector3> vertices = new List<Vector3>();
            List<Vector2> uv = new List<Vector2>();
            List<int> triangles = new List<int>();
            
            
            // The map is rows separated by "\n", with cells separated by commas and one character
            // each. A first row "1,2,3" has its newline at index 5, giving (5 - 1) / 2 + 1 = 3
            // columns. The height is the newline count plus one.
            screenSize.x = (map.IndexOf("\n") - 1) / 2 + 1;
            screenSize.y = map.Length -
                map.Replace("\n", string.Empty).Length + 1;
            map = map.Replace(",", string.Empty);
            map = map.Replace("\n", string.Empty);
            for (int x = 0; x < screenSize.x; x++)
            {
                for (int y = 0; y < screenSize.y; y++)
                {
                    // y counts up from the bottom, so y 0 reads the last text row. With a 3 by 2
                    // map, x 1 and y 0 read index 1 + 3 * 1 = 4, the second cell of the second
                    // row. The digit picks the atlas column and 7 - theme the atlas row; int.Parse
                    // throws on a non-digit cell.
                    string tip = map.Substring(x + (int) screenSize.x * ((int) screenSize.y - y -
                                                                     1), 1);
                      MakePanel(new Vector3(x * BlockSize, y * BlockSize, 0),
                      vertices, uv, triangles, int.Parse(tip), 7 - theme);
                }
            }
            mesh.vertices = vertices.ToArray();
            mesh.uv = uv.ToArray();
            mesh.triangles = triangles.ToArray();
            mesh.RecalculateNormals();
        }
    }
}
