/*
 * Edits a shop event: a message, a face icon chosen from a face-select view, and a lineup of item
 * ids. The lower table lists every item name in save data, and AddItem appends its selected row
 * index to SelectedItem. RefreshTable rebuilds the upper table from SelectedItem in save-data
 * order. RemoveItem maps a tapped upper row back to an id through that same ordering.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using GALTETOR.DataModels;
using GALTETOR;

namespace GALTETOR.Views{
	public class CE_Shop : MonoBehaviour {
		[SerializeField] UIInput _messageField;
		[SerializeField] UIButton _faceSelectButton;
		[SerializeField]UISprite _faceSprite;
		public int FaceId;
		[SerializeField] GameObject _faceImageSelectPrefab;
		[SerializeField] SelectTable _itemSelected;
		[SerializeField] SelectTable _itemLineUp;
		[SerializeField] UIButton _addItemButton;
		[SerializeField] UIButton _removeItemButton;

		public string Message { get { return this._messageField.label.text; } }
		/// <summary>
		/// May hold duplicates when the same item is added twice. LineUpItemIds returns this list
		/// itself, not a copy.
		/// </summary>
		List<int> SelectedItem = new List<int>();

		public List<int> LineUpItemIds {
			get {
				return SelectedItem;
			}
		}

		void Start(){
			this._addItemButton.onClick.Add(new EventDelegate(this.AddItem));
			this._removeItemButton.onClick.Add(new EventDelegate(this.RemoveItem));
			this._faceSelectButton.onClick.Add(new EventDelegate(this.FaceSelect));
		}

		void FaceSelect(){
			var f = this.Create<FaceImageSelectView>(this.transform.parent.parent.parent.gameObject, this._faceImageSelectPrefab);
			f.SetCursorPosition(this.FaceId);
			f.onIconSelected = delegate (int x)
			{
				this.FaceId = x;
				this._faceSprite.spriteName = string.Format("face" + x.ToString("00"));
			};
		}

		public void Set(Event_Shop cmd){
			this._messageField.value = cmd.Message;

			_itemLineUp.Create(MainMenuView.SaveData.Item.Select((x) => { return x.Name;}).ToArray());

			// A null lineup becomes an empty list, so RefreshTable and RemoveItem can iterate it.
			SelectedItem = cmd.LineUpItemIds ?? new List<int>();
			RefreshTable();		

			FaceId = cmd.FaceId;
			_faceSprite.spriteName = string.Format("face" + cmd.FaceId.ToString("00")); 
		}

		void AddItem(){
			if(this._itemLineUp.Current == null) {return;}
			this.SelectedItem.Add(this._itemLineUp.Current.Value);	
			this.RefreshTable();
		}

		void RemoveItem(){
			if(this._itemSelected.Current == null) {return;}
			var count = MainMenuView.SaveData.Item.Count();
			// Rebuilds the order the upper table shows: in-range ids, deduplicated, ascending. For
			// example, SelectedItem {3,1,3} shows ids 1 and 3, and tapping row 1 removes both 3s.
			var shown = this.SelectedItem.Where((x) => { return x >= 0 && x < count;}).Distinct().OrderBy((x) => x).ToList();
			var row = this._itemSelected.Current.Value;
			if(row < shown.Count){
				this.SelectedItem.RemoveAll((x) => { return x == shown[row];});
			}
			this.RefreshTable();
		}

		void RefreshTable(){
			this._itemSelected.ResetAll();
			List<string> newItems = new List<string>();
			var itemNames = MainMenuView.SaveData.Item.Select((x) => { return x.Name;});
			for(var n=0;n<itemNames.Count();n++){
				// Walks item indices in order, so each id shows once and sorted by id, however
				// often it was added.
				if(SelectedItem.Any((x) =>{ return x == n;})){
					newItems.Add(itemNames.ElementAt(n));
				}
			}
			this._itemSelected.Create(newItems.ToArray());
		}
	}



}
