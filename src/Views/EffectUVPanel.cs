/*
 * Plays a sprite-sheet effect on a single quad. Both Play overloads and PlayOnCenter call
 * MakeMaterial, then Set, then place the object and start AnimationIterator, which steps the
 * quad's UVs through the frames. MakeMaterial must come first: Set reads _textureMaterial and
 * uvSize, and the coroutine reads _allFrameNum and _se, all of which MakeMaterial sets. Each call
 * runs StopAllCoroutines first, so a new effect takes over the shared mesh and _frame instead of
 * racing an earlier animation. The renderer is enabled when an animation starts and disabled when
 * a non-repeating one reaches its last frame.
 */
using UnityEngine;
using System.Collections;
using GALTETOR.DataModels;
using System.Collections.Generic;
using GALTETOR.Play;


namespace GALTETOR.Views
{
    public class EffectUVPanel : MonoBehaviour {
        private const float BlockSize = 100;
        public Camera _camera;
        public Vector2 screenSize;
        
        
        /// <summary>
        /// Size of one frame as a fraction of the texture, set in MakeMaterial; for example, a
        /// 64-pixel frame on a 512-pixel texture gives 0.125.
        /// </summary>
        private Vector2 uvSize;
        private Mesh mesh;
        private float oldDistance;
        
        private Material _textureMaterial;
        private Texture _texture;
        private Vector2 _tipSize;
        private SoundEffect _se;
        private MeshRenderer _renderer;
        private Vector3 _initialPosition;

        private int _frame;
        private int _frameRate;
        private int _allFrameNum;
        private bool _repeat;
        

        void Awake()
        {
            // Play and PlayOnCenter offset from this stored position rather than the current one,
            // so playing an effect several times does not pile up offsets.
            _initialPosition = transform.localPosition;
        }
        
        /// <summary>
        /// Builds one unit quad. On the first call it adds the renderer and filter and takes the
        /// mesh. On later calls it reuses the mesh field, which MakeMaterial has already cleared.
        /// The quad starts with UVs at column -1. AnimationIterator calls ChangePanel(0) before its
        /// first yield, so those UVs are replaced within the same StartCoroutine call.
        /// </summary>
        void Set()
        {
            _renderer = gameObject.GetComponent<MeshRenderer>();
            if (_renderer == null) {
                _renderer = gameObject.AddComponent<MeshRenderer>();
                _renderer.material = _textureMaterial;
                _textureMaterial.mainTexture = _texture;

                MeshFilter filter = gameObject.AddComponent<MeshFilter>();
                mesh = filter.mesh;
                mesh.Clear();
            }
            List<Vector3> vertices = new List<Vector3>();
            List<Vector2> uv = new List<Vector2>();
            List<int> triangles = new List<int>();
            
            MakePanel(Vector3.zero, vertices, uv, triangles, -1, 0);
            
            mesh.vertices = vertices.ToArray();
            mesh.uv = uv.ToArray();
            mesh.triangles = triangles.ToArray();
            mesh.RecalculateNormals();
        }
        
        
        /// <summary>
        /// Moves the effect 81 units from the initial position in the given direction and picks a
        /// depth. Up directions use z -0.75, DownLeft uses z -1 and the rest use z -3. For example,
        /// UpRight from (10, 20) gives (91, 101, -0.75), which is also returned. A direction not
        /// listed keeps the initial position, including its z. _repeat keeps whatever value
        /// PlayOnCenter last set.
        /// </summary>
        public Vector3 Play(Direction direction, BattleEffect effect)
        {
            MakeMaterial(effect);
            Set();
            Vector3 pos = _initialPosition;
            switch (direction)
            {
            case Direction.Up:
                pos = new Vector3(pos.x, pos.y + 81f, -0.75f);
                break;
            case Direction.UpRight:
                pos = new Vector3(pos.x + 81f, pos.y + 81f, -0.75f);
                break;
            case Direction.UpLeft:
                pos = new Vector3(pos.x - 81f, pos.y + 81f, -0.75f);
                break;
            case Direction.Down:
                pos = new Vector3(pos.x, pos.y - 81f, -3);
                break;
            case Direction.Right:
                pos = new Vector3(pos.x + 81f, pos.y, -3);
                break;
            case Direction.Left:
                pos = new Vector3(pos.x - 81f, pos.y, -3);
                break;
            case Direction.DownRight:
                pos = new Vector3(pos.x + 81f, pos.y - 81f, -3);
                break;
            case Direction.DownLeft:
                pos = new Vector3(pos.x - 81f, pos.y - 81f, -1);
                break;
            }
            transform.localPosition = pos;
            _frame = 0;
            _frameRate = effect.FrameRate;
            StopAllCoroutines();
            StartCoroutine(AnimationIterator());
            return pos;
        }
        
        
        /// <summary>
        /// Places the effect at the caller's x and y; the direction only chooses the z depth, as in
        /// the other overload. A direction not listed keeps the current local position. The value
        /// returned is the pos argument as passed, with its own z.
        /// </summary>
        public Vector3 Play(Direction direction, BattleEffect effect, Vector3 pos)
        {
            MakeMaterial(effect);
            Set();
            Vector3 posi = transform.localPosition;
            switch (direction)
            {
            case Direction.Up:
                posi = new Vector3(pos.x, pos.y, -0.75f);
                break;
            case Direction.UpRight:
                posi = new Vector3(pos.x, pos.y, -0.75f);
                break;
            case Direction.UpLeft:
                posi = new Vector3(pos.x, pos.y, -0.75f);
                break;
            case Direction.Down:
                posi = new Vector3(pos.x, pos.y, -3);
                break;
            case Direction.Right:
                posi = new Vector3(pos.x, pos.y, -3);
                break;
            case Direction.Left:
                posi = new Vector3(pos.x, pos.y, -3);
                break;
            case Direction.DownRight:
                posi = new Vector3(pos.x, pos.y, -3);
                break;
            case Direction.DownLeft:
                posi = new Vector3(pos.x, pos.y, -1);
                break;
            }
            transform.localPosition = posi;
            _frame = 0;
            _frameRate = effect.FrameRate;
            StopAllCoroutines();
            StartCoroutine(AnimationIterator());
            return pos;
        }
        
        
        /// <summary>
        /// Plays at the initial x and y with z -3. This is the only entry point that sets _repeat.
        /// </summary>
        public void PlayOnCenter(BattleEffect effect, bool repeat = false)
        {
            _repeat = repeat;
            MakeMaterial(effect);
            Set();
            Vector3 targetPos = _initialPosition;
            transform.localPosition = new Vector3(targetPos.x, targetPos.y, -3f);
            _frame = 0;
            _frameRate = effect.FrameRate;
            StopAllCoroutines();
            StartCoroutine(AnimationIterator());
        }
        
        
        /// <summary>
        /// Shows frames 0 to _allFrameNum - 1, each held for 0.01 * FrameRate seconds; a FrameRate
        /// of 5 gives 0.05 s. The check follows the increment and the wait, so with Frame 4 the
        /// loop shows frames 0 to 3 and hides the renderer once frame 3 has been held. A Frame of 0
        /// is never matched, so the loop does not end on its own.
        /// </summary>
        private IEnumerator AnimationIterator()
        {
            _renderer.enabled = true;
            // The sound is played only while PlayManager.IsPlaying is true; the animation runs
            // either way.
            if (PlayManager.IsPlaying)
            {
                AudioManager.Instance.PlaySE(_se);
            }
            while (true)
            {
                ChangePanel(_frame++);
                yield return new WaitForSeconds(0.01f * _frameRate);
                if (_frame == _allFrameNum)
                {
                    if (_repeat)
                    {
                        _frame = 0;
                        continue;
                    }
                    break;
                }
            }
            _renderer.enabled = false;
        }
        
        /// <summary>
        /// Loads the effect texture and instantiates the effect material, so this panel gets its
        /// own copy. Setting mainTexture therefore changes only this panel's copy, not the material
        /// asset.
        /// </summary>
        private void MakeMaterial(BattleEffect effect)
        {
            _texture = Resources.Load(string.Format("Textures/Effects/{0}", effect.TextureName)) as Texture;
            _textureMaterial = Instantiate(Resources.Load(string.Format("Material/{0}", "EffectMaterial"))) as Material;
            _textureMaterial.mainTexture = _texture;
            
            uvSize.x = (float) effect.Width / _texture.width;
            uvSize.y = (float) effect.Height / _texture.height;
            _allFrameNum = effect.Frame;

            // On plays after the first, both components already exist. The new material is swapped
            // in and the mesh cleared, so that Set rebuilds it.
            if (gameObject.GetComponent<MeshRenderer>() != null && gameObject.GetComponent<MeshFilter>() != null)
            {
                renderer.material = _textureMaterial;
                _textureMaterial.mainTexture = _texture;
                
                mesh.Clear();
            }
            _se = effect.SoundId;
        }
        
        /// <summary>
        /// Adds a unit square at basepos with vertices ordered bottom-left, top-left, bottom-right,
        /// top-right. The UVs follow the same order and cover the atlas cell (xIndex, yIndex). The
        /// two triangles are (0,1,2) and (1,3,2), offset by the existing vertex count.
        /// </summary>
        private void MakePanel(Vector3 basepos, List<Vector3> vertices, List<Vector2> uv, List<int> triangles, int xIndex, int yIndex)
        {
            int verticesAmount = vertices.Count;
            vertices.Add(basepos + new Vector3(0, 0, 0));
            vertices.Add(basepos + new Vector3(0, 1, 0));
            vertices.Add(basepos + new Vector3(1, 0, 0));
            vertices.Add(basepos + new Vector3(1, 1, 0));

            uv.Add(new Vector2(xIndex * uvSize.x, yIndex * uvSize.y));
            uv.Add(new Vector2(xIndex * uvSize.x, yIndex * uvSize.y + uvSize.y));
            uv.Add(new Vector2(xIndex * uvSize.x + uvSize.x, yIndex * uvSize.y));
            uv.Add(new Vector2(xIndex * uvSize.x + uvSize.x, yIndex * uvSize.y + uvSize.y));
            
            triangles.Add(verticesAmount);
            triangles.Add(verticesAmount + 1);
            triangles.Add(verticesAmount + 2);
            triangles.Add(verticesAmount + 1);
            triangles.Add(verticesAmount + 3);
            triangles.Add(verticesAmount + 2);
        }
        
        
        /// <summary>
        /// Relies on vertices 0 to 3 being the single quad from MakePanel. Only the bottom row of
        /// the texture, v from 0 to uvSize.y, is used, so frames must run left to right from u 0.
        /// </summary>
        private void ChangePanel(int frame)
        {
            Vector2[] uvs = mesh.uv;
            
            // Selects frame `frame` along the bottom row; frame 3 with uvSize.x 0.125 spans u 0.375
            // to 0.5.
            uvs[0] = new Vector2(frame * uvSize.x, 0);
            uvs[1] = new Vector2(frame * uvSize.x, uvSize.y);
            uvs[2] = new Vector2(frame * uvSize.x + uvSize.x, 0);
            uvs[3] = new Vector2(frame * uvSize.x + uvSize.x, uvSize.y);
            // mesh.uv returns a copy of the array, so the edited array has to be assigned back for
            // the change to show.
            mesh.uv = uvs;
        }
    }
}
