/*
 * Edits an item event command. A radio group picks the operation, a text input gives the number,
 * and a button opens a picker of the save data's item names; the chosen row index becomes the item
 * id. Set loads a command into both the controls and the backing fields.
 */
using UnityEngine;
using System.Linq;
using GALTETOR.DataModels;

namespace GALTETOR.Views
{
	public class CE_Item : MonoBehaviour {
		[SerializeField] ButtonWithLabel _itemName;
		[SerializeField] UIInput _numberInput;
		[SerializeField] RadioButtonGroup _operationSelect;
		[SerializeField] GameObject _picker;
		private int _number;
		private int _itemId;
		public int Number { get { return this._number; } }
		public int ItemId { get { return this._itemId; } }
		public ItemOperation ItemOperation {
			get {
				return (ItemOperation)this._operationSelect.Current;
			}
		}
		void Start(){
			this._numberInput.onChange.Add(new EventDelegate(() =>{
				// An empty field counts as zero. Any other text goes through int.Parse, which
				// throws on non-numeric text.
				if(this._numberInput.label.text.Length > 0){
					this._number = int.Parse(this._numberInput.label.text);
				}else{
					this._number = 0;
				}
			}));
			this._itemName.OnClick.Add(new EventDelegate(() => {
				var items = MainMenuView.SaveData.Item.Select((x) => {
					return x.Name;
				});
				var picker = Picker.MakePickerModel(items, this.gameObject, this._picker);
				// The picker opens at the current item id, so row order must match the order of
				// the save data's items.
				picker.SetPosition(this._itemId);
				picker.onSelected = delegate(string r, int i)
				{
					this._itemName.SetText(r);
					this._itemId = i;
				};
			}));
		}
		public void Set(Event_Item cmd){
			this._operationSelect.Set((int)cmd.Operation);
			
			this._numberInput.label.text = cmd.Number.ToString();
			
			this._itemName.SetText(MainMenuView.SaveData.Item.ElementAt(cmd.ItemId).Name);
		
			this._number = cmd.Number;
			this._itemId = cmd.ItemId;
		}
	}
}
