using System.Collections;
using System.Collections.Generic;
using GALTETOR.DataModels;
using UnityEngine;

namespace GALTETOR.Views
{
	/// <summary>
	/// One quad showing a frame of a character sheet: three walk frames across, one row per
	/// direction in Direction order from the top. A shadow shows its whole texture.
	/// </summary>
	public class CharacterUVPanel : MonoBehaviour
	{
		private const int Columns = 3;
		private const int Rows = 8;

		private Mesh mesh;
		private bool _isShadow;
		private Direction _direction = Direction.Down;
		private int _frame = 1;

		public void MakeCharacter(Texture texture, Material material, bool isShadow)
		{
			_isShadow = isShadow;
			// Renderer and mesh are created only on the first call, so later calls reuse them.
			if (this.gameObject.GetComponent<MeshRenderer>() == null)
			{
				MeshRenderer meshRenderer = this.gameObject.AddComponent<MeshRenderer>();
				meshRenderer.material = material;
				material.mainTexture = texture;
				mesh = this.gameObject.AddComponent<MeshFilter>().mesh;
			}
			UpdatePanel();
		}

		public void ChangeDirection(Direction d)
		{
			_direction = d;
			UpdatePanel();
		}

		/// <summary>
		/// Steps through the walk frames (middle, right, middle, left) over the duration.
		/// </summary>
		public void Walk(float duration)
		{
			StopAllCoroutines();
			StartCoroutine(WalkIterator(duration));
		}

		private IEnumerator WalkIterator(float duration)
		{
			foreach (int frame in new[] { 2, 1, 0, 1 })
			{
				_frame = frame;
				UpdatePanel();
				yield return new WaitForSeconds(duration / 4f);
			}
		}

		private void UpdatePanel()
		{
			float w = _isShadow ? 1f : 1f / Columns;
			float h = _isShadow ? 1f : 1f / Rows;
			float u = _isShadow ? 0f : _frame * w;
			// UV origin is bottom-left, so the first direction row is the top one.
			float v = _isShadow ? 0f : (Rows - 1 - (int)_direction) * h;
			mesh.Clear();
			mesh.vertices = new[] { new Vector3(0, 0, 0), new Vector3(0, 1f, 0), new Vector3(1f, 0, 0), new Vector3(1f, 1f, 0) };
			mesh.uv = new[] { new Vector2(u, v), new Vector2(u, v + h), new Vector2(u + w, v), new Vector2(u + w, v + h) };
			mesh.triangles = new[] { 0, 1, 2, 1, 3, 2 };
			mesh.RecalculateNormals();
		}
	}
}
