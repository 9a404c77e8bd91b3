/*
 * Edits a blacksmith's settings. Set stores the model and copies its values into the toggle, the
 * message input, the three price inputs and the face sprite. The handlers registered in Start
 * write each later UI change back into that stored model. Set must run before any UI event, since
 * every handler dereferences CurrentModel.
 */
using UnityEngine;
using GALTETOR.DataModels;
using GALTETOR.Views;

namespace GALTETOR.Pages {
	public class TownEdit_Blacksmith : MonoBehaviour {
		[SerializeField]
		private ToggleButton _availableButton;
		[SerializeField]
		private UIInput _messageInput;
		
		[SerializeField]
		private UIInput _exercisePrice;
		[SerializeField]
		private UIInput _synthesisPrice;
		[SerializeField]
		private UIInput _cursePrice;
		
		[SerializeField]
		private UIButton _faceSelectButton;
		[SerializeField]
		private UISprite _faceSprite;
		
		[SerializeField]
		private GameObject _faceImageSelectPrefab;
		
		/// <summary>
		/// Model bound by Set; every handler and the face picker callback write into it.
		/// </summary>
		private BlacksmithSettings CurrentModel;
		
		// Use this for initialization
		void Start () {
			EventDelegate.Add(_availableButton.onClick, () => {
				CurrentModel.Available = _availableButton.value;
			});
			
			EventDelegate.Add(_messageInput.onChange, () => {
				CurrentModel.Message = _messageInput.Text;
			});
			
			EventDelegate.Add(_faceSelectButton.onClick, FaceSelect);
			
			EventDelegate.Add(_exercisePrice.onChange, () => {
				// An empty price field is ignored, so clearing it keeps the last parsed price
				// until a digit is typed again.
				if (_exercisePrice.Text.Length > 0) {
					CurrentModel.ExercisePrice = int.Parse(_exercisePrice.Text);
				}
			});
			
			EventDelegate.Add(_synthesisPrice.onChange, () => {
				if (_synthesisPrice.Text.Length > 0) {
					CurrentModel.SynthesisPrice = int.Parse(_synthesisPrice.Text);
				}
			});
			
			EventDelegate.Add(_cursePrice.onChange, () => {
				if (_cursePrice.Text.Length > 0) {
					CurrentModel.CursePrice = int.Parse(_cursePrice.Text);
				}
			});
		}
		
		/// <summary>
		/// Face sprites are named "face" plus the id padded to two digits; for example, FaceId 7
		/// gives face07.
		/// </summary>
		public void Set(BlacksmithSettings blacksmith) {
			CurrentModel = blacksmith;
			_availableButton.SetState(blacksmith.Available);
			_messageInput.Text = blacksmith.Message;
			_exercisePrice.Text = blacksmith.ExercisePrice.ToString();
			_synthesisPrice.Text = blacksmith.SynthesisPrice.ToString();
			_cursePrice.Text = blacksmith.CursePrice.ToString();
			_faceSprite.spriteName = string.Format("face" + blacksmith.FaceId.ToString("00"));
		}
		
		/// <summary>
		/// Opens the face picker with its cursor on the current face. A confirmed choice updates
		/// both the model and the shown sprite.
		/// </summary>
		private void FaceSelect() {
			FaceImageSelectView view = this.Create<FaceImageSelectView>(_faceImageSelectPrefab);
			view.SetCursorPosition(CurrentModel.FaceId);

			view.onIconSelected = (x) => {
				CurrentModel.FaceId = x;
				_faceSprite.spriteName = string.Format("face" + x.ToString("00"));
			};
		}
	}
}
