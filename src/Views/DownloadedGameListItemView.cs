/*
 * Shows one downloaded game in a list, with title, author and screenshot, plus buttons to play,
 * delete, star and share it. SetData must run before the buttons are used, since every handler
 * reads CurrentModel. Play and delete are forwarded to the owner's delegates, and share passes
 * title, access code and screenshot to the SNS post. Star sends a web request; on success it marks
 * the button, shows an alert and records the id in the user profile.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GALTETOR.DataModels;
using GALTETOR.Pages;

namespace GALTETOR.Views{

	public class DownloadedGameListItemView : MonoBehaviour{

		[SerializeField] internal UILabel _titleLabel;
		[SerializeField] internal UILabel _authorLabel;
		[SerializeField] internal UITexture _screenShot;
		[SerializeField] internal UIButton _playButton;
		[SerializeField] internal UIButton _deleteButton;
		[SerializeField] internal UIButton _goodButton;
		[SerializeField] internal UIButton _snsButton;
		[SerializeField] internal GameObject _alertView;
		private DownloadProductModel CurrentModel;
		public delegate void OnPlayButton(DownloadProductModel m);
		/// <summary>
		/// When left null, the play and delete buttons do nothing.
		/// </summary>
		public OnPlayButton onPlayButton;
		public delegate void OnDeleteButton(DownloadProductModel m);
		public OnDeleteButton onDeleteButton;
		
		public void SetData(DownloadProductModel m){
			this._titleLabel.text = m.GameTitle;
			this._authorLabel.text = m.Author;
			this._screenShot.SetTexture(m.Screenshot, true);
			this.CurrentModel = m;

			// A game already in the user's stars gets the star sprite. Otherwise the button keeps
			// the sprites it was set up with.
			if(TitlePage.UserProfile.MyStars.Any((x) => x == m.RpgId)){

				_goodButton.normalSprite = "star";
				_goodButton.pressedSprite = "star";

			}
		}

		void Start(){
			this._playButton.onClick.Add(new EventDelegate(() => {
				if(this.onPlayButton != null){
					onPlayButton(this.CurrentModel);
				}
			}));

			this._deleteButton.onClick.Add(new EventDelegate(() => {
				if(this.onDeleteButton != null){
					onDeleteButton(this.CurrentModel);
				}
			}));

			this._goodButton.onClick.Add(new EventDelegate(() => {
				StartCoroutine(this.SendStar());
			}));

			this._snsButton.onClick.Add(new EventDelegate(() => {
				GALTETOR.API.SNSPost.StartShare(this,this.CurrentModel.GameTitle, this.CurrentModel.AccessCode, this.CurrentModel.Screenshot);
			}));	
		}

		IEnumerator SendStar(){		

			var star = API.CreatorWebAPIs.Star(this.CurrentModel.RpgId);
			yield return star;

			if(star.error == null){
				this._goodButton.normalSprite = "star";
				this._goodButton.pressedSprite = "star";
				var al = CommonAlertViewModel.ShowMessageSingle(this.transform.parent.parent.parent.gameObject, this._alertView, null, 
				                                                string.Format(UILocalize.GetLocalizedString("Creator_Web_Good_Send"), this.CurrentModel.GameTitle));
				yield return al.AwaitResponse();
				// The star is added to the profile only after the alert is answered, and only when
				// the request reported no error.
				TitlePage.UserProfile.MyStars.Add(this.CurrentModel.RpgId);
				TitlePage.UserProfile.Apply();
			}

		}

	}
	
}
