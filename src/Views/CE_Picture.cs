/*
 * Edits a picture event. A radio group picks the operation, and the image comes either from a
 * loaded command or from the device photo selector. Choosing a photo first passes a store check.
 * It then starts the native selector and a coroutine that waits for the result, shows it and keeps
 * it as Base64 PNG in ImageBase64.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GALTETOR;
using GALTETOR.DataModels;

namespace GALTETOR.Views{
	public class CE_Picture : MonoBehaviour {

		[SerializeField] RadioButtonGroup _operationSelect;
		[SerializeField] UIButton _graphicPickerButton;
		[SerializeField] UITexture _texture;
		[SerializeField] GameObject _alertView;

		public PictureOperation Operation { get { return (PictureOperation)this._operationSelect.Current; } }
		public string ImageBase64 { get; private set; }

		void Start(){

			this._graphicPickerButton.onClick.Add(new EventDelegate(() => {

				Action actionPurchaseSuccess = () => {
					this.gameObject.transform.parent.parent.parent.parent.gameObject.SetActive(true);  
				};
				Action actionPurchaseFailure = () => {
					this.gameObject.transform.parent.parent.parent.parent.gameObject.SetActive(false);  
				};
				// When the store check returns false, no photo selector starts. The two actions
				// show or hide the object four parents up.
				if(!InduceStore.InductionToStore(this.transform.root.GetComponent<MonoBehaviour>(), null,false, actionPurchaseSuccess, actionPurchaseFailure)){
					return;
				}

				bool send = LCPhotoSelector.Start(SaveFunction.ReturnFilePath("/select_photo_cache.png"));
				if(send){
					StartCoroutine(this.PhotoSelectorCallBack());
				}else{
				
					CommonAlertViewModel.ShowMessageSingle(this.gameObject, this._alertView, null, UILocalize.GetLocalizedString("Image_Picker_Failed"));
				}
			}));
		}

		public void Set(Event_Picture cmd){
			ImageBase64 = cmd.ImageBase64;
			this._operationSelect.Set((int)cmd.Operation);
			if(cmd.ImageBase64 != null){
				this._texture.SetTexture(cmd.ImageBase64, false);
			}
		}

		IEnumerator PhotoSelectorCallBack(){
			PhotoSelectWrapper ps = new PhotoSelectWrapper();
			yield return ps.BeginSelectPhoto(this);

			if(ps.Result != null){
				_texture.mainTexture = ps.Result;
				_texture.width = ps.Result.width;
				_texture.height = ps.Result.height;
			
				// ImageBase64 changes only when a texture comes back, so a cancelled pick keeps
				// the previous image data.
				ImageBase64 = System.Convert.ToBase64String(ps.Result.EncodeToPNG());
			}
		}
	}
}
