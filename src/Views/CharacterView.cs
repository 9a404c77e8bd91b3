/*
 * Drives one character's look through three CharacterUVPanel children: a main sprite, a mask that
 * draws the same texture for tinted effects, and a shadow. MakeCharacter must run first, because
 * it gives each panel its texture and material. Attack and arrow motions tween the whole object
 * and share the IsAttacking flag. The flash, death and level-up effects recolor, move and fade the
 * mask panel.
 */
using GALTETOR.DataModels;
using System.Collections;
using UnityEngine;

namespace GALTETOR.Views
{
	public class CharacterView : MonoBehaviour
	{
		[SerializeField]
		private CharacterUVPanel _uvPanel;

		[SerializeField]
		private CharacterUVPanel _maskPanel;

		[SerializeField]
		private CharacterUVPanel _shadow;

		public Direction CurrentDirection { get; private set; }

		/// <summary>
		/// True while an attack or arrow coroutine runs; a motion requested meanwhile returns at
		/// once, so it is dropped rather than queued.
		/// </summary>
		public bool IsAttacking { get; private set; }

		public void MakeCharacter(CharacterGraphic graphic)
		{
			Texture mainTexture = ResourceProvider.FindTexture(graphic.SpriteKey);
			Texture shadowTexture = Resources.Load<Texture>("Textures/shadow");
			// Each material is a fresh copy made with Object.Instantiate, so setting its texture
			// or color changes only this character, not the loaded asset.
			Material mainMaterial = Object.Instantiate(Resources.Load(string.Format("Material/{0}", "CharacterMaterial"))) as Material;
			mainMaterial.mainTexture = mainTexture;
			Material maskMaterial = Object.Instantiate(Resources.Load(string.Format("Material/{0}", "CharacterMaskMaterial"))) as Material;
			maskMaterial.mainTexture = mainTexture;
			Material shadowMaterial = Object.Instantiate(Resources.Load(string.Format("Material/{0}", "ShadowMaterial"))) as Material;
			shadowMaterial.mainTexture = shadowTexture;
			CurrentDirection = Direction.Down;
			_uvPanel.MakeCharacter(mainTexture, mainMaterial, false);
			_maskPanel.MakeCharacter(mainTexture, maskMaterial, false);
			_shadow.MakeCharacter(shadowTexture, shadowMaterial, true);
		}

		public void ChangeDirection(Direction direction)
		{
			CurrentDirection = direction;
			// Only the main and mask panels turn here; the shadow panel gets no direction or walk
			// calls.
			_uvPanel.ChangeDirection(direction);
			_maskPanel.ChangeDirection(direction);
		}

		public void Walk(float duration)
		{
			_uvPanel.Walk(duration);
			_maskPanel.Walk(duration);
		}

		public void AttackMotion(float duration)
		{
			StartCoroutine(AttackIterator(duration));
		}

		public void ArrowMotion(float duration)
		{
			StartCoroutine(ArrowIterator(duration));
		}

		private IEnumerator AttackIterator(float duration)
		{
			// Returns without moving when a motion is already running; the start position is read
			// only after this check, so it is where the object rests between motions.
			if (!IsAttacking)
			{
				IsAttacking = true;
				Vector3 toPos = base.transform.localPosition;
				Vector3 origin = base.transform.localPosition;
				// Lunges toward the facing: 20 units on one axis for straight directions, 15 on
				// both axes for diagonals. Facing UpLeft from (100, 50) targets (85, 65).
				switch (CurrentDirection)
				{
				case Direction.Up:
					toPos = new Vector3(toPos.x, toPos.y + 20f, toPos.z);
					break;
				case Direction.Down:
					toPos = new Vector3(toPos.x, toPos.y - 20f, toPos.z);
					break;
				case Direction.Right:
					toPos = new Vector3(toPos.x + 20f, toPos.y, toPos.z);
					break;
				case Direction.Left:
					toPos = new Vector3(toPos.x - 20f, toPos.y, toPos.z);
					break;
				case Direction.UpLeft:
					toPos = new Vector3(toPos.x - 15f, toPos.y + 15f, toPos.z);
					break;
				case Direction.UpRight:
					toPos = new Vector3(toPos.x + 15f, toPos.y + 15f, toPos.z);
					break;
				case Direction.DownLeft:
					toPos = new Vector3(toPos.x - 15f, toPos.y - 15f, toPos.z);
					break;
				case Direction.DownRight:
					toPos = new Vector3(toPos.x + 15f, toPos.y - 15f, toPos.z);
					break;
				}
				// The lunge and the return each take half the time; with duration 0.4 the object
				// moves out for 0.2 s and back to origin for 0.2 s before IsAttacking clears.
				float halfDuration = duration / 2f;
				TweenPosition.Begin(base.gameObject, halfDuration, toPos);
				yield return new WaitForSeconds(halfDuration);
				TweenPosition.Begin(base.gameObject, halfDuration, origin);
				yield return new WaitForSeconds(halfDuration);
				IsAttacking = false;
			}
		}

		private IEnumerator ArrowIterator(float duration)
		{
			if (!IsAttacking)
			{
				IsAttacking = true;
				Vector3 toPos = base.transform.localPosition;
				Vector3 origin = base.transform.localPosition;
				// Moves opposite the facing, a recoil of 10 units straight or 8 per axis
				// diagonally; facing Right from (100, 50) targets (90, 50).
				switch (CurrentDirection)
				{
				case Direction.Up:
					toPos = new Vector3(toPos.x, toPos.y - 10f, toPos.z);
					break;
				case Direction.Down:
					toPos = new Vector3(toPos.x, toPos.y + 10f, toPos.z);
					break;
				case Direction.Right:
					toPos = new Vector3(toPos.x - 10f, toPos.y, toPos.z);
					break;
				case Direction.Left:
					toPos = new Vector3(toPos.x + 10f, toPos.y, toPos.z);
					break;
				case Direction.UpLeft:
					toPos = new Vector3(toPos.x + 8f, toPos.y - 8f, toPos.z);
					break;
				case Direction.UpRight:
					toPos = new Vector3(toPos.x - 8f, toPos.y - 8f, toPos.z);
					break;
				case Direction.DownLeft:
					toPos = new Vector3(toPos.x + 8f, toPos.y + 8f, toPos.z);
					break;
				case Direction.DownRight:
					toPos = new Vector3(toPos.x - 8f, toPos.y + 8f, toPos.z);
					break;
				}
				float halfDuration = duration / 2f;
				TweenPosition.Begin(base.gameObject, halfDuration, toPos);
				yield return new WaitForSeconds(halfDuration);
				TweenPosition.Begin(base.gameObject, halfDuration, origin);
				yield return new WaitForSeconds(halfDuration);
				IsAttacking = false;
			}
		}

		public void FlashAnimation()
		{
			StartCoroutine(FlashAnimationIterator(Color.white));
		}

		public void FlashAnimation(Color color)
		{
			StartCoroutine(FlashAnimationIterator(color));
		}

		private IEnumerator FlashAnimationIterator(Color color)
		{
			// Only the mask panel's material is recolored; the main panel's material is left as it
			// is.
			MeshRenderer maskRenderer = _maskPanel.GetComponent<MeshRenderer>();
			maskRenderer.material.color = color;
			// Takes the smaller of the mask parent's z and the main panel's z, then subtracts
			// 0.02; with parent z 0 and main z -0.01 the mask goes to -0.03.
			float changeZ = ((!(_maskPanel.transform.parent.localPosition.z < _uvPanel.transform.localPosition.z)) ? _uvPanel.transform.localPosition.z : _maskPanel.transform.parent.localPosition.z);
			changeZ -= 0.02f;
			_maskPanel.transform.localPosition = new Vector3(_maskPanel.transform.localPosition.x, _maskPanel.transform.localPosition.y, changeZ);
			// Two pulses, each waiting 0.08 s and 0.02 s between fades that are given 0.15 s, so
			// the coroutine returns after 0.2 s while the last fade to 0 is still running.
			for (int i = 0; i < 2; i++)
			{
				TweenAlpha.Begin(maskRenderer.gameObject, 0.15f, 1f);
				yield return new WaitForSeconds(0.08f);
				TweenAlpha.Begin(maskRenderer.gameObject, 0.15f, 0f);
				yield return new WaitForSeconds(0.02f);
			}
		}

		public void DeadAnimation()
		{
			StartCoroutine(DeadAnimationIterator());
		}

		private IEnumerator DeadAnimationIterator()
		{
			// Runs the white flash to its end, 0.2 s, before applying the death tint.
			yield return StartCoroutine(FlashAnimationIterator(Color.white));
			MeshRenderer maskRenderer = _maskPanel.GetComponent<MeshRenderer>();
			maskRenderer.material.color = new Color(1f, 0.4f, 0.4f, 0.7f);
			Vector3 pos = _maskPanel.transform.localPosition;
			_maskPanel.transform.localPosition = new Vector3(pos.x, pos.y, _maskPanel.transform.parent.localPosition.z);
			pos = _maskPanel.transform.localPosition;
			float alpha = 0.7f;
			// Three shake cycles of four 0.05 s steps (left 5, up 3, right 5 and down 2, back),
			// each starting a fade to 0.7, 0.4, then 0.1 on both panels; about 0.6 s in all.
			for (int i = 0; i < 3; i++)
			{
				TweenAlpha.Begin(_maskPanel.gameObject, 0.1f, alpha);
				TweenAlpha.Begin(_uvPanel.gameObject, 0.1f, alpha);
				alpha -= 0.3f;
				_maskPanel.transform.localPosition = new Vector3(pos.x - 5f, pos.y, pos.z);
				// The main panel copies the mask's x and y, and assigning a Vector2 sets its local
				// z to 0.
				_uvPanel.transform.localPosition = new Vector2(pos.x - 5f, pos.y);
				yield return new WaitForSeconds(0.05f);
				_maskPanel.transform.localPosition = new Vector3(pos.x, pos.y + 3f, pos.z);
				_uvPanel.transform.localPosition = new Vector2(pos.x, pos.y + 3f);
				yield return new WaitForSeconds(0.05f);
				_maskPanel.transform.localPosition = new Vector3(pos.x + 5f, pos.y - 2f, pos.z);
				_uvPanel.transform.localPosition = new Vector2(pos.x + 5f, pos.y - 2f);
				yield return new WaitForSeconds(0.05f);
				_maskPanel.transform.localPosition = new Vector3(pos.x, pos.y, pos.z);
				_uvPanel.transform.localPosition = new Vector2(pos.x, pos.y);
				yield return new WaitForSeconds(0.05f);
			}
			TweenAlpha.Begin(_maskPanel.gameObject, 0.1f, 0f);
			TweenAlpha.Begin(_uvPanel.gameObject, 0.1f, 0f);
			// Destroys this component's GameObject right after the final fades are started.
			Object.Destroy(base.gameObject);
		}

		public void LevelUpAnimation()
		{
			StartCoroutine(LevelUpAnimationIterator());
		}

		private IEnumerator LevelUpAnimationIterator()
		{
			MeshRenderer maskRenderer = _maskPanel.GetComponent<MeshRenderer>();
			maskRenderer.material.color = new Color(1f, 0.627451f, 0f, 0f);
			float changeZ = ((!(_maskPanel.transform.parent.localPosition.z < _uvPanel.transform.localPosition.z)) ? _uvPanel.transform.localPosition.z : _maskPanel.transform.parent.localPosition.z);
			changeZ -= 0.02f;
			_maskPanel.transform.localPosition = new Vector3(_maskPanel.transform.localPosition.x, _maskPanel.transform.localPosition.y, changeZ);
			// Uses the same z placement as the flash, then three slower pulses with waits of 0.18
			// s and 0.12 s, 0.9 s in all.
			for (int i = 0; i < 3; i++)
			{
				TweenAlpha.Begin(maskRenderer.gameObject, 0.15f, 1f);
				yield return new WaitForSeconds(0.18f);
				TweenAlpha.Begin(maskRenderer.gameObject, 0.15f, 0f);
				yield return new WaitForSeconds(0.12f);
			}
		}
	}
}
