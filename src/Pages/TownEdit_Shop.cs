/*
 * Edits one town shop: whether it is open, its greeting, the shopkeeper's face and which items it
 * sells. Set binds a ShopSettings and fills two tables, the full item list to pick from and the
 * current lineup. The handlers hooked up in Start then write every change straight into that
 * object. After each add or remove, the lineup table is rebuilt from the model, listing each valid
 * id once in id order.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using GALTETOR.DataModels;
using GALTETOR.Views;

namespace GALTETOR.Pages {
	/// <summary>
	/// Shop tab; input is written straight into the ShopSettings passed to Set, as the blacksmith
	/// tab does.
	/// </summary>
	public class TownEdit_Shop : MonoBehaviour {
		[SerializeField]
		private ToggleButton _availableButton;
		[SerializeField]
		private UIInput _messageInput;
		
		[SerializeField]
		private UIButton _faceSelectButton;
		[SerializeField]
		private UISprite _faceSprite;
		[SerializeField]
		private GameObject _faceImageSelectPrefab;
		
		[SerializeField]
		private SelectTable _itemSelected;
		[SerializeField]
		private SelectTable _itemLineUp;
		[SerializeField]
		private UIButton _addItemButton;
		[SerializeField]
		private UIButton _removeItemButton;
		
		/// <summary>
		/// This is the caller's own object, not a copy, so edits reach it without any save step.
		/// </summary>
		private ShopSettings CurrentModel;
		
		void Start () {
			EventDelegate.Add(_availableButton.onClick, () => {
				CurrentModel.Available = _availableButton.value;
			});
			
			EventDelegate.Add(_messageInput.onChange, () => {
				CurrentModel.Message = _messageInput.Text;
			});
			
			EventDelegate.Add(_faceSelectButton.onClick, FaceSelect);
			EventDelegate.Add(_addItemButton.onClick, AddItem);
			EventDelegate.Add(_removeItemButton.onClick, RemoveItem);
		}
		
		/// <summary>
		/// Must run before any input event, because the handlers write to CurrentModel.
		/// </summary>
		public void Set(ShopSettings shop) {
			CurrentModel = shop;
			// An empty list is supplied so that AddItem can append without a null check.
			if (shop.LineUpItemIds == null) {
				shop.LineUpItemIds = new List<int>();
			}
			_availableButton.SetState(shop.Available);
			_messageInput.Text = shop.Message;
			_itemLineUp.ResetAll();
			// Rows follow the save data's item order, so AddItem uses the chosen row index as the
			// item id.
			_itemLineUp.Create(MainMenuView.SaveData.Item.Select(x => x.Name).ToArray());
			RefreshTable();
			// FaceId 7 gives the sprite name face07.
			_faceSprite.spriteName = string.Format("face" + shop.FaceId.ToString("00"));
		}
		
		private void FaceSelect() {
			FaceImageSelectView view = this.Create<FaceImageSelectView>(_faceImageSelectPrefab);
			view.SetCursorPosition(CurrentModel.FaceId);

			view.onIconSelected = (x) => {
				CurrentModel.FaceId = x;
				_faceSprite.spriteName = string.Format("face" + x.ToString("00"));
			};
		}
		
		private void AddItem() {
			if (_itemLineUp.Current == null) {
				return;
			}
			// An id already in the lineup is added again, but the table still shows it only once.
			CurrentModel.LineUpItemIds.Add(_itemLineUp.Current.Value);
			RefreshTable();
		}
		
		/// <summary>
		/// Rows are the lineup's item ids in item order, each shown once, as RefreshTable lists them.
		/// </summary>
		private void RemoveItem() {
			if (_itemSelected.Current == null) {
				return;
			}
			var shown = Shown();
			var row = _itemSelected.Current.Value;
			if (row < shown.Count) {
				// Removes every copy of the id. Example: lineup [3, 1, 3] shows [1, 3]; row 1 is
				// id 3, so both threes go, leaving [1].
				CurrentModel.LineUpItemIds.RemoveAll(x => x == shown[row]);
			}
			RefreshTable();
		}
		
		private List<int> Shown() {
			var count = MainMenuView.SaveData.Item.Count;
			// Ids outside the item list stay in the model but are never shown.
			return CurrentModel.LineUpItemIds.Where(x => x >= 0 && x < count).Distinct().OrderBy(x => x).ToList();
		}
		
		private void RefreshTable() {
			_itemSelected.ResetAll();
			_itemSelected.Create(Shown().Select(x => MainMenuView.SaveData.Item[x].Name).ToArray());
		}
	}
}
