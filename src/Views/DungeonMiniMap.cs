/*
 * Builds and updates a grid minimap as a single mesh with one quad per map cell, and changes how a
 * cell looks only by rewriting its UVs into a tile atlas texture. MakeMiniMap must run first: it
 * parses the map and object strings into per-cell grids, builds the mesh and keeps a UV array that
 * every later redraw edits. Reveal state lives in _passModel, and ApplyPlayerPosition, Reset and
 * ReleaseAll open cells, flood-filling rooms through Search and Check. Monster, item and stairs
 * markers are layered on through ChangePanel, which picks a cell's final tile from those grids and
 * pushes the UVs to the mesh. StateControl cycles the map between normal, enlarged and hidden.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GALTETOR.DataModels;

namespace GALTETOR.Views {
    /// <summary>
    /// Atlas tiles are addressed by column in the bottom row: the code draws hidden cells with 0,
    /// opened cells with 1, the player with 2, monsters with 3, stairs with 4 and items with 5.
    /// </summary>
    public class DungeonMiniMap : MonoBehaviour {

        // | 定数／Constant
        const float BlockSize = 1f;

        // | 公開変数／Public variable

        public Camera _camera;
        public Material textureMaterial;
        public Texture texture;
        /// <summary>
        /// Size of one atlas tile in texture pixels; MakeMiniMap divides it by the texture size to
        /// get uvSize.
        /// </summary>
        public Vector2 tipSize;
        /// <summary>
        /// Grid width and height in cells, not pixels, taken from the map string; every loop and
        /// bounds test uses it.
        /// </summary>
        private Vector2 screenSize;
        private Vector2 uvSize;

        /// <summary>
        /// Created together with the MeshFilter on the first MakeMiniMap call and reused
        /// afterwards.
        /// </summary>
        private Mesh mesh;
        private float oldDistance;

        /// <summary>
        /// Reveal state per cell: 0 hidden, 1 opened. Search also uses 1 as its visited mark.
        /// </summary>
        private int[,] _passModel;
        /// <summary>
        /// Map digit per cell; 2 is the value Check and ReleaseAll treat as floor.
        /// </summary>
        private int[,] _mapModel;
        /// <summary>
        /// Object digit per cell; the cell holding 1 becomes _stairPosition.
        /// </summary>
        private int[,] _objModel;
        /// <summary>
        /// Cells currently showing a monster marker, so that ApplyMonsterPosition can clear them on
        /// its next call.
        /// </summary>
        private int[,] _monsModel;
        /// <summary>
        /// 1 where an item is known; ChangePanel draws such cells with tile 5 once they are opened.
        /// </summary>
        private int[,] _itemsModel;

        /// <summary>
        /// Working copy of the mesh UVs, four entries per cell. ChangePanel edits it and reassigns
        /// the whole array, because mesh.uv returns a copy.
        /// </summary>
        private Vector2[] _fillUv;

        private Position _stairPosition;
        /// <summary>
        /// While true, ChangePanel does not swap in the stairs tile; ShowStairs clears it.
        /// </summary>
        private bool _boss = false;
        public MiniMapControl CurrenetControl;

        /// <summary>
        /// プレイヤーの場所からマップを開く
        /// Open the map from the player's location
        /// </summary>
        /// <param name="pos">プレイヤー位置／Player location</param>
        public void ApplyPlayerPosition(Position pos) {
            // The room is filled first and the player tile drawn afterwards, because the fill can
            // redraw this very cell with tile 1.
            OpenRoom(pos);
            ChangePanel(pos.x, pos.y, 2);

            _passModel[pos.x, pos.y] = 1;// OPEN    
            // Redraws each opened cell of the eight around the player with tile 1, which erases
            // the player tile left from the previous one-cell step; ChangePanel may still swap in
            // the item or stairs tile.
            if (_passModel[pos.x - 1, pos.y] == 1) {
                ChangePanel(pos.x - 1, pos.y, 1, false);
            }
            if (_passModel[pos.x + 1, pos.y] == 1) {
                ChangePanel(pos.x + 1, pos.y, 1, false);
            }

            if (_passModel[pos.x, pos.y - 1] == 1) {
                ChangePanel(pos.x, pos.y - 1, 1, false);
            }
            if (_passModel[pos.x, pos.y + 1] == 1) {
                ChangePanel(pos.x, pos.y + 1, 1, false);
            }

            if (_passModel[pos.x - 1, pos.y - 1] == 1) {
                ChangePanel(pos.x - 1, pos.y - 1, 1, false);
            }
            if (_passModel[pos.x + 1, pos.y - 1] == 1) {
                ChangePanel(pos.x + 1, pos.y - 1, 1, false);
            }

            if (_passModel[pos.x - 1, pos.y + 1] == 1) {
                ChangePanel(pos.x - 1, pos.y + 1, 1, false);
            }
            if (_passModel[pos.x + 1, pos.y + 1] == 1) {
                ChangePanel(pos.x + 1, pos.y + 1, 1, false);
            }
        }


        private void OpenRoom(Position pos) {
            Search(pos);
        }

        /// <summary>
        /// プレイヤーの場所から同じ部屋を検索してマップを開く
        /// Search for the same room from the player's location and open the map
        /// </summary>
        /// <param name="pos">プレイヤー位置／Player location</param>
        private void Search(Position pos) {
            // Bounds guard, which also stops the recursion at the grid edge.
            if (pos.x > screenSize.x || pos.x < 0 || pos.y > screenSize.y || pos.y < 0) {
                return;
            }
            // Opened cells end the fill, so the recursion never revisits a cell and entering a
            // known room does not refill it.
            if (_passModel[pos.x, pos.y] == 1) {
                return;
            }
            // The start cell is marked even if it is a corridor, but only neighbours accepted by
            // Check are drawn and searched further, so the fill spreads through room cells and
            // stops at their edges.
            _passModel[pos.x, pos.y] = 1;
            Position newpos = new Position();
            newpos.x = pos.x - 1;
            newpos.y = pos.y;
            if (Check(newpos)) {
                ChangePanel(pos.x - 1, pos.y, 1, false);
                newpos = new Position();
                newpos.x = pos.x - 1;
                newpos.y = pos.y;
                Search(newpos);
            }
            newpos = new Position();
            newpos.x = pos.x + 1;
            newpos.y = pos.y;
            if (Check(newpos)) {
                ChangePanel(pos.x + 1, pos.y, 1, false);
                newpos = new Position();
                newpos.x = pos.x + 1;
                newpos.y = pos.y;
                Search(newpos);
            }
            newpos = new Position();
            newpos.x = pos.x;
            newpos.y = pos.y - 1;
            if (Check(newpos)) {
                ChangePanel(pos.x, pos.y - 1, 1, false);
                newpos = new Position();
                newpos.x = pos.x;
                newpos.y = pos.y - 1;
                Search(newpos);
            }
            newpos = new Position();
            newpos.x = pos.x;
            newpos.y = pos.y + 1;
            if (Check(newpos)) {
                ChangePanel(pos.x, pos.y + 1, 1, false);
                newpos = new Position();
                newpos.x = pos.x;
                newpos.y = pos.y + 1;
                Search(newpos);
            }
        }

        /// <summary>
        /// 指定位置にあるマップが部屋かどうかの判断
        /// Determine if the map at the specified location is a room
        /// </summary>
        /// <param name="pos"></param>
        /// <returns></returns>
        private bool Check(Position pos) {
            if (pos.x > screenSize.x || pos.x < 0 || pos.y > screenSize.y || pos.y < 0) {
                return false;
            }
            if (_mapModel[pos.x, pos.y] != 2) {
                return false;
            }
            // Counts floor neighbours in the four orthogonal directions. A room interior cell has
            // 4 and an edge cell has 3; both are accepted.
            int floorNeighbours = 0;
            if (_mapModel[pos.x - 1, pos.y] == 2) {
                floorNeighbours++;
            }
            if (_mapModel[pos.x + 1, pos.y] == 2) {
                floorNeighbours++;
            }
            if (_mapModel[pos.x, pos.y - 1] == 2) {
                floorNeighbours++;
            }
            if (_mapModel[pos.x, pos.y + 1] == 2) {
                floorNeighbours++;
            }

            if (floorNeighbours >= 3) { return true; }
            // With exactly two, both inequalities hold only when one floor neighbour is horizontal
            // and the other vertical, as at a room corner. A straight corridor cell with floor
            // left and right fails the first test, and dead ends with one floor neighbour are
            // rejected too.
            if (floorNeighbours == 2 && (_mapModel[pos.x - 1, pos.y] != _mapModel[pos.x + 1, pos.y] && _mapModel[pos.x, pos.y - 1] != _mapModel[pos.x, pos.y + 1])) {
                return true;
            }

            return false;
        }

        /// <summary>
        /// ミニマップの生成
        /// Generate a minimap
        /// </summary>
        /// <param name="map">マップ情報／Map information</param>
        /// <param name="obj">オブジェクト情報／Object information</param>
        public void MakeMiniMap(string map, string obj, bool boss) {
            _boss = boss;
            // One tile's share of the texture; for example, 32-pixel tiles on a 256-pixel-wide
            // texture give 0.125.
            uvSize.x = tipSize.x / texture.width;
            uvSize.y = tipSize.y / texture.height;

            // Components and the mesh are created only on the first call; later calls clear and
            // rebuild the same mesh.
            if (GetComponent<MeshRenderer>() == null) {
                MeshRenderer r = gameObject.AddComponent<MeshRenderer>();
                r.material = textureMaterial;
                textureMaterial.mainTexture = texture;
                mesh = gameObject.AddComponent<MeshFilter>().mesh;

            }
            mesh.Clear();
            // Create vertices, UVs, and triangles
            List<Vector3> vertices = new List<Vector3>();
            List<Vector2> uv = new List<Vector2>();
            List<int> triangles = new List<int>();

            // Rows are separated by newlines and cells by commas, one digit each, so a first row
            // "2,2,0" (newline at index 5) gives (5-1)/2+1 = 3 columns. Height is the newline
            // count plus one, so a trailing newline adds a row.
            screenSize.x = (map.IndexOf("\n") - 1) / 2 + 1;
            screenSize.y = map.Length - map.Replace("\n", string.Empty).Length + 1;

            // Once separators are removed, the strings are flat, row after row, one character per
            // cell.
            map = map.Replace(",", string.Empty);
            map = map.Replace("\n", string.Empty);

            obj = obj.Replace(",", string.Empty);
            obj = obj.Replace("\n", string.Empty);

            _passModel = new int[(int)screenSize.x, (int)screenSize.y];
            _mapModel = new int[(int)screenSize.x, (int)screenSize.y];
            _objModel = new int[(int)screenSize.x, (int)screenSize.y];
            _monsModel = new int[(int)screenSize.x, (int)screenSize.y];
            _itemsModel = new int[(int)screenSize.x, (int)screenSize.y];

            // x runs outer and y inner, so the quad for cell (x, y) starts at vertex (x*height +
            // y)*4, the index that ChangePanel recomputes.
            for (int x = 0; x < screenSize.x; x++) {
                for (int y = 0; y < screenSize.y; y++) {
                    // The string's first row is the top of the map, so y is flipped. With width 3
                    // and height 2, cell (1, 0) reads character 1 + 3*1 = 4, which lies in the
                    // second row.
                    string el = map.Substring(x + (int)screenSize.x * ((int)screenSize.y - y - 1), 1);
                    int v = int.Parse(el);
                    _mapModel[x, y] = v;
                    // Every quad starts on atlas tile (0, 1), while redraws by ChangePanel always
                    // use row 0.
                    MakePanel(new Vector3(x * BlockSize, y * BlockSize, 0), vertices, uv, triangles, 0, 1);
                    _passModel[x, y] = 0;//Hidden

                    el = obj.Substring(x + (int)screenSize.x * ((int)screenSize.y - y - 1), 1);
                    v = int.Parse(el);
                    _objModel[x, y] = v;
                    if (v == 1) {//stairs
                        _stairPosition = new Position(x, y);
                    }
                }
            }

            // Assign our lists to the mesh
            mesh.vertices = vertices.ToArray();
            mesh.uv = uv.ToArray();
            mesh.triangles = triangles.ToArray();

            mesh.RecalculateNormals();
            // Keeps a copy of the built UVs for ChangePanel to edit.
            _fillUv = mesh.uv;
        }


        /// <summary>
        /// 1パネルの生成
        /// Generate one panel
        /// </summary>
        /// <param name="basepos">パネル場所／panel location</param>
        /// <param name="vertices">mesh生成用の頂点情報／Vertex information for mesh generation</param>
        /// <param name="uv">mesh生成用のUV情報／UV information for mesh generation</param>
        /// <param name="triangles">mesh生成用の三角形情報／Triangle information for mesh generation</param>
        /// <param name="xIndex">UV情報のチップ位置x／Chip position x of UV information</param>
        /// <param name="yIndex">UV情報のチップ位置y／Chip position y of UV information</param>
        internal void MakePanel(Vector3 basepos, List<Vector3> vertices, List<Vector2> uv, List<int> triangles, int xIndex, int yIndex) {
            // Index of this quad's first vertex, so the triangle indices point into the shared
            // vertex list.
            int faceCount = vertices.Count;

            vertices.Add(basepos + new Vector3(0, 0, 0));//BL
            vertices.Add(basepos + new Vector3(0, BlockSize, 0));//TL
            vertices.Add(basepos + new Vector3(BlockSize, 0, 0));//BR
            vertices.Add(basepos + new Vector3(BlockSize, BlockSize, 0));//TR

            // The left and bottom edges of the tile rectangle are moved inward by 0.003 and 0.004.
            // With yIndex 1, the rectangle starts one tile height up the texture.
            uv.Add(new Vector2((xIndex) * uvSize.x + 0.003f, (yIndex) * uvSize.y + 0.004f));//BL
            uv.Add(new Vector2((xIndex) * uvSize.x + 0.003f, (yIndex) * uvSize.y + uvSize.y));//TL
            uv.Add(new Vector2((xIndex) * uvSize.x + uvSize.x, (yIndex) * uvSize.y + 0.004f));//BR
            uv.Add(new Vector2((xIndex) * uvSize.x + uvSize.x, (yIndex) * uvSize.y + uvSize.y));//TR

            // Two triangles, BL-TL-BR and TL-TR-BR, cover the quad.
            triangles.Add(faceCount);
            triangles.Add(faceCount + 1);
            triangles.Add(faceCount + 2);

            triangles.Add(faceCount + 1);
            triangles.Add(faceCount + 3);
            triangles.Add(faceCount + 2);
        }


        /// <summary>
        /// パネルの表示を変更する
        /// Change the display of a panel
        /// </summary>
        internal void ChangePanel(int x, int y, int xIndex, bool allReset = false) {
            // Cells outside the grid are ignored here.
            if (x < 0 || y < 0 || x >= screenSize.x || y >= screenSize.y) {
                return;
            }

            // Open cells holding an item show tile 5, and the stairs show tile 4 unless a boss is
            // present or the cell is drawn hidden (tile 0). allReset skips both overrides, and the
            // player tile 2 always stays on top.
            if (_itemsModel[x, y] == 1 && _passModel[x, y] == 1 && !allReset && xIndex != 2) {
                xIndex = 5;
            }
            Position pos = new Position(x, y);
            if (_stairPosition.Equal(pos) && !_boss && !allReset && xIndex != 2 && xIndex != 0) {
                xIndex = 4;
            }

            // Same layout that MakeMiniMap builds: with a height of 20, cell (3, 5) starts at
            // (3*20+5)*4 = 260.
            int vertexIndex = (int)(x * screenSize.y + y) * 4;

            int yIndex = 0;
            _fillUv[vertexIndex + 0] = new Vector2((xIndex) * uvSize.x + 0.003f, (yIndex) * uvSize.y + 0.004f);//BL
            _fillUv[vertexIndex + 1] = new Vector2((xIndex) * uvSize.x + 0.003f, (yIndex) * uvSize.y + uvSize.y);//TL
            _fillUv[vertexIndex + 2] = new Vector2((xIndex) * uvSize.x + uvSize.x, (yIndex) * uvSize.y + 0.004f);//BR
            _fillUv[vertexIndex + 3] = new Vector2((xIndex) * uvSize.x + uvSize.x, (yIndex) * uvSize.y + uvSize.y);//TR                    

            // The whole UV array is reassigned on every call, so a redraw of many cells pushes it
            // to the mesh once per cell.
            mesh.uv = _fillUv;
        }

        /// <summary>
        /// 階段を開く処理
        /// Show Stairs
        /// </summary>
        public void ShowStairs() {
            // The boss flag is cleared first so ChangePanel no longer suppresses tile 4. A stairs
            // cell that is still hidden gets tile 4 whenever it is later drawn open.
            _boss = false;
            if (_passModel[_stairPosition.x, _stairPosition.y] == 1) {
                ChangePanel(_stairPosition.x, _stairPosition.y, 4, false);
            }
        }

        /// <summary>
        /// ミニマップの表示状態を変更
        /// Change the display state of the minimap
        /// </summary>
        public void StateControl() {
            // Cycles Normal to Large to Hidden and back to Normal. Large scales each axis by 550
            // divided by its cell count, so the whole grid spans 550 units either way; 50 columns
            // give 11. Normal uses a fixed 3.4.
            if (CurrenetControl == MiniMapControl.Normal) {
                CurrenetControl = MiniMapControl.Large;
                gameObject.SetActive(true);
                transform.localScale = new Vector2(550f / screenSize.x, 550f / screenSize.y);
            } else if (CurrenetControl == MiniMapControl.Large) {
                CurrenetControl = MiniMapControl.Hidden;
                // Hidden deactivates the whole GameObject.
                gameObject.SetActive(false);
            } else if (CurrenetControl == MiniMapControl.Hidden) {
                CurrenetControl = MiniMapControl.Normal;
                gameObject.SetActive(true);
                transform.localScale = new Vector2(3.4f, 3.4f);
            }
        }

        /// <summary>
        /// モンスターの位置を表示
        /// Show monster position
        /// </summary>
        /// <param name="mons">モンスター情報／Monster information</param>
        public void ApplyMonsterPosition(List<DungeonMonsterModel> mons) {
            // Clears the previous call's monster markers, restoring tile 1 on opened cells and
            // tile 0 on hidden ones.
            for (int x = 0; x < screenSize.x; x++) {
                for (int y = 0; y < screenSize.y; y++) {
                    if (_monsModel[x, y] == 1) {
                        _monsModel[x, y] = 0;
                        if (_passModel[x, y] == 1) {
                            ChangePanel(x, y, 1, false);
                        }
                        if (_passModel[x, y] == 0) {
                            ChangePanel(x, y, 0, false);
                        }
                    }
                }
            }
            // Monsters on hidden cells are neither drawn nor recorded. ChangePanel still replaces
            // tile 3 with the item tile when an item shares the opened cell, or with the stairs
            // tile when no boss is present.
            foreach (DungeonMonsterModel mon in mons) {
                Position pos = mon.CurrentPosition;
                if (_passModel[pos.x, pos.y] == 1) {
                    ChangePanel(pos.x, pos.y, 3, false);
                    _monsModel[pos.x, pos.y] = 1;
                }
            }
        }

        /// <summary>
        /// アイテムの位置を表示
        /// Show item position
        /// </summary>
        /// <param name="items">アイテム情報／Item information</param>
        public void ApplyItemPosition(List<DungeonItemModel> items) {
            // The item grid is rebuilt from the list, so items missing from it are forgotten,
            // including those added by RegistItemPosition.
            for (int x = 0; x < screenSize.x; x++) {
                for (int y = 0; y < screenSize.y; y++) {
                    _itemsModel[x, y] = 0;
                }
            }
            foreach (DungeonItemModel item in items) {
                Position pos = item.CurrentPosition;
                _itemsModel[pos.x, pos.y] = 1;
            }
            for (int x = 0; x < screenSize.x; x++) {
                for (int y = 0; y < screenSize.y; y++) {
                    if (_itemsModel[x, y] == 1) {
                        // Determine whether the cell is open
                        if (_passModel[x, y] == 1) {
                            ChangePanel(x, y, 5, false);
                        }
                        // Hidden item cells are redrawn with tile 0.
                        if (_passModel[x, y] == 0) {
                            ChangePanel(x, y, 0, false);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// アイテムの位置を記憶する
        /// Memorize item position
        /// </summary>
        /// <param name="items">アイテム情報／Item information</param>
        public void RegistItemPosition(List<DungeonItemModel> items) {
            // Marks items without clearing or redrawing; they appear as tile 5 once their cells
            // are opened and drawn.
            foreach (DungeonItemModel item in items) {
                Position pos = item.CurrentPosition;
                _itemsModel[pos.x, pos.y] = 1;
            }
        }

        /// <summary>
        /// ミニマップをリセット
        /// reset Minimap
        /// </summary>
        /// <param name="pos">プレイヤー位置／Player location</param>
        public void Reset(Position pos) {
            // Every cell is hidden, then only the area around pos is reopened; the player tile is
            // not drawn here.
            for (int x = 0; x < screenSize.x; x++) {
                for (int y = 0; y < screenSize.y; y++) {
                    _passModel[x, y] = 0;
                    ChangePanel(x, y, 0, false);
                }
            }
            OpenRoom(pos);
        }

        /// <summary>
        /// フロア全体を表示
        /// Display the whole floor
        /// </summary>
        /// <param name="pos">プレイヤー位置／Player location</param>
        public void ReleaseAll(Position pos) {
            // Reveals every floor cell with tile 1; allReset set to true draws them plain, without
            // item or stairs tiles. Cells that are not floor keep their current tile and reveal
            // state.
            for (int x = 0; x < screenSize.x; x++) {
                for (int y = 0; y < screenSize.y; y++) {
                    if (_mapModel[x, y] == 2) {
                        ChangePanel(x, y, 1, true);
                        _passModel[x, y] = 1;
                    }
                }
            }
        }
    }
}
