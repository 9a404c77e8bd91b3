/*
 * Edits the town's general background. Set binds a GeneralSettings model and shows either its
 * stored custom image or the built-in texture it names. Choosing a built-in background clears the
 * custom image. Picking a photo stores it as a base64 PNG, which Set then prefers.
 */
using UnityEngine;
using GALTETOR.DataModels;
using GALTETOR.Views;
using System.Collections;

namespace GALTETOR.Pages {
	public class TownEdit_General : MonoBehaviour {
		[SerializeField]
		private UIButton _graphicSetButton;
		
		[SerializeField]
		private UIButton _graphicPickerButton;
		
		[SerializeField]
		private UITexture _backgroundTexture;
		
		[SerializeField]
		private GameObject _townBackgroundSelectPregab;
		
		[SerializeField]
		private GameObject _alertView;
				
		/// <summary>
		/// Bound by Set; the background and photo callbacks write Background and
		/// CustomTitleImageBase64 into it.
		/// </summary>
		private GeneralSettings CurrentModel;
		
		void Start() {
			EventDelegate.Add(_graphicSetButton.onClick, TownBackground);
			EventDelegate.Add(_graphicPickerButton.onClick, () => {
				// When InductionToStore returns false, the photo picker is not opened.
				if (!InduceStore.InductionToStore(this)) {
					return;
				}
				
				// The selector is given a cache file path. If it fails to start, an alert is shown
				// and nothing else changes.
				if (LCPhotoSelector.Start(SaveFunction.ReturnFilePath("/select_photo_cache.png"))) {
					StartCoroutine(PhotoSelectorCallBack());
				} else {
					CommonAlertViewModel.ShowMessageSingle(gameObject, _alertView, null, UILocalize.GetLocalizedString("Image_Picker_Failed"));
				}
			});
		}
		
		public void Set(GeneralSettings general) {
			CurrentModel = general;
			
			// A non-null custom image takes priority over Background, even when Background is also
			// set.
			if (general.CustomTitleImageBase64 != null) {
				_backgroundTexture.SetTexture(general.CustomTitleImageBase64, false);
			} else { 
				_backgroundTexture.mainTexture = Resources.Load(string.Format("Textures/{0}", CurrentModel.Background)) as Texture;
			}
		}
		
		private void TownBackground() {
			BackgroundSelect view = this.Create<BackgroundSelect>(_townBackgroundSelectPregab);
			view.Title = UILocalize.GetLocalizedString("Town_Background_Select");
			view.Prefix = ResourceProvider.TownBackgroundLineup();
			view.onBackgroundSelected = (string r) => {
				CurrentModel.Background = r;
				
				_backgroundTexture.mainTexture = Resources.Load(string.Format("Textures/{0}", r)) as Texture;
				CurrentModel.CustomTitleImageBase64 = null;
				// Built-in backgrounds are shown at a fixed 640×1136 size, while photos keep their
				// own pixel size.
				_backgroundTexture.width = 640;
				_backgroundTexture.height = 1136;
			};
		}
		
		private IEnumerator PhotoSelectorCallBack() {
			PhotoSelectWrapper ps = new PhotoSelectWrapper();
			yield return ps.BeginSelectPhoto(this);
			
			// A null result, meaning nothing was picked, leaves both the texture and the model
			// unchanged.
			if (ps.Result != null) {
				_backgroundTexture.mainTexture = ps.Result;
				_backgroundTexture.width = ps.Result.width;
				_backgroundTexture.height = ps.Result.height;
				
				CurrentModel.CustomTitleImageBase64 = System.Convert.ToBase64String(ps.Result.EncodeToPNG());
			}
		}
		
	}
}
