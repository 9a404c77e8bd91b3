/*
 * Connects the storage tab's toggle, message field, number field and face picker to one
 * StorageSettings. Set must run before any control fires, because every handler writes through the
 * model Set stores. The face button opens a picker, and the picker's choice updates both the model
 * and the shown sprite.
 */
using UnityEngine;
using GALTETOR.DataModels;
using GALTETOR.Views;

namespace GALTETOR.Pages {
	/// <summary>
	/// Storage tab; input is written straight into the StorageSettings passed to Set, as the
	/// blacksmith tab does.
	/// </summary>
	public class TownEdit_Storage : MonoBehaviour {
		[SerializeField]
		private ToggleButton _availableButton;
		[SerializeField]
		private UIInput _messageInput;
		[SerializeField]
		private UIInput _numberInput;
		
		[SerializeField]
		private UIButton _faceSelectButton;
		[SerializeField]
		private UISprite _faceSprite;
		[SerializeField]
		private GameObject _faceImageSelectPrefab;
		
		/// <summary>
		/// Null until Set is called, so no handler may run before then.
		/// </summary>
		private StorageSettings CurrentModel;
		
		void Start () {
			EventDelegate.Add(_availableButton.onClick, () => {
				CurrentModel.Available = _availableButton.value;
			});
			
			EventDelegate.Add(_messageInput.onChange, () => {
				CurrentModel.Message = _messageInput.Text;
			});
			
			EventDelegate.Add(_numberInput.onChange, () => {
				// An empty field leaves the last number.
				if (_numberInput.Text.Length > 0) {
					// Text that is not a whole number within int range, such as "-" alone, makes
					// int.Parse throw.
					CurrentModel.Number = int.Parse(_numberInput.Text);
				}
			});
			
			EventDelegate.Add(_faceSelectButton.onClick, FaceSelect);
		}
		
		public void Set(StorageSettings storage) {
			CurrentModel = storage;
			_availableButton.SetState(storage.Available);
			_messageInput.Text = storage.Message;
			_numberInput.Text = storage.Number.ToString();
			// The face id is padded to two digits, so FaceId 7 gives the sprite "face07".
			_faceSprite.spriteName = string.Format("face" + storage.FaceId.ToString("00"));
		}
		
		private void FaceSelect() {
			FaceImageSelectView view = this.Create<FaceImageSelectView>(_faceImageSelectPrefab);
			// The picker opens with its cursor on the face already chosen.
			view.SetCursorPosition(CurrentModel.FaceId);

			view.onIconSelected = (x) => {
				CurrentModel.FaceId = x;
				_faceSprite.spriteName = string.Format("face" + x.ToString("00"));
			};
		}
	}
}
