/*
 * Edits a talk event: its text, a face icon number and the side the face shows on. The face button
 * opens a face-select view whose choice updates FaceId and the sprite. The side group keeps
 * FaceSide in step with its current button.
 */
using UnityEngine;
using GALTETOR.DataModels;

namespace GALTETOR.Views
{
	public class CE_Talk : MonoBehaviour{

		[SerializeField] UIInput _textField;
		[SerializeField] UIButton _faceSelectButton;
		[SerializeField] UISprite _faceSprite;
		[SerializeField] RadioButtonGroup _faceSideSelect;
		public int FaceId;
		public FaceSide FaceSide;

		[SerializeField] GameObject _faceImageSelectPrefab;

		public string Text { get { return this._textField.label.text; } }

		void Start(){
			this._faceSelectButton.onClick.Add(new EventDelegate(this.FaceSelect));
			this._faceSideSelect.onSelect.Add(new EventDelegate(() => {
				this.FaceSide = (FaceSide)this._faceSideSelect.Current;
			}));
		}

		public void Set(Event_Talk cmd){
			this._textField.value = cmd.Text;
			this.FaceId = cmd.FaceId;
			this.FaceSide = cmd.FaceSide;
			this._faceSideSelect.Set((int)cmd.FaceSide);
			// Sprite names are "face" plus the id padded to two digits; for example, 7 gives
			// face07.
			this._faceSprite.spriteName = string.Format("face" + cmd.FaceId.ToString("00"));
		}

		void FaceSelect(){
			var f = this.Create<FaceImageSelectView>(this.transform.parent.parent.parent.gameObject, this._faceImageSelectPrefab);
			f.SetCursorPosition(this.FaceId);
			f.onIconSelected = delegate (int x){
				this.FaceId = x;
				this._faceSprite.spriteName = string.Format("face" + x.ToString("00"));
			};
		}
	}
}
