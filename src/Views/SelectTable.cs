/*
 * A grid of tappable rows with single selection. Each row is a cell prefab whose Label shows a
 * title and whose CellTap toggle reports taps, and Buttons keeps the toggles in row order. Current
 * holds the selected row or null. ForceSelect and Deselect change it without notifying; a tap on a
 * new row selects it and runs onSelect.
 */
using System.Collections.Generic;
using UnityEngine;
using GALTETOR;

namespace GALTETOR.Views {
	public class SelectTable : UIGrid {

		[SerializeField] GameObject _cell;
		public int? Current = null;

		private List<ColorToggle> Buttons = new List<ColorToggle>();
		private List<UILabel> Labels =  new List<UILabel>();
		public List<EventDelegate> onSelect = new List<EventDelegate>();
		
		/// <summary>
		/// Cells are appended after any existing children, while Buttons is replaced by the toggles
		/// for source alone.
		/// </summary>
		public void Create(string[] source){
			List<ColorToggle> newButtons = new List<ColorToggle>();
			for(var i=0;i<source.Length;i++){
				var title = source[i];
				newButtons.Add(this.CreateCell(title));
			}
			Buttons = newButtons;
		}
		
		public void ColorApply(){
			foreach(var label in Labels){
				label.color = Color.white;
			}
		}

		ColorToggle CreateCell(string title, int? index){
			var go = NGUITools.AddChild(this.gameObject, this._cell);
			var label = go.transform.Find("Label").GetComponent<UILabel>();
			label.text = title;
			// Labels gains every created label and is read only by ColorApply, which sets them all
			// to white.
			Labels.Add(label);

			if(index == null){
				this.AddChild(go.transform);
			}else{
				this.AddChild(go.transform, index.Value);
			}

				
			var cellTap = go.transform.Find("CellTap").GetComponent<ColorToggle>();	
			cellTap.onClick.Add(new EventDelegate(() => {
				// The row index is looked up at tap time, so it stays correct after rows are
				// inserted or removed above it.
				var tappedIndex = this.GetIndex(go.transform);
				this.CellTap(tappedIndex);
			}));

			return cellTap;
		}

		ColorToggle CreateCell(string title){
			return this.CreateCell(title, null);
		}
		
		public T Insert<T>(int index, string title) where T : CommonCell{
			Buttons.Insert(index,  this.CreateCell(title, index));
			return transform.GetChild(index).GetComponent<T>();
		}
		public void Insert(int index, string title){
			this.Insert<CommonCell>(index, title);
		}
		public T Add<T>(string title) where T : CommonCell{
			int index = 0;
			if(this.Buttons == null){
				this.Buttons = new List<ColorToggle>();
				this.Buttons.Insert(0,  this.CreateCell(title, 0));
			}else{
				index = this.Buttons.Count;
				this.Buttons.Insert(index,  this.CreateCell(title, index));
			}

			
			return transform.GetChild(index).GetComponent<T>();
		}
	
		public void Add(string title){
			this.Add<CommonCell>(title);
		}
		public T Rewrite<T>(int index, string title) where T : CommonCell{
			// Inserting at index pushes the old row to index + 1, and that row is then removed.
			this.Insert(index, title);
			this.Remove(index + 1);
			return transform.GetChild(index).GetComponent<T>();
		}
		public void Rewrite(int index, string title){

			this.Rewrite<CommonCell>(index, title);
		}
		
		public Transform GetCellTransform(int index){
			return this.GetChild(index);
		}
		
		void CellTap(int index){
			// Tapping the selected row does nothing, so onSelect fires only when the selection
			// changes.
			if(this.Current == index && this.Current != null) {return;}
			
			this.ForceSelect(index);
	
			EventDelegate.Execute(this.onSelect);
		}
	
		public void ForceSelect(int index){
			this.Current = index;
			foreach(ColorToggle b in Buttons){
				b.SetState(false);
			}
			Buttons[index].SetState(true);
		}
		public void Deselect(){
			foreach(ColorToggle b in Buttons){
				b.SetState(false);
			}
			this.Current = null;
		}
		public void Remove(int index){
			Buttons.RemoveAt(index);
			this.RemoveChild(index);
		}

		public void ResetAll(){
			this.RemoveAll();
			Buttons = new List<ColorToggle>();
			this.Deselect();
		}


	}
}
