/*
 * Hosts the town editor. Each of the four tab buttons shows one sub-editor and passes it its part
 * of MainMenuView.SaveData.Town, while the close button fades the page out and fires onClose.
 */
using UnityEngine;
using System.Collections.Generic;
using GALTETOR.Views;

namespace GALTETOR.Pages {
	public class TownEdit : MonoBehaviour {
		[SerializeField]
		private UIButton _closeButton;
		[SerializeField]
		private UIButton _generalButton;
		[SerializeField]
		private UIButton _shopButton;
		[SerializeField]
		private UIButton _blacksmithButton;
		[SerializeField]
		private UIButton _storageButton;
		[SerializeField]
		private TownEdit_General _generalEdit;
		[SerializeField]
		private TownEdit_Shop _shopEdit;
		[SerializeField]
		private TownEdit_Blacksmith _blacksmithEdit;
		[SerializeField]
		private TownEdit_Storage _storageEdit;
		
		/// <summary>
		/// Listeners run by FadeClose when the close button is pressed.
		/// </summary>
		public List<EventDelegate> onClose = new List<EventDelegate>();
		
		/// <summary>
		/// The general editor is bound at start, but no SwitchEdit call is made here, so which tab
		/// is visible first depends on the scene's initial active states. The town-editor help is
		/// requested last.
		/// </summary>
		void Start() {
			EventDelegate.Add(_closeButton.onClick, () => {
				this.FadeClose(onClose);
			});
			
			// General Map Image Setting
			
			EventDelegate.Add(_generalButton.onClick, () => {
				// Each tab shows its editor before calling Set on it.
				SwitchEdit(TE.General);
				_generalEdit.Set(MainMenuView.SaveData.Town.General);
			});
			
			EventDelegate.Add(_shopButton.onClick, () => {
				SwitchEdit(TE.Shop);
				_shopEdit.Set(MainMenuView.SaveData.Town.Shop);
			});
			
			EventDelegate.Add(_blacksmithButton.onClick, () => {
				SwitchEdit(TE.Blacksmith);
				_blacksmithEdit.Set(MainMenuView.SaveData.Town.Blacksmith);
			});
			
			EventDelegate.Add(_storageButton.onClick, () => {
				SwitchEdit(TE.Storage);
				_storageEdit.Set(MainMenuView.SaveData.Town.Storage);
			});
			
			// 最初に表示するタブ
			_generalEdit.Set(MainMenuView.SaveData.Town.General);
			
			SimpleHelpManager.PlaySimpleHelp(this, SimpleHelpTypeKey.TownEdit);
		}
		
		/// <summary>
		/// Hides all four editors, then shows the one for d. A value that matches no case leaves
		/// all four hidden.
		/// </summary>
		private void SwitchEdit(TE d) {
			_generalEdit.gameObject.SetActive(false);
			_shopEdit.gameObject.SetActive(false);
			_blacksmithEdit.gameObject.SetActive(false);
			_storageEdit.gameObject.SetActive(false);
			
			switch(d) {
				case TE.General:
					_generalEdit.gameObject.SetActive(true);
					break;
				case TE.Shop:
					_shopEdit.gameObject.SetActive(true);
					break;
				case TE.Blacksmith:
					_blacksmithEdit.gameObject.SetActive(true);
					break;
				case TE.Storage:
					_storageEdit.gameObject.SetActive(true);
					break;
			}
		}
	}
}
