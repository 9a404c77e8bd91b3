/*
 * Shows a scrolling list of strings and reports which one the user centres. MakePickerModel
 * creates the picker prefab under a root, fills one labelled cell per string and shows or hides
 * the delete button; callers then set the position and callbacks. Each time centering finishes,
 * the centred cell's text and grid index are stored and passed to onSelected. The close collider
 * passes the last pair to onFinished, and the delete button calls onDeleted, each then fading the
 * picker out.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using GALTETOR;

namespace GALTETOR.Views {
	public class Picker : MonoBehaviour {
		
		[SerializeField] UIGrid _grid;
		[SerializeField] UISprite _cursor;
		[SerializeField] UIButton _closeColider;
		[SerializeField] UICenterOnChild _centerOnChild;
		[SerializeField] UIScrollView _scrollView;
		[SerializeField] GameObject _element;
		[SerializeField] UIButton _deleteButton;
		public int Length;
		public string[] Elements;
		public bool ShowCursor = true;
		public OnSelectedCallback onSelected;
		public OnFinishedCallback onFinished;
		public OnDeletedCallback onDeleted;

		public delegate void OnSelectedCallback(string centeredObject, int index);
		public delegate void OnFinishedCallback(string centeredObject, int index);
		public delegate void OnDeletedCallback();

		private string CurrentText;
		private int? CurrentIndex;
		private float _scrollOriginY;
		public UIButton DeleteButton {
			get {
				return this._deleteButton;
			}
		}
		
		void Awake(){
			this._closeColider.onClick.Add(new EventDelegate(delegate {
				if(this.onFinished != null && this.CurrentIndex.HasValue){
					// CurrentIndex is set only once centering has finished, so a close before any
					// centering reports nothing.
					this.onFinished(this.CurrentText, this.CurrentIndex.Value);
				}
				this.FadeClose();
			}));

			this._deleteButton.onClick.Add(new EventDelegate(delegate {
				if(this.onDeleted != null){
					this.onDeleted();
					// The picker closes on delete only when a handler is set; otherwise the click
					// does nothing.
					this.FadeClose();
				}
			}));
			// Text and index come from the first child of the centred cell that has a UILabel.
			this._centerOnChild.onFinished = delegate
			{
				GameObject centeredObject = this._centerOnChild.centeredObject;
				foreach(Transform t in centeredObject.transform){
					UILabel label = t.GetComponent<UILabel>();
					if(label != null){
						this.CurrentText = label.text;
						this.CurrentIndex = this._grid.GetIndex(centeredObject.transform);
						break;
					}
				}
				if(this.onSelected != null){
					this.onSelected(this.CurrentText, this.CurrentIndex.Value);
				}
			};
			// The starting scroll y is recorded once so SetPosition can offset from it.
			this._scrollOriginY = this._scrollView.transform.localPosition.y;
		}

		public void SetElements(IEnumerable _elements){

			// Each element is cast to string, so a non-string element throws.
			var target = _elements.Cast<string>().ToArray();
			this.Elements = target;
			this.Length = target.Length;
			foreach(string element in target){
				var newElement = NGUITools.AddChild(_grid.gameObject, this._element);
				var label = newElement.GetComponentInChildren<UILabel>();
				label.text = element;
				this._grid.AddChild(newElement.transform);
				
			}

			this._grid.Reposition();
			// Ten or more elements get the 600-high panel, fewer get the 320-high one; both are
			// 640 wide.
			if(target.Length >= 10) {
				this._scrollView.GetComponent<UIPanel>().SetRect(0, 0, 640, 600);
			}else{
				this._scrollView.GetComponent<UIPanel>().SetRect(0, 0, 640, 320);
			}
			
		} 
		
		public void SetPosition(int pos){
			// Moves the view up by pos cells while shifting the clip offset by the same amount, so
			// the visible area stays put and shows row pos. For example, a cellHeight of 80 and
			// pos 3 move it 240.
			this._scrollView.transform.localPosition = new Vector2(0,this._scrollOriginY + (pos * _grid.cellHeight));
			this._scrollView.GetComponent<UIPanel>().clipOffset = new Vector2(0, -pos * _grid.cellHeight);
		}
		
		public void SetShowCursor(bool cursor){
			this.ShowCursor = cursor;
			this._cursor.gameObject.SetActive(cursor);
		}

		public static Picker MakePickerModel(IEnumerable strings, GameObject root, GameObject picker){
			return MakePickerModel(strings, root, picker, false);
		}

		public static Picker MakePickerModel(IEnumerable strings, GameObject root, GameObject picker, bool deleteButton){
			var pickerObject = NGUITools.AddChild(root, picker);
			var newPicker = pickerObject.GetComponent<Picker>();
			newPicker.SetElements(strings);
			newPicker.DeleteButton.gameObject.SetActive(deleteButton);
			return newPicker;
		}
	}
}
