/*
 * Shows a 4×6 grid of face icons with a cursor. SetCursorPosition places the cursor on a given id
 * and starts polling taps; each tap inside the grid moves the cursor and changes the selected id.
 * OK reports that id through onIconSelected, and then the view fades out and destroys itself.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace GALTETOR.Views {
	public class FaceImageSelectView : MonoBehaviour {
		[SerializeField]
		private UIButton _okButton;
		[SerializeField]
		private UIButton _cancelButton;
		[SerializeField]
		private UISprite _cursorSprite;
		
		private int CurrentSelectId;
		
		public OnIconSelected onIconSelected;
		public delegate void OnIconSelected(int iconId);
		
		// Use this for initialization
		void Start () {
			EventDelegate.Add(_cancelButton.onClick, Cancel);
			EventDelegate.Add(_okButton.onClick, Ok);
		}
		
		private void Ok() {
			if (onIconSelected != null) {
				onIconSelected(CurrentSelectId);
			}
			
			Close();
		}
		
		private void Cancel() {
			Close();
		}
		
		/// <summary>
		/// Stopping coroutines ends the tap polling; the 0.2 s fade finishes before the 0.3 s
		/// delayed destroy.
		/// </summary>
		private void Close() {
			StopAllCoroutines();
			TweenAlpha.Begin(this.gameObject, 0.2f, 0.0f);
			Destroy(this.gameObject, 0.3f);
		}
		
		/// <summary>
		/// Waits 0.5 s before reading taps, then checks every frame for a primary button release
		/// until Close stops it.
		/// </summary>
		private IEnumerator AwaitTapIterator() {
			yield return new WaitForSeconds(0.5f);
			
			while (true) {
				if (Input.GetMouseButtonUp(0) == true) {

		    		Vector3 vec = Input.mousePosition;
		    		Vector2 clickPosition = (Vector2)Camera.main.ScreenToWorldPoint(vec);
					
					int tapX = (int)(clickPosition.x * 640 + 235 + 66);
					int tapY = (int)(clickPosition.y * 568 + 274 + 100);
		    		
					// Cells are 150 tap units wide and 134 tall. For example, tapX 310 and tapY
					// 300 give X 2 and Y 2, so the id below is (5−2)×4+2 = 14.
					int X = tapX / 150;
					int Y = tapY / 134;
					
					// The explicit 0 <= checks are needed because integer division truncates
					// toward zero: a tapX of −100 would also give X 0.
					if (0 <= tapX && X < 4 && 0 <= tapY && Y < 6) {
						SetCursorPosition(X, Y);
						CurrentSelectId = (5 - Y) * 4 + X;
					}
			    }
				
				yield return null;
			}
		}
		
		// 0 ～ 3と、0 ～ 5の値を代入
		public void SetCursorPosition(int iconId) {
			// Tap polling starts here, so taps register only after the caller has set the starting
			// id. For example, id 9 gives x 1 and y 3, which puts the cursor at (−68, 97).
			StartCoroutine(AwaitTapIterator());
			
			// x, y = [0, 0], [1, 0]...[0, 1], [1, 1], ...[3, 5]
			// sprite = [0, 5], [1, 5], [2, 5], [3, 5], [0, 4], ...[3, 0]
			CurrentSelectId = iconId;
			int x = iconId % 4;
			int y = 5 - iconId / 4;
			
			SetCursorPosition(x, y);
		}
		
		private void SetCursorPosition(int x, int y) {
			_cursorSprite.transform.localPosition = new Vector2(x * 134 - 202, y * 134 - 305);
		}
	}
}
